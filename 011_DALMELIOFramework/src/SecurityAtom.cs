/*
 * Signs, verifies, encrypts and decrypts files, and reads certificate details, through an
 * ISecurity service reached over an IPC link; SignItem and CAItem only carry signature and
 * certificate values. Every read of Service opens a fresh client, so each certificate property and
 * each operation makes its own remote call. Sign keeps the last signature and SignAndEncrypt the
 * last envelope in protected fields, which the 数字签名 and 数字信封 properties return.
 */
using Hprose.Client;
using System;
using System.IO;
using System.Net.Sockets;

namespace DALMELIO.Framework
{
    public class SignItem
    {
        public string CA类型 { get; set; }
        public string 签名公钥 { get; set; }
        public string 签名证书序列号 { get; set; }
        public string 数字签名 { get; set; }
        public string 加密公钥 { get; set; }
        public string 加密证书序列号 { get; set; }
        public string 数字信封 { get; set; }
    }
    public class CAItem
    {
        public string CA类型 { get; set; }
        public string 签名公钥 { get; set; }
        public string 签名证书序列号 { get; set; }
        public string 数字签名 { get; set; }
        public string 加密公钥 { get; set; }
        public string 加密证书序列号 { get; set; }
        public string 数字信封 { get; set; }
        public string CA机构编码 { get; set; }
        public string CA使用者类型 { get; set; }
        public string 个人CA身份证号MD5 { get; set; }
        public string 企业社会信用代码 { get; set; }
        public string 加密算法 { get; set; }
        public string 招标人加密公钥 { get; set; }
        public string 招标人加密方式 { get; set; }
        public string ZMD5 { get; set; }
        public string TMD5 { get; set; }
    }

    public class SecurityAtom
    {
        protected IpcLinker pService;

        /// <summary>
        /// The component path comes from the region setting, with the demo DLL under ExesRoot as
        /// fallback. The exception filter matches GIssuance.SecurityService: it restarts the linker
        /// on socket errors and turns socket and web errors into user messages.
        /// </summary>
        public virtual ISecurity Service
        {
            get
            {
                var dllPath = ServiceManager.Region.加解密;
                if (string.IsNullOrEmpty(dllPath))
                {
                    dllPath = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Security.Demo.dll");
                }
                var client = ServiceManager.ProcessLinker.Security.NewClient(dllPath);
                client.SendAndReceiveExceptionFilter = (func, ex) =>
                {
                    if (ex is SocketException)
                    {
                        ServiceManager.ProcessLinker.StartIpcLinker(ServiceManager.ProcessLinker.Security);
                        ServiceManager.LogError($"调用加解密组件{func}方法时发生崩溃", ex);
                        return new Exception("CA数字证书应用环境加解密驱动程序崩溃，请尝试重新安装驱动或联系厂家。", ex);
                    }
                    else if (ex is System.Net.WebException)
                    {
                        ServiceManager.LogError($"调用加解密组件{func}方法时发生404服务尚未启动", ex);
                        return new Exception("加解密服务正在启动中，请稍后再试。", ex);
                    }
                    else
                        return ex;

                };
                return client.UseService<ISecurity>();
            }
        }

        /// <summary>
        /// Null until SignAndEncrypt succeeds; a later call that fails leaves the previous value.
        /// </summary>
        protected string _ciphertext;
        public virtual string 数字信封
        {
            get { return _ciphertext; }
        }

        protected string _signtext;
        public virtual string 数字签名
        {
            get { return _signtext; }
        }

        /// <summary>
        /// Unlike the two cached texts, these values are fetched from the service on every read.
        /// </summary>
        public virtual string CA厂商
        {
            get { return Service.GetIssuer(); }
        }

        public virtual string CA锁内企业名称
        {
            get { return Service.GetCAName(); }
        }

        public virtual string CA锁硬件序列号
        {
            get { return Service.GetCASerial(); }
        }

        public virtual string 签名公钥
        {
            get { return Service.GetPublicSignKey(); }
        }

        public virtual string 签名证书序列号
        {
            get { return Service.GetSignCertSN(); }
        }

        public virtual string 加密公钥
        {
            get { return Service.GetPublicEncryptKey(); }
        }

        public virtual string 加密证书序列号
        {
            get { return Service.GetEncryptCertSN(); }
        }

        /// <summary>
        /// The existence check gives a message that names only the file, not its full path; the
        /// signature is then kept for 数字签名.
        /// </summary>
        public virtual string Sign(string file)
        {
            if (!File.Exists(file))
                throw new Exception($"文件[{Path.GetFileName(file)}]未找到");

            _signtext = Service.SignFile(file);
            return _signtext;
        }

        /// <summary>
        /// Signs the source before encrypting it to dest, so both cached texts are refreshed; if
        /// signing throws, nothing is encrypted.
        /// </summary>
        public virtual string SignAndEncrypt(string source, string dest)
        {
            Sign(source);

            _ciphertext = Service.EncryptFile(source, dest);
            return _ciphertext;
        }

        public virtual bool VerifySign(string file, string sign, string key)
        {
            if (!File.Exists(file))
                throw new Exception($"文件[{Path.GetFileName(file)}]未找到");

            return Service.VerifySignFile(file, sign, key);
        }

        /// <summary>
        /// Unlike Sign and VerifySign there is no existence check here, so a missing source is left
        /// to the service.
        /// </summary>
        public virtual void Decrypt(string source, string dest, string key)
        {
            Service.DecryptFile(source, dest, key);
        }
    }
}
