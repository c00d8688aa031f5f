/*
 * Rewrites the outer bounds of scoring ranges in the XML file at WorkDir/Dest. For the judges'
 * score-summary rule, and for bidder break points when that node exists, the first detail row gets
 * 上区间 9999 and the last row gets 下区间 0, and the document is saved in place. A missing file counts
 * as success with no change; any exception is reported through Error and a dialog and returns
 * false.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{

    public class RaplaceMaxOrMinValueAtom : Atom
    {
     
        public RaplaceMaxOrMinValueAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }


        public override bool Execute()
        {
            try
            {
                var currentPath = System.IO.Path.Combine(WorkDir, Dest);

                if (System.IO.File.Exists(currentPath))
                {
                    XmlDocument doc1 = new XmlDocument();
                    doc1.Load(currentPath);

                    XmlNode rule = doc1.SelectSingleNode("/招标信息/标段信息/评标办法/评委打分汇总规则");

                    
                    // The summary-rule node is required: if it is absent, rule is null and the
                    // resulting exception turns into a false result. With a single detail row,
                    // that row receives both the upper and the lower bound.
                    XmlNodeList ruleList = rule.SelectNodes("评委打分汇总规则明细");
                    ((XmlElement)ruleList[0]).SetAttribute("上区间", "9999");
                    ((XmlElement)ruleList[ruleList.Count-1]).SetAttribute("下区间", "0");

                    rule = doc1.SelectSingleNode("/招标信息/标段信息/评标办法/评审步骤/经济标评审/投标人分界点");
                    // Break points are optional and are changed only when that node exists.
                    if (rule != null)
                    {
                        XmlNodeList ruleList1 = rule.SelectNodes("投标人分界点明细");
                        ((XmlElement)ruleList1[0]).SetAttribute("上区间", "9999");
                        ((XmlElement)ruleList1[ruleList1.Count-1]).SetAttribute("下区间", "0");
                    }

                    doc1.Save(currentPath); 

                }
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                MessageInfo.ShowFailInfo("数据范围修改失败" + Dest);
                return false;
            }
        }

        public override string Type()
        {
            return "RaplaceMaxOrMinValue";
        }
    }

}
