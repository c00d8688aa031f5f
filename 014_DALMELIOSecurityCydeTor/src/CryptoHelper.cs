/*
 * Wraps a COM component that reads a CA lock and signs, verifies, encrypts and decrypts files with
 * its certificate. The component is created once in the static constructor and kept in a shared
 * static field. Every public method reaches it through ca(). Most methods wrap any failure in a
 * new exception whose message names the operation and keeps the original as the inner exception.
 * Encryption returns an envelope string, and decryption needs that same string back as its key.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DALMELIO.Security.CydeTor
{
    /// <summary>
    /// 颐信CA锁封装的第三方DLL读取或字符串处理类
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Single component instance shared by every method; the static constructor assigns it
        /// before any member of the class can run.
        /// </summary>
        public static BFCrypt.BFFileCrypt BFca;

        /// <summary>
        /// ca锁类型：1=BJCA,2=颐信新CA锁，3=颐信旧CA锁
        /// </summary>
        public static int caType;
        /// <summary>
        /// ca锁的数量
        /// </summary>
        public static int caCount;

        /// <summary>
        /// 当前证书号id
        /// </summary>
        public static string cur_Cert_ID = string.Empty;

        /// <summary>
        /// 获取CA开发组件实例
        /// </summary>
        /// <returns>返回CA开发组件实例</returns>

        public static BFCrypt.BFFileCrypt ca()
        {
            // Both type queries run on each call before the shared instance is returned, so a lock
            // that cannot be read throws here, inside the caller's try block.
            int caType = BFca.GetCAType();
            
            int certType = BFca.GetCertType();

            return BFca;
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static CryptoHelper()
        {
            // Looks up the registered COM class by its class id and activates it; if activation
            // throws inside this static constructor, every later use of the class fails with a
            // TypeInitializationException.
            BFca = (BFCrypt.BFFileCrypt)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("D04E234F-65F7-4EE1-A66F-6690493F198E")));
        }

        /// <summary>
        /// 获取CA开证的所在地
        /// </summary>
        /// <returns>返回CA证所在地</returns>
        public static string GetIssuer()
        {
            // Each branch queries the lock again through GetCAType; any value other than 1, 2 or
            // 3, such as 0, falls through to the text for an unrecognised lock.
            if (GetCAType() == 1)
            {
                return "BJCA";
            }
            else if (GetCAType() == 2)
            {
                return "颐信新CA锁";
            }
            else if (GetCAType() == 3)
            {
                return "颐信旧CA锁";
            }
            else
                return "没有识别到锁";
        }

        /// <summary>
        /// 获取CA锁型号
        /// </summary>
        /// <returns>返回CA锁的类型</returns>
        public static int GetCAType()
        {
            try
            {
                return ca().GetCAType();
            }
            catch (Exception ex)
            {
                // Keeps the component's own error as the inner exception beneath the generic
                // read-failure message.
                throw new Exception("读取CA锁失败！", ex);
            }
        }

        /// <summary>
        /// 查询可用的CA锁数，宇信多个同时操作时，后续要用index
        /// </summary>
        /// <returns>返回可用的CA锁数</returns>
        public static int GetCACount()
        {
            try
            {
                return ca().GetCACount();
            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
        }

        /// <summary>
        /// 获取证书号
        /// </summary>
        /// <returns>返回证书证书号</returns>
        public static string get__Cert_ID()
        {
            try
            {
                // Calls the component's GetSerialNumber, while GetSerialNumber below calls
                // GetSerialNumber2, so the two methods can return different values.
                return ca().GetSerialNumber();
            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
        }

        /// <summary>
        /// 获取证书证书号
        /// </summary>
        /// <returns>返回证书证书号</returns>
        public static string GetSerialNumber()
        {
            try
            {
                return ca().GetSerialNumber2();
            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
        }

        /// <summary>
        /// 获取证书名称
        /// </summary>
        /// <returns>返回证书名称</returns>
        public static string GetCAName()
        {
            string certname = string.Empty;

            try
            {
                int caType = ca().GetCAType();
                int nCertType = ca().GetCertType();
                certname = ca().GetCertName();

                // The component reports a missing certificate as returned text, not as an error,
                // so that text is raised here and then wrapped by the catch below.
                if (certname.ToLower().Contains("未找到"))
                {
                    throw new Exception(certname);
                }


            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
            return certname;
        }

        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns>返回证书内容</returns>
        public static string GetCertInfo()
        {
            try
            {
                return ca().GetCertConext();

            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
        }

        /// <summary>
        /// 对某一文件进行签名
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>

        public static string SignFile(string file)
        {
            string pbszSign = string.Empty;

            try
            {
                // A file that does not exist skips signing, and the method returns an empty string
                // rather than throwing.
                if (File.Exists(file))
                {
                    string pbszCert = string.Empty;
                    ca().SignFile(file, out pbszCert, out pbszSign);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("读取CA锁失败！", ex);
            }
            return pbszSign;
        }

        /// <summary>
        /// 对某一文件进行验签
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool VerifySign(string file, string key)
        {
            // Failures from the component are not wrapped here; a missing file gives false, and
            // only a positive return from VerifyFile counts as a valid signature.
            if (File.Exists(file))
            {
                int ret = ca().VerifyFile(file, "", key);
                if (ret > 0) return true;
            }
            return false;
        }





        /// <summary>
        /// 对某一文件进行加密
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool EncryptFile(string file,string destFile,out string key)
        {
            try
            {
                int caType = ca().GetCAType();

                // A lock type of 0 means no lock was found; this exception, like the certificate
                // check below, reaches the caller wrapped in the encryption-failure message.
                if (caType == 0)
                    throw new Exception("请插入CA锁！");

                string enevelope = string.Empty;
                string pbszCert = ca().GetCertConext();
                int certType = ca().GetCertType();
                // Only certificate type 1 is accepted for encryption.
                if (certType != 1)
                    throw new Exception("请插入企业CA锁！");

                ca().EncryptFile(file,
                  destFile, out enevelope);

                // An empty envelope is reported as false with an empty key, not as an exception.
                if (string.IsNullOrEmpty(enevelope))
                {
                    key = "";
                    return false;

                }
                // The caller must keep this envelope and pass it unchanged to DeEncryptFile as its
                // key.
                key = enevelope;
                return true;

            }
            catch (Exception ex)
            {
                throw new Exception("CA锁加密失败！", ex);
            }
         


            
        }

        public static bool DeEncryptFile(string file,string destFile,string key)
        {

            try
            {
                int caType = ca().GetCAType();
                // Rejects zero and negative lock types before any decryption is attempted.
                if (caType <= 0)
                    throw new Exception("未找到加密锁！");

                int certType = ca().GetCertType();
                string IBJCert = ca().GetCertConext();
                string sEnvelope = string.Empty;



                // Recovers the session envelope from the stored key with the current lock; an
                // empty result stops the process before the file is touched.
                sEnvelope = ca().DecryptSK(caType, key);
                if (sEnvelope == "")
                    throw new Exception("解密随机密文失败！");
                int ret = ca().DecryptFile2(caType, certType, file, sEnvelope, destFile);
                // True only when DecryptFile2 returns exactly 1, so a return of 0 or 2 gives
                // false.
                return !(ret != 1);
            }
            catch (Exception ex)
            {
                throw new Exception("文件解密失败！", ex);
            }


        }



    }
}
