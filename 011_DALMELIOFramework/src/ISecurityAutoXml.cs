/*
 * Two abstract bases for services that sign and encrypt files and keep the CA details in an XML
 * record next to each file. Both write that record by compiling the CAInfo.gxml template with a
 * CAInfoXmlModel and then validating it against CAInfo.xsd. Both wrap their after-write checks so
 * that any failure comes back as one verification error. The first base leaves every operation
 * abstract. The adapter implements them over an ISecurity Service: it builds the model, writes the
 * record, then reads it back from disk and verifies it, using the first signature and the first
 * envelope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 安全区服务
    /// </summary>
    public abstract class ISecurityAutoXmlService : ISecurityAutoXml, IRegionService
    {
        /// <summary>
        /// CAInfo.xml的路径
        /// </summary>
        public virtual string CA_XML { get { return Path.Combine(ServiceManager.ExesRoot, "template", "CAInfo.gxml"); } }

        /// <summary>
        /// CAInfo.xml的路径
        /// </summary>
        public virtual string CA_XSD { get { return Path.Combine(ServiceManager.ExesRoot, "template", "CAInfo.xsd"); } }

        /// <summary>
        /// 获取CA厂家名称
        /// </summary>
        /// <returns></returns>
        public abstract string GetCAName();

        /// <summary>
        /// 数字签名，并输出XML到目标文件(文件名后缀.xml)
        /// </summary>
        /// <param name="file">文件路径</param>
        public abstract void Sign(string file);
        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="file">文件路径</param>
        public abstract void VerifySign(string file);

        /// <summary>
        /// 数字签名，并加密，并输出XML到目标文件(文件名后缀.xml)
        /// </summary>
        /// <param name="source">文件源路径</param>
        /// <param name="dest">目标文件名</param>

        public abstract void SignAndEncrypt(string source, string dest);
        /// <summary>
        /// 解密，并验证数字签名
        /// </summary>
        /// <param name="source">文件源路径</param>
        /// <param name="dest">目标文件名</param>
        public abstract void DecryptAndVerifySign(string source, string dest);

        /// <summary>
        /// 根据模型创建CA信息文件，并应用XSD验证
        /// </summary>
        /// <param name="destXml">目标xml文件名</param>
        /// <param name="cainfo">xml模型</param>
        protected void CreateCAInfoXml(string destXml, CAInfoXmlModel cainfo)
        {
            //创建XML
            GIssuance.Xml.RunCompile(CA_XML, destXml, cainfo);
            //应对XSD验证
            GIssuance.Xsd.Validate(destXml, CA_XSD);
        }

        /// <summary>
        /// 增加验证，如果验证失败，抛出异常
        /// </summary>
        /// <param name="func"></param>
        protected void VerifyInCreateFunc(Action func)
        {
            // Any exception from the check is rethrown as "验证不通过[...]" with the original as the
            // inner exception. The record has already been written by then.
            try
            {
                func();
            }
            catch (Exception ex)
            {
                throw new Exception($"验证不通过[{ex.Message}]", ex);
            }
        }

        /// <summary>
        /// Reports success without doing any work, and derived classes may override it.
        /// </summary>
        public virtual bool Init(OpSort sort)
        {
            return true;
        }
        /// <summary>
        /// Does nothing here.
        /// </summary>
        public virtual void Close(bool result) { }

        public virtual IntPtr ParentHandle { get; set; }
    }

    /// <summary>
    /// CA签章和加密XML服务接口[同ISecurity接口，只不过基于XML文档格式创建]
    /// </summary>
    public abstract class ISecurityAutoXmlAdapterForISecurityFile : ISecurityAutoXml, IRegionService
    {
        /// <summary>
        /// 服务接口
        /// </summary>
        public abstract ISecurity Service { get; }

        /// <summary>
        /// CAInfo.xml的路径
        /// </summary>
        public virtual string CA_XML { get { return Path.Combine(ServiceManager.ExesRoot, "template", "CAInfo.gxml"); } }

        /// <summary>
        /// CAInfo.xml的路径
        /// </summary>
        public virtual string CA_XSD { get { return Path.Combine(ServiceManager.ExesRoot, "template", "CAInfo.xsd"); } }


        /// <summary>
        /// 获取CA厂家名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetCAName()
        {
            // Passes straight through to the wrapped service.
            return Service.GetCAName();
        }

        /// <summary>
        /// 数字签名，并输出XML到目标文件(文件名后缀.xml)
        /// </summary>
        /// <param name="file">文件路径</param>
        public virtual void Sign(string file)
        {
            // The record sits beside the file with a .xml extension, so "a.doc" and "a.pdf" in one
            // folder share "a.xml"; the record of "a.xml" is "a.xml.xml".
            var caxml = CAXmlOf(file);
            // DoSign runs first, so a missing file throws before any record is written. The record
            // is then compiled and validated against the XSD.
            CreateCAInfoXml(caxml, DoSign(file));
            // Verifies against the record read back from disk, so it checks what was stored and
            // not the in-memory model.
            VerifyInCreateFunc(() => VerifySign(file, caxml));
        }
        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="file">文件路径</param>
        public virtual void VerifySign(string file)
        {
            // Uses the same naming rule as Sign, so the record Sign wrote is the one found here.
            var caxml = CAXmlOf(file);
            VerifySign(file, caxml);
        }

        /// <summary>
        ///数字签名，并加密，并输出XML到目标文件(文件名后缀.xml)
        /// </summary>
        /// <param name="source">文件源路径</param>
        /// <param name="dest">目标文件名</param>
        public virtual void SignAndEncrypt(string source, string dest)
        {
            //1、数字签名
            var sign = DoSign(source);

            //2、加密
            var smd5 = SecurityHelper.MD5FileHash(source);
            // The MD5 of source is taken just before this call so the round trip below can compare
            // the decrypted bytes with it. The returned envelope string goes into the record, and
            // dest holds the encrypted output.
            var envelope = Service.EncryptFile(source, dest);
            //3、加密信息
            var key = Service.GetPublicEncryptKey();
            var envelopeItems = new List<信封项>();
            var issuer = Service.GetIssuer();
            var sn = Service.GetSignCertSN();

            // One item with 加密角色 1 and 加密方式 1. The serial number passed is the one GetSignCertSN
            // returns.
            envelopeItems.Add(new 信封项(envelope, key, issuer, sn, 1, 1));

            // The envelope is added to the same model as the signature, so one record holds both.
            // The one-item list meets 信封信息's non-empty rule.
            sign.加密信封.Add(new 信封信息(envelope, envelopeItems));

            //4、创建XML信息文件
            var caxml = CAXmlOf(source);
            // The record is named after source, not dest. For example, "a.doc" encrypted to
            // "a.enc" gets "a.xml", which DecryptAndVerifySign("a.enc", ...) finds again because
            // both names change to the same .xml name.
            CreateCAInfoXml(caxml, sign);

            VerifyInCreateFunc(() =>
            {
                // GetTempFileName already creates the file, so Decrypt's exists check passes. The
                // smd5 comparison is what confirms the content.
                var temp = Path.GetTempFileName();
                try
                {
                    Decrypt(dest, temp, caxml, smd5);
                    // The signature is checked over the decrypted copy, against the record just
                    // written.
                    VerifySign(temp, caxml);
                }
                finally
                {
                    // Runs whether the check passed or threw, so no temporary file is left behind.
                    File.Delete(temp);
                }
            });
        }

        /// <summary>
        /// 解密，并验证数字签名
        /// </summary>
        /// <param name="source">文件源路径</param>
        /// <param name="dest">目标文件名</param>
        public virtual void DecryptAndVerifySign(string source, string dest)
        {
            // The record is looked up from the encrypted file's name.
            var caxml = CAXmlOf(source);
            // No hash is passed, so only the existence of the decrypted output is checked here.
            Decrypt(source, dest, caxml);
            // dest has already been written by the time the signature is checked.
            VerifySign(dest, caxml);
        }

        /// <summary>
        /// 根据模型创建CA信息文件，并应用XSD验证
        /// </summary>
        /// <param name="destXml">目标xml文件名</param>
        /// <param name="cainfo">xml模型</param>
        protected virtual void CreateCAInfoXml(string destXml, CAInfoXmlModel cainfo)
        {
            //创建XML
            GIssuance.Xml.RunCompile(CA_XML, destXml, cainfo);
            //应对XSD验证
            GIssuance.Xsd.Validate(destXml, CA_XSD);
        }

        /// <summary>
        /// 增加验证，如果验证失败，抛出异常
        /// </summary>
        /// <param name="func"></param>
        protected virtual void VerifyInCreateFunc(Action func)
        {
            try
            {
                func();
            }
            catch (Exception ex)
            {
                // Same wrapping as in the first base class.
                throw new Exception($"验证不通过[{ex.Message}]", ex);
            }
        }

        /// <summary>
        /// The CA record beside a file: its name with the extension .xml, or with .xml added when
        /// it is an .xml file, so the record never overwrites the file.
        /// </summary>
        private static string CAXmlOf(string file)
        {
            // The extension compare ignores case: "A.XML" gives "A.XML.xml". ChangeExtension
            // replaces only the last extension, so "a.b.doc" gives "a.b.xml", and "a" with no
            // extension gives "a.xml".
            return string.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase) ? file + ".xml" : Path.ChangeExtension(file, ".xml");
        }

        /// <summary>
        /// Builds a new model that holds exactly one signature item.
        /// </summary>
        private CAInfoXmlModel DoSign(string file)
        {
            // Checked before any Service call.
            if (!File.Exists(file)) throw new Exception($"文件[{Path.GetFileName(file)}]未找到");
            //1、数字签名
            var sign = Service.SignFile(file);
            //2、签名信息
            var key = Service.GetPublicSignKey();

            var xmlmodel = new CAInfoXmlModel();
            var issuer = Service.GetIssuer();
            var sn = Service.GetSignCertSN();
            // Uses the default 签名方式 of 1. The identifier and the time are stamped inside the 签名信息
            // constructor.
            xmlmodel.数字签名.Add(new 签名信息(sign, key, issuer, sn));
            return xmlmodel;
        }

        private void VerifySign(string file, string caxml)
        {
            if (!File.Exists(file)) throw new Exception($"文件[{Path.GetFileName(file)}]未找到");
            if (!File.Exists(caxml)) throw new Exception($"文件[{Path.GetFileName(file)}]对应的CA信息文件未找到");
            // Only the first 数字签名 entry is used afterwards. A record with none makes the index
            // throw ArgumentOutOfRangeException.
            var caInfoxml = new CAInfoXmlModel(caxml);
            //获取封套中信息，进行验证
            var sign = caInfoxml.数字签名[0];
            // Missing attributes parse as empty strings, so they are rejected here.
            if (string.IsNullOrEmpty(sign.数字签名)) throw new Exception($"文件信息损坏:数字签名为空！");
            if (string.IsNullOrEmpty(sign.签名公钥)) throw new Exception($"文件信息损坏:签名公钥为空！");

            //1、数字签名验证
            if (!Service.VerifySignFile(file, sign.数字签名, sign.签名公钥))
            {
                // A false result becomes an exception, so this method either returns normally or
                // throws.
                throw new Exception($"{Path.GetFileName(file)}签名验证不通过");
            }
        }

        /// <summary>
        /// checkmd5 is optional; null or empty skips the content comparison.
        /// </summary>
        private void Decrypt(string source, string dest, string caxml, string checkmd5 = null)
        {
            if (!File.Exists(source)) throw new Exception($"文件[{Path.GetFileName(source)}]未找到");
            // The message names the source file, not the record file.
            if (!File.Exists(caxml)) throw new Exception($"文件[{Path.GetFileName(source)}]对应的CA信息文件未找到");
            var caInfoxml = new CAInfoXmlModel(caxml);
            //获取封套中信息，进行验证
            var env = caInfoxml.加密信封[0];
            if (string.IsNullOrEmpty(env.数字信封)) throw new Exception($"文件信息损坏:数字信封为空！");
            //2、解密
            Service.DecryptFile(source, dest, env.数字信封);
            // Guards against DecryptFile returning without having produced dest.
            if (!File.Exists(dest)) throw new Exception("解密校验：未能解出文件！");
            // Both hashes come from SecurityHelper.MD5FileHash, so they can be compared as plain
            // strings.
            if (!string.IsNullOrEmpty(checkmd5) && SecurityHelper.MD5FileHash(dest) != checkmd5) throw new Exception("解密校验：与原始文件不一致！");
        }

        /// <summary>
        /// Not virtual, unlike Close and ParentHandle, so derived classes cannot override it.
        /// </summary>
        public bool Init(OpSort sort)
        {
            return true;
        }
        public virtual void Close(bool result) { }

        public virtual IntPtr ParentHandle { get; set; }
    }
}
