/*
 * Hands out signature-document service proxies over Hprose HTTP through one IpcLinker, kept in
 * Files under the key "Signature". Service registers that linker on first use and takes the
 * component DLL from the region setting, falling back to the demo DLL under ExesRoot. It then
 * calls NewClient and maps transport failures to user-facing messages. Document, GetSealCount and
 * SelectSignature all go through Service, and the bulk close and save methods call Document once
 * per key in Files.
 */
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.IO;
using Hprose.Client;

namespace DALMELIO.Framework
{
    public static class GSignature
    {
        public static ISignDocument Document(string file="")
        {
            return Service<ISignDocument>();
        }
        public static void CloseAllDocument()
        {
            foreach (var doc in Files.Keys)
            {
               Document(doc).Close(); 
            }
        }
        public static void SaveAllDocument()
        {
            foreach (var doc in Files.Keys)
            {
                // Null or empty keys are skipped here; CloseAllDocument has no such check.
                if (!string.IsNullOrEmpty(doc)) Document(doc).Save();
            }
        }

        public static int GetSealCount(string file)
        {
            var doc = GSignature.Document();
            return doc.GetSealCount(file);
        }



        public static bool SelectSignature()
        {
          return  Document("").InitService(); 
        }

        public static T Service<T>() where T:IRegionService
        {
            string onekey = "Signature";
            if (!Files.ContainsKey(onekey ))Files.Add(onekey , ServiceManager.ProcessLinker.Signature);
            string dllfile = ServiceManager.Region.签章;
            if (string.IsNullOrEmpty(dllfile))
            {
                dllfile = System.IO.Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Signature.Demo.dll");
            }
            
            HproseHttpClient client = Files[onekey].NewClient(dllfile);
            // A socket error restarts the IPC linker before the exception is wrapped, so a later
            // call can reach a new process. A WebException is only logged and wrapped, and any
            // other exception passes through unchanged.
            client.SendAndReceiveExceptionFilter = (func, ex) => {
                if (ex is SocketException)
                {
                    ServiceManager.ProcessLinker.StartIpcLinker(Files[onekey]);
                    ServiceManager.LogError($"调用签章组件{func}方法时发生崩溃", ex);
                    return new Exception("PDF电子印章驱动程序崩溃，请尝试重新安装驱动或联系厂家。", ex);
                }
                else if (ex is System.Net.WebException)
                {
                    ServiceManager.LogError($"调用签章组件{func}方法时发生404服务尚未启动", ex);
                    return new Exception("PDF电子印章服务正在启动中，请稍后再试。",ex);
                }
                else return ex;
            };
            return client.UseService<T>();
        }
        public static Dictionary<string, IpcLinker> Files { get; set; } = new Dictionary<string, IpcLinker>();
    }
}
