/*
 * Holds the signature and envelope records of a CA information XML document, built either in
 * memory or from a file. The file constructor takes each CA信息/数字签名 and CA信息/加密信封 element under the
 * root and turns it into a 签名信息 or a 信封信息, and each 信封信息 then parses its own 信封项 children. Each
 * value comes from an attribute of the same name. The in-memory constructors instead compute an
 * MD5 identifier and the current local time, so those two values are set once on creation and only
 * read back when parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace DALMELIO.Framework
{
    /// <summary>
    /// CA签名和加密XML模型
    /// </summary>
    public class CAInfoXmlModel : GDataInterface
    {
        /// <summary>
        /// 读取CAInfo.xml格式结构
        /// </summary>
        /// <param name="xmlfile"></param>
        public CAInfoXmlModel(string xmlfile)
        {
            //1、读取Model
            XmlDocument xml = new XmlDocument();
            // Load throws for a missing or malformed file, and nothing here catches it, so the
            // exception goes to the caller.
            xml.Load(xmlfile);
            // The path is relative to the document, so the root element must be named CA信息. A
            // different root, or no matching children, leaves both lists empty instead of failing.
            foreach (XmlElement node in xml.SelectNodes("CA信息/数字签名"))
            {
                // Entries keep document order, and the adapter's verification reads only index 0.
                数字签名.Add(new 签名信息(node));
            }
            foreach (XmlElement node in xml.SelectNodes("CA信息/加密信封"))
            {
                加密信封.Add(new 信封信息(node));
            }
        }

        /// <summary>
        /// 新建
        /// </summary>
        public CAInfoXmlModel() { }
        /// <summary>
        /// 数字签名列表
        /// </summary>
        public List<签名信息> 数字签名 { get; set; } = new List<签名信息>();
        /// <summary>
        /// 加密信封列表
        /// </summary>
        public List<信封信息> 加密信封 { get; set; } = new List<信封信息>();

    }

    public class 签名信息
    {
        /// <summary>
        /// 0-无验证，1-DER验证，2-RSA验证
        /// </summary>
        public int 签名方式 { get; internal set; }
        /// <summary>
        /// 数字签名
        /// </summary>
        public string 数字签名 { get; internal set; }
        /// <summary>
        /// 签名公钥
        /// </summary>
        public string 签名公钥 { get; set; }
        /// <summary>
        /// 签名证书签发厂家
        /// </summary>
        public string 签名证书厂家 { get; set; }
        /// <summary>
        /// 签名证书序列号
        /// </summary>
        public string 签名证书序列号 { get; set; }
        /// <summary>
        /// 签名标识
        /// </summary>
        public string 签名标识 { get; internal set; }
        /// <summary>
        /// 签名时间
        /// </summary>
        public string 签名时间 { get; internal set; }

        /// <summary>
        /// Used when signing: 签名方式 defaults to 1, and the identifier and the time are worked out
        /// here instead of being passed in.
        /// </summary>
        public 签名信息(string 数字签名, string 签名公钥,string 签名证书厂家, string 签名证书序列号, int 签名方式 = 1)
        {
            this.签名方式 = 签名方式;
            this.数字签名 = 数字签名;
            this.签名公钥 = 签名公钥;
            this.签名证书厂家 = 签名证书厂家;
            this.签名证书序列号 = 签名证书序列号;

            // 签名标识 is the MD5 of the signature string itself, so two records with the same
            // signature text get the same identifier.
            签名标识 = MD5Helper.GetMD5FromString(数字签名);
            // Local time on a 24-hour clock, to the second, with no time zone recorded.
            签名时间 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Each attribute is copied as stored. XmlElement.GetAttribute returns an empty string, not
        /// null, for a missing attribute, so absent values show up as empty strings.
        /// </summary>
        public 签名信息(XmlElement xmlnode)
        {
            签名方式 = xmlnode.GetAttribute("签名方式").ToSafeInt();
            数字签名 = xmlnode.GetAttribute("数字签名");
            签名公钥 = xmlnode.GetAttribute("签名公钥");
            签名证书厂家 = xmlnode.GetAttribute("签名证书厂家");
            签名证书序列号 = xmlnode.GetAttribute("签名证书序列号");
            // The stored identifier and time are kept as written and are not computed again from
            // 数字签名.
            签名标识 = xmlnode.GetAttribute("签名标识");
            签名时间 = xmlnode.GetAttribute("签名时间");
        }
    }

    public class 信封信息
    {
        public string 数字信封 { get; internal set; }
        public List<信封项> 信封项 { get; internal set; }

        /// <summary>
        /// Needs at least one 信封项: a null or empty list throws before anything is assigned.
        /// </summary>
        public 信封信息(string 数字信封,List<信封项> 信封项集合)
        {
            if (信封项集合 == null || 信封项集合.Count <= 0) throw new Exception("信封项列表不能为空");
            this.数字信封 = 数字信封;
            this.信封项 = 信封项集合;
        }

        /// <summary>
        /// Unlike the other constructor, this one accepts an element with no 信封项 children. The list
        /// is then empty, but never null.
        /// </summary>
        public 信封信息(XmlElement xmlnode)
        {
            数字信封 = xmlnode.GetAttribute("数字信封");
            this.信封项 = new List<信封项>();
            // Selects only the direct 信封项 children of this element.
            foreach (XmlElement node in xmlnode.SelectNodes("信封项"))
            {
                this.信封项.Add(new 信封项(node));
            }
        }
    }

    public class 信封项
    {
        /// <summary>
        /// 加密方式，0-未加密，1-DER加密,2-RSA加密
        /// </summary>
        public int 加密方式 { get; internal set; }
        /// <summary>
        /// Copied from the constructor argument, or read from the attribute of the same name.
        /// </summary>
        public string 加密证书厂家 { get; set; }
        public string 加密证书序列号 { get; set; }
        /// <summary>
        /// 加密公钥
        /// </summary>
        public string 加密公钥 { get; set; }
        /// <summary>
        /// 信封标识
        /// </summary>
        public string 信封标识 { get; internal set; }
        /// <summary>
        /// 加密时间
        /// </summary>
        public string 加密时间 { get; internal set; }
        /// <summary>
        /// 加密角色
        /// </summary>
        public int 加密角色 { get; internal set; }

        /// <summary>
        /// 机构CA登记号（NOCS码，即CA机构编码）
        /// </summary>
        public string CA机构编码 { get; internal set; }
        /// <summary>
        /// 类型（个人：personal，企业：enterprise）
        /// </summary>
        public string CA使用者类型 { get; internal set; }
        /// <summary>
        /// 个人证书中身份证号的MD5
        /// </summary>
        public string 个人CA身份证号MD5 { get; internal set; }
        /// <summary>
        /// 企业CA中提供的统一信用代码/组织机构代码证号/工商执照号/事业单位证书号等（必须保证一个号码对应且只对应一个实体）
        /// </summary>
        public string 企业社会信用代码 { get; internal set; }
        /// <summary>
        /// 加密算法
        /// </summary>
        public string 加密算法 { get; internal set; }

        /// <summary>
        /// The 数字信封 argument is not stored; it only feeds the MD5 in 信封标识. The adapter's
        /// six-argument call binds to this overload because it supplies every parameter here, so
        /// the CA holder properties stay null.
        /// </summary>
        public 信封项(string 数字信封, string 加密公钥, string 加密证书厂家, string 加密证书序列号, int 加密角色 = 1, int 加密方式 = 1)
        {
            this.加密角色 = 加密角色;
            this.加密方式 = 加密方式;
            this.加密公钥 = 加密公钥;
            this.加密证书厂家 = 加密证书厂家;
            this.加密证书序列号 = 加密证书序列号;
            信封标识 = MD5Helper.GetMD5FromString(数字信封);
            加密时间 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Same steps as the shorter overload, plus the CA holder fields, which stay null when left
        /// out.
        /// </summary>
        public 信封项(string 数字信封, string 加密公钥, string 加密证书厂家, string 加密证书序列号, int 加密角色 = 1, int 加密方式 = 1,string CA机构编码=null,string CA使用者类型=null,string 个人CA身份证号MD5=null,string 企业社会信用代码=null,string 加密算法=null)
        {
            this.加密角色 = 加密角色;
            this.加密方式 = 加密方式;
            this.加密公钥 = 加密公钥;
            this.加密证书厂家 = 加密证书厂家;
            this.加密证书序列号 = 加密证书序列号;
            信封标识 = MD5Helper.GetMD5FromString(数字信封);
            加密时间 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            this.CA机构编码 = CA机构编码;
            this.CA使用者类型 = CA使用者类型;
            this.个人CA身份证号MD5 = 个人CA身份证号MD5;
            this.企业社会信用代码 = 企业社会信用代码;
            this.加密算法 = 加密算法;
        }

        /// <summary>
        /// Parses one 信封项 element. 信封标识 and 加密时间 are read back as stored, and missing attributes
        /// become empty strings.
        /// </summary>
        public 信封项(XmlElement xmlnode)
        {
            加密角色 = xmlnode.GetAttribute("加密角色").ToSafeInt();
            加密方式 = xmlnode.GetAttribute("加密方式").ToSafeInt();
            加密公钥 = xmlnode.GetAttribute("加密公钥");
            加密证书厂家 = xmlnode.GetAttribute("加密证书厂家");
            加密证书序列号 = xmlnode.GetAttribute("加密证书序列号");
            信封标识 = xmlnode.GetAttribute("信封标识");
            加密时间 = xmlnode.GetAttribute("加密时间");
            CA机构编码 = xmlnode.GetAttribute("CA机构编码");
            CA使用者类型 = xmlnode.GetAttribute("CA使用者类型");
            个人CA身份证号MD5 = xmlnode.GetAttribute("个人CA身份证号MD5");
            企业社会信用代码 = xmlnode.GetAttribute("企业社会信用代码");
            加密算法 = xmlnode.GetAttribute("加密算法");
        }
    }
}
