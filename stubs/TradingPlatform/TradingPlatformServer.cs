// Replacement for the public trading-platform (全国公共资源交易平台) service: a loopback HTTP server
// answering the two calls of 001's CompanyInfoHelper from a JSON data file keyed by credit code.
//   GET /credit?code=X  -> the "credit" object of X (单位名称, 信用等级, 是否失信, 说明), or null
//   GET /company?code=X -> the "company" object of X (资质列表, 营业执照列表, 信用手册列表), or null
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace DALMELIO.Stubs.TradingPlatform
{
    public class TradingPlatformServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly JObject data;

        public TradingPlatformServer(int port, string dataJson)
        {
            data = JObject.Parse(dataJson);
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
        }

        public string Prefix { get; private set; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    var method = ctx.Request.Url.AbsolutePath.Trim('/');
                    var code = ctx.Request.QueryString["code"] ?? "";
                    var known = method == "credit" || method == "company";
                    var entry = data[code] as JObject;
                    JToken answer = known && entry != null ? entry[method] : null;
                    var body = Encoding.UTF8.GetBytes(answer == null ? "null" : answer.ToString());
                    ctx.Response.StatusCode = known ? 200 : 404;
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }

    static class Program
    {
        /// <summary>TradingPlatform.exe [port (18091)] [data file (platform-data.json)]</summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18091;
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform-data.json");
            using (var server = new TradingPlatformServer(port, File.ReadAllText(file, Encoding.UTF8)))
            {
                server.Start();
                Console.WriteLine("trading platform replacement on " + server.Prefix + " (Enter to stop)");
                Console.ReadLine();
            }
        }
    }
}
