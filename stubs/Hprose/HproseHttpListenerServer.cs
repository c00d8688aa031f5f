// Replacement for Hprose (Hprose.Server.HproseHttpListenerServer): serves the published methods
// (HproseRPC.MethodTable) on an HttpListener url prefix; each POST is one call (Hprose.RPC.Wire).
using System;
using System.Net;
using System.Threading;
using Hprose.RPC;
using HproseRPC;
using Newtonsoft.Json.Linq;

namespace Hprose.Server
{
    public class HproseHttpListenerServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly MethodTable methods = new MethodTable();
        Thread loop;

        public HproseHttpListenerServer(string url)
        {
            listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
        }

        public void Add(object obj) { methods.Add(obj); }
        public void Add(string name, Delegate func) { methods.Add(name, func); }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "HproseHttpListenerServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                JObject answer;
                try
                {
                    // Any HTTP verb is read as a call here, where the Hprose server answers a GET
                    // with its list of published functions.
                    var call = Wire.Decode(context.Request.InputStream);
                    var name = (string)call["m"];
                    var args = (JArray)call["a"] ?? new JArray();
                    Type type = null;
                    var result = methods.Invoke(name, args, out type);
                    answer = new JObject { ["r"] = Wire.ToToken(result), ["t"] = Wire.TypeName(type) };
                }
                catch (Exception ex)
                {
                    answer = new JObject { ["e"] = ex.Message };
                }
                var body = Wire.Encode(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }
}
