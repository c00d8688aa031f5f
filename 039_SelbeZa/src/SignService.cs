using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SelbeZa
{
    /// <summary>
    /// The CA share signing service: Start launches it (CAShareDetectInstallTool) when it is not running;
    /// WebSocket sends it the sign request as JSON and returns its answer. Both places come from the
    /// settings SignServicePath and SignServiceUrl.
    /// </summary>
    public static class SignService
    {
        static readonly string ServicePath = ConfigurationManager.AppSettings["SignServicePath"] ?? "CAShareDetectInstallTool.exe";

        public static string ServiceUrl = ConfigurationManager.AppSettings["SignServiceUrl"] ?? "ws://127.0.0.1:18731/";

        public static void Start()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServicePath);
                if (MainForm.IsProcessRunning(Path.GetFileNameWithoutExtension(path)))
                {
                    return;
                }
                if (!File.Exists(path))
                {
                    LogHelper.writeLog("签章服务不存在:" + path);
                    return;
                }
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(path) });
                LogHelper.writeLog("启动签章服务:" + path);
            }
            catch (Exception ex)
            {
                LogHelper.writeLog("启动签章服务失败:" + ex.Message);
            }
        }

        public static async Task<string> WebSocket(GALMEVANBuildParam param)
        {
            using (var socket = new ClientWebSocket())
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                try
                {
                    await socket.ConnectAsync(new Uri(ServiceUrl), timeout.Token);
                    // ReadXml keeps the version in MainForm.m_version; it goes out with the component settings.
                    param.m_caShareComponentConfig.version = MainForm.m_version;
                    byte[] request = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(param));
                    await socket.SendAsync(new ArraySegment<byte>(request), WebSocketMessageType.Text, true, timeout.Token);

                    var answer = new StringBuilder();
                    var buffer = new byte[4096];
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), timeout.Token);
                        answer.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    }
                    while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);

                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token);
                    LogHelper.writeLog("签章服务应答:" + answer);
                    return answer.ToString();
                }
                catch (Exception ex)
                {
                    LogHelper.writeLog("签章请求失败:" + ex.Message);
                    return null;
                }
            }
        }
    }
}
