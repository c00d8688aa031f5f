/*
 * Runs the signing step by handing the whole config node, the Model and WorkDir to
 * SecurityHelper.Execute, and turns a failed call into an exception rather than a false result.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 签名原子类
    /// </summary>
    public class CryptoAtom : Atom
    {
        /// <summary>
        /// 签名类型
        /// </summary>
        public string CryptoType { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public CryptoAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
            this.CryptoType = (conf as XmlElement).GetAttribute("Type");
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            string message = string.Empty;
            // Execute never returns false; callers must catch instead. An empty message from the
            // helper falls back to the text asking for a valid, unexpired CA lock, and otherwise
            // the helper's own message is embedded.
            if (!SecurityHelper.Execute(this.Config, this.Model, this.WorkDir, ref message))
            {
                if (message == "")
                    throw new Exception("Error: CA信息获取失败！失败原因：请插入有效的CA锁，并确保CA锁在有效期内！");
                else
                    throw new Exception("Error: CA信息获取失败！失败原因：" + message + "！");
            }
            return true;
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "Crypto";
        }
    }
}
