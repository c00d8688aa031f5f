/*
 * Gives the rest of the program one static access point to the helper objects for files, security,
 * XML, XSD, zip and hardware, each created by a static initializer and replaceable through its
 * setter. SecurityService<T> builds typed clients for the encryption service: it picks the
 * component path from the region setting, falls back to the demo DLL under ExesRoot, and opens a
 * new client from the Security linker on every call.
 */
using Hprose.Client;
using System;
using System.IO;
using System.Net.Sockets;

namespace DALMELIO.Framework
{
    public class GIssuance
    {
        public static FileAtom File { get; set; } = new FileAtom();

        public static SecurityAtom Security { get; set; } = new SecurityAtom();

        public static SecurityAtomMult SecurityMult { get; set; } = new SecurityAtomMult();

        public static XmlDataInterfaceAtom Xml { get; set; } = new XmlDataInterfaceAtom();

        public static XsdValidateAtom Xsd { get; set; } = new XsdValidateAtom();

        public static ZipAtom Zip { get; set; } = new ZipAtom();

        public static HardwareAtom Hardware { get; set; } = new HardwareAtom();

        public static T SecurityService<T>() where T : IRegionService
        {
            var dllPath = ServiceManager.Region.加解密;
            if (string.IsNullOrEmpty(dllPath))
            {
                dllPath = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Security.Demo.dll");
            }
            var client = ServiceManager.ProcessLinker.Security.NewClient(dllPath);
            // Socket failures restart the Security linker, are logged and become a user-facing
            // message; web failures are logged and reported as the service still starting; any
            // other exception passes through unchanged.
            client.SendAndReceiveExceptionFilter = (func, ex) =>
            {
                if (ex is SocketException)
                {
                    ServiceManager.ProcessLinker.StartIpcLinker(ServiceManager.ProcessLinker.Security);
                    ServiceManager.LogError($"调用加解密组件{func}方法时发生崩溃", ex);
                    return new Exception("CA数字证书应用环境 加解密驱动程序崩溃，请尝试重新安装驱动或联系厂家。", ex);
                }
                else if (ex is System.Net.WebException)
                {
                    ServiceManager.LogError($"调用加解密组件{func}方法时发生404服务尚未启动", ex);
                    return new Exception("加解密服务正在启动中，请稍后再试。", ex);
                }
                else
                    return ex;
            };
            return client.UseService<T>();
        }
    }
}
