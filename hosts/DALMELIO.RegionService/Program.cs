using DALMELIO.Framework;
using Hprose.Server;
using System;
using System.Drawing;
using System.Reflection;

namespace DALMELIO.ServiceHost
{
    /// <summary>
    /// DALMELIO.RegionService.exe: the document helper ProcessLinkerManager starts with
    /// &lt;parent pid&gt; &lt;url&gt; &lt;name&gt;. Besides the module calls it converts Word files to PDF
    /// (_Convert_To_PDF) in this process.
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
            if (!ServiceHost.ParseArgs(args, out var parentId, out var url))
            {
                Console.Error.WriteLine("usage: DALMELIO.RegionService.exe <parent pid> <url> <name>");
                return 1;
            }
            var server = new HproseHttpListenerServer(url);
            server.Add(new ServiceHost(server, create => create()));
            server.Add(new Program());
            if (!ServiceHost.Start(server)) return 0;
            ServiceHost.WaitForParent(parentId);
            server.Stop();
            return 0;
        }
    }
}
