/*
 * Wraps a remote signing and encryption service reached through
 * ServiceManager.ProcessLinker.Security. Every member reads Service, which gets a client for the
 * configured address, installs an error filter and returns an ISecurityMult proxy. Calls made
 * through that proxy sign, encrypt, verify and decrypt files and read details of the inserted CA
 * key. The proxy is fetched again on each read of Service, so this class keeps no client between
 * calls. Close is sent after the other operations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Hprose.Client;

namespace DALMELIO.Framework
{
    /// <summary>
    /// ca加解密服务管理
    /// </summary>
    public class SecurityAtomMult
    {
        protected IpcLinker pService;

        /// <summary>
        /// call service instance
        /// </summary>
        public virtual ISecurityMult Service
        {
            get
            {
                // An empty configured address falls back to "DALMELIO.Security.Demo.dll" in
                // ExesRoot.
                var serverUrl = ServiceManager.Region.加解密;
                if (string.IsNullOrEmpty(serverUrl))
                {
                    serverUrl = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Security.Demo.dll");
                }

                var client = ServiceManager.ProcessLinker.Security.NewClient(serverUrl);

                // The filter turns transport errors into user-facing messages before they reach
                // the caller, keeping the original error as the inner exception.
                client.SendAndReceiveExceptionFilter = (string func, Exception ex) =>
                {
                    if (ex is System.Net.Sockets.SocketException)
                    {
                        // On a socket error the security linker is started again and the failure
                        // is logged. The current call still fails with the wrapped exception.
                        ServiceManager.ProcessLinker.StartIpcLinker(ServiceManager.ProcessLinker.Security);
                        ServiceManager.LogError("调用加解密组件" + func + "方法时发生崩溃", ex);
                        return new Exception("CA数字证书应用环境加解密驱动程序崩溃，请尝试重新安装驱动或联系厂家。", ex);
                    }
                    if (ex is System.Net.WebException)
                    {
                        ServiceManager.LogError("调用加解密组件" + func + "方法时发生404服务尚未启动", ex);
                        // A web error is reported as a service that is still starting. Any other
                        // exception is returned unchanged.
                        return new Exception("加解密服务正在启动中，请稍后再试。", ex);
                    }
                    return ex;
                };
                return client.UseService<ISecurityMult>();
            }
        }

        /// <summary>
        /// CA厂商
        /// </summary>
        public virtual string CA厂商
        {
            get
            {
                return Service.GetIssuer();
            }
        }

        /// <summary>
        /// CA锁内企业名称
        /// </summary>
        public virtual string CA锁内企业名称
        {
            get
            {
                return Service.GetCAName();
            }
        }

        /// <summary>
        /// CA唯一码
        /// </summary>
        public virtual string CA锁硬件序列号
        {
            get
            {
                return Service.GetCASerial();
            }
        }

        public bool ShowSelect(OpSort sort)
        {
            return Service.InitService(sort);
        }

        /// <summary>
        /// 对文件进行签名操作
        /// </summary>
        /// <param name="file">安全路径文件的绝对目标地址</param>
        /// <returns></returns>
        public virtual List<CAItem> Sign(string file)
        {
            return Service.SignFile(file);
        }

        /// <summary>
        /// 加密源文件
        /// </summary>
        /// <param name="source">需要加密的源文件路径</param>
        /// <param name="dest">加密后的文件存储路径</param>
        /// <returns></returns>
        public virtual List<CAItem> SignAndEncrypt(string source, string dest)
        {
            // Passes null as the signature list; SignAndEncryptFile lets a caller supply one.
            return Service.SignAndEncryptFile(source, dest, null);
        }

        /// <summary>
        /// 加密源文件
        /// </summary>
        /// <param name="source">需要加密的源文件路径</param>
        /// <param name="dest">加密后的文件存储路径</param>
        /// <param name="items"></param>
        /// <returns></returns>
        public List<CAItem> SignAndEncryptFile(string source, string dest, List<CAItem> items)
        {
            return Service.SignAndEncryptFile(source, dest, items);
        }

        /// <summary>
        /// 验证文件签名
        /// </summary>
        /// <param name="file">要校验的文件路径</param>
        /// <param name="items">文件数字签名</param>
        public virtual bool VerifySign(string file, List<CAItem> items)
        {
            // The file is checked locally before the remote call, and the message shows only the
            // file name, not the full path.
            if (!File.Exists(file)) throw new Exception($"文件[{Path.GetFileName(file)}]未找到");

            return Service.VerifySignFile(file, items);
        }

        /// <summary>
        /// 解密方法
        /// </summary>
        /// <param name="source">需要解密的源文件路径</param>
        /// <param name="dest">解密后的存储路径</param>
        /// <param name="items">文件数字签名</param>
        public virtual void Decrypt(string source, string dest, List<CAItem> items)
        {
            Service.DecryptFile(source, dest, items);
        }

        /// <summary>
        /// 安全服务后置操作，释放锁资源等，，配合using使用
        /// </summary>
        public virtual void Close(bool sussess)
        {
            Service.Close(sussess);
        }
    }
}
