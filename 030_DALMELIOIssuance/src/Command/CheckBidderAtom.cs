/*
 * Compares the bidder name stored at 投标基本信息/投标信息/投标人名称 with the name returned by
 * SecurityHelper.GetCAName, showing both names and failing generation when they differ.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 检测CA名称
    /// </summary>
    public class 检查投标人名称一致Atom : Atom
    {
        public 检查投标人名称一致Atom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
            // The Type attribute is stored on the instance but Execute does not read it.
            检查投标人名称一致Type = (conf as XmlElement).GetAttribute("Type");
        }

        public string 检查投标人名称一致Type { get; set; }

        public override bool Execute()
        {
            var xmlNameDataModel = new DataModel("投标基本信息/投标信息/投标人名称");
            var xmlName = xmlNameDataModel.GetValueAsString("Value");
            var caName = SecurityHelper.GetCAName("", "");

            // string.Equals is ordinal and case-sensitive, so names differing only in spacing or
            // case fail the check.
            if (xmlName.Equals(caName))
            {
                return true;
            }
            else
            {
                MessageInfo.ShowFailInfo("请确保新建工程使用CA名称：" + xmlName + " 与生成时使用CA名称：" + caName + " 一致！");
                return false;
            }
        }

        public override string Type()
        {
            return "检查投标人名称一致";
        }
    }
}
