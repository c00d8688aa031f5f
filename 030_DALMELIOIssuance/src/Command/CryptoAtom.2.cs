/*
 * Digital-signature step that hands its configuration node, the shared model and WorkDir to
 * SecurityHelper.Execute and shows the helper's output text in a failure dialog when it reports
 * false.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Security.Cryptography;
using System.Xml;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 数字签名
    /// </summary>
    public class CryptoAtom : Atom
    {
        public string CryptoType { get; set; }
        public CryptoAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
            // The Type attribute is kept in CryptoType, but Execute passes the whole Config node
            // to the helper instead.
            CryptoType = (conf as XmlElement).GetAttribute("Type");
        }

        public override bool Execute()
        {
            var result = string.Empty;
            var exeResult = SecurityHelper.Execute(Config, Model, WorkDir,out result); 
            if (!exeResult)
            {
                MessageInfo.ShowFailInfo("Error: 数字证书获取失败！"+result+"！");
            }
            return exeResult;
        }
        public override string Type()
        {
            return "Crypto";
        }
    }
}
