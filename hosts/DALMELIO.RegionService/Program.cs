using DALMELIO.Framework;
using Hprose.Server;
using System;
using System.Drawing;
using System.Reflection;

namespace DALMELIO.ServiceHost
{
    /// <summary>
    /// DALMELIO.RegionService.exe: the document helper. Started by ProcessLinkerManager with
    /// &lt;parent pid&gt; &lt;url&gt; &lt;name&gt;, or by RegionServiceHelper with &lt;parent pid&gt; &lt;mark&gt; &lt;region&gt; &lt;type&gt;
    /// (then it listens on http://localhost:20191/&lt;pid&gt;/&lt;region&gt;&lt;type&gt;&lt;mark&gt;/). Besides the module
    /// calls it converts Word files to PDF (_Convert_To_PDF) in this process.
    /// </summary>
    class Program
    {
        /// <summary>Word to PDF through Word automation: WordHelper's in-process conversion.</summary>
        public void _Convert_To_PDF(string word, string pdf, Color color, bool bookmark)
        {
            var convert = typeof(WordHelper).GetMethod("WordToPdf2", BindingFlags.Instance | BindingFlags.NonPublic);
            try { convert.Invoke(new WordHelper(), new object[] { word, pdf, color }); }
            catch (TargetInvocationException ex) when (ex.InnerException != null) { throw ex.InnerException; }
        }

        static int Main(string[] args)
        {
            string url;
            int parentId;
            if (args.Length == 4 && int.TryParse(args[0], out parentId))
                url = $"http://localhost:20191/{args[0]}/{args[2]}{args[3]}{args[1]}/";
            else if (!ServiceHost.ParseArgs(args, out parentId, out url))
            {
                Console.Error.WriteLine("usage: DALMELIO.RegionService.exe <parent pid> <url> <name> | <parent pid> <mark> <region> <type>");
                return 1;
            }
            var server = new HproseHttpListenerServer(url);
            server.Add(new ServiceHost(server, create => create()));
            server.Add(new Program());
            server.Start();
            ServiceHost.WaitForParent(parentId);
            server.Stop();
            return 0;
        }
    }
}
