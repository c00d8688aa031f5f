/*
 * Validates the evaluation-method scoring setup before a bid file is produced. It walks the
 * scoring items of the one-envelope and then the two-envelope settings, collecting every 评审步骤 name
 * in one shared list and summing 分值 for items not marked 是否合格制. Generation fails if any step name
 * repeats across both envelopes or if the scored items do not total exactly 100.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Collections.Generic;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 检测控件数据合法性
    /// </summary>
    public class CodeCheckAtom : Atom
    {
        public CodeCheckAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            bool hasSame = false;
            List<string> yixiefengSteps = new List<string>();
            int yixiefengScore = 0;
            bool hasRequired = false;

            if (new DataModel("评标办法[@Name='一信封评标办法设置']/设置/评标分值组成/评标分值构成") != null)
            {
                foreach (XmlNode item in new DataModel("评标办法[@Name='一信封评标办法设置']/设置/评标分值组成/评标分值构成").Node.SelectNodes("Item"))
                {
                    // Items marked as qualification-only add no points; any scored item also sets
                    // hasRequired, which turns on the 100-point check.
                    if (!item.GetValueAsBoolean("是否合格制"))
                    {
                        hasRequired = true;
                        yixiefengScore += item.GetValueAsInt("分值");
                    }

                    // The name list spans both envelopes, so a duplicate within one envelope or
                    // between the two is reported the same way.
                    if (yixiefengSteps.Contains(item.GetValue("评审步骤")))
                    {
                        hasSame = true;

                    }
                    yixiefengSteps.Add(item.GetValue("评审步骤"));
                }
            }

            if (new DataModel("评标办法[@Name='二信封评标办法设置']/设置/评标分值组成/评标分值构成") != null)
            {
                foreach (XmlNode item in new DataModel("评标办法[@Name='二信封评标办法设置']/设置/评标分值组成/评标分值构成").Node.SelectNodes("Item"))
                {
                    if (!item.GetValueAsBoolean("是否合格制"))
                    {
                        hasRequired = true;
                        yixiefengScore += item.GetValueAsInt("分值");
                    }

                    if (yixiefengSteps.Contains(item.GetValue("评审步骤")))
                    {
                        hasSame = true;

                    }

                    yixiefengSteps.Add(item.GetValue("评审步骤"));
                }
            }

            if (hasSame)
            {
                MessageInfo.ShowFailInfo("一信封评审各评审步骤名称与二信封评审步骤名称不可重复！");                 
                return false;
            }

            // Example: scored items of 60 and 30 in envelope one and 10 in envelope two total 100
            // and pass; 60, 30 and 5 give 95 and fail. If every item is qualification-only, the
            // total is not checked.
            if (hasRequired && (!yixiefengScore.Equals(100)))
            {
                MessageInfo.ShowFailInfo("一信封评审各评审步骤分值+二信封评审步骤分值之和应该为100分，当前分值为" + yixiefengScore + "！");                
                return false;
            }

            return true;
        }

        public override string Type()
        {
            return "CodeCheck";
        }
    }
}
