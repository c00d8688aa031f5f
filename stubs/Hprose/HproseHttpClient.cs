// Replacement for Hprose (Hprose.Client.HproseHttpClient): calls a method published by an
// HproseHttpListenerServer with an HTTP POST to the service url (wire format: Hprose.RPC.Wire),
// and builds interface proxies (UseService<T>) whose calls go out the same way.
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Hprose.Common;
using Hprose.RPC;
using Newtonsoft.Json.Linq;

namespace Hprose.Client
{
    public class HproseHttpClient
    {
        readonly string uri;

        public HproseHttpClient(string uri)
        {
            this.uri = uri;
        }

        public bool KeepAlive { get; set; } = true;
        /// <summary>Milliseconds an idle kept-alive connection stays open.</summary>
        public int KeepAliveTimeout { get; set; } = 300000;
        /// <summary>Milliseconds one call may take.</summary>
        public int Timeout { get; set; } = 30000;
        /// <summary>Run repeatedly on the calling thread while it waits for an answer.</summary>
        public Action ActionInWaitResponse { get; set; }
        /// <summary>Given the method name and the exception of a failed call, returns the exception to throw.</summary>
        public Func<string, Exception, Exception> SendAndReceiveExceptionFilter { get; set; }

        public object Invoke(string name, params object[] args)
        {
            return Invoke(name, args ?? new object[0], null);
        }

        public T UseService<T>()
        {
            if (!typeof(T).IsInterface) throw new ArgumentException(typeof(T).FullName + " is not an interface.");
            return (T)new ServiceProxy(typeof(T), this).GetTransparentProxy();
        }

        /// <summary>returnType null: the type the server names for the result.</summary>
        internal object Invoke(string name, object[] args, Type returnType)
        {
            try
            {
                var wait = ActionInWaitResponse;
                if (wait == null) return Send(name, args, returnType);
                var task = Task.Run(() => Send(name, args, returnType));
                while (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(20)) wait();
                return task.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                var filter = SendAndReceiveExceptionFilter;
                var toThrow = filter == null ? null : filter(name, ex);
                if (toThrow == null || toThrow == ex) throw;
                throw toThrow;
            }
        }

        object Send(string name, object[] args, Type returnType)
        {
            var call = new JObject { ["m"] = name, ["a"] = new JArray(args.Select(Wire.ToToken)) };
            var body = Wire.Encode(call);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.KeepAlive = KeepAlive;
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            request.Proxy = null;
            request.ServicePoint.MaxIdleTime = KeepAliveTimeout;
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            JObject answer;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
                answer = Wire.Decode(stream);
            if (answer["e"] != null)
                throw new HproseException((string)answer["e"]);
            var type = returnType ?? Wire.FindType((string)answer["t"]) ?? typeof(object);
            return Wire.FromToken(answer["r"], type);
        }

        sealed class ServiceProxy : RealProxy
        {
            readonly HproseHttpClient client;

            public ServiceProxy(Type type, HproseHttpClient client) : base(type)
            {
                this.client = client;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                try
                {
                    object result;
                    if (method.DeclaringType == typeof(object))
                        result = method.Name == "GetType" ? GetProxiedType() : method.Invoke(this, call.Args);
                    else
                        result = client.Invoke(method.Name, call.Args, method.ReturnType);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception ex)
                {
                    return new ReturnMessage(ex, call);
                }
            }
        }
    }
}
