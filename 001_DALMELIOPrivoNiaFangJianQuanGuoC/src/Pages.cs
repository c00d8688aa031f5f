/*
 * Three HtmlPageModel subclasses expose values held in the shared DataModel<Model>.Current as
 * bindable page properties. They keep no state of their own. Every read and write goes straight to
 * the 项目信息, 投标信息 or 报价明细设置表 objects of that current model, so a value edited on one page, such as
 * 法定代表人姓名 or 项目名称, shows up on every other page that forwards to it. Writable properties change
 * the model only when the new value differs, then call RaisePropertyChanged with the property's
 * name. Read-only properties are recomputed from the model on every read. Each page's
 * SumErrorCount hands a fixed list of property names to SumValidateErrors, and only the names in
 * that list count toward the page's error total.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DALMELIO.Framework;
using System.Xml.Serialization;
using System.Windows;
using System.Linq;


namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// Page model whose properties forward to 项目信息, with a few read-only values computed from 投标信息
    /// and 报价明细设置表.
    /// </summary>
    public class 一投标函及投标函附录PageModel : HtmlPageModel
    {
        /// <summary>
        /// The flag lives in 项目信息, so it persists with the model and is shared with any other code
        /// that reads that field.
        /// </summary>
        public bool PreviewHideNotSelected {
            get { return DataModel<Model>.Current.项目信息.PreviewHideNotSelected; }
            set
            {
                // The comparison goes through the getter, so it checks against the value stored in
                // the model. An equal assignment neither writes nor raises PropertyChanged.
                if (PreviewHideNotSelected == value) return;

                DataModel<Model>.Current.项目信息.PreviewHideNotSelected = value;
                RaisePropertyChanged("PreviewHideNotSelected");
            }
        }

        /// <summary>
        /// Both this property and 项目名称 write the same 项目信息 fields that 三授权委托书PageModel edits.
        /// </summary>
        public string 招标人名称
        {
            get { return DataModel<Model>.Current.项目信息.招标人名称; }
            set
            {
                if (招标人名称 == value) return;
                DataModel<Model>.Current.项目信息.招标人名称 = value;
                RaisePropertyChanged("招标人名称");
            }
        }
        public string 项目名称
        {
            get { return DataModel<Model>.Current.项目信息.项目名称; }
            set
            {
                if (项目名称 == value) return;
                DataModel<Model>.Current.项目信息.项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }

        /// <summary>
        /// Read-only. It scans every entry of 报价明细设置表 and keeps the 列内容 of the last entry whose
        /// 报价名称 is exactly "投标总报价". If entries with 列内容 "100" and then "200" both match, the result
        /// is "200". With no match it returns "".
        /// </summary>
        public string 投标总价
        {
            get
            {
                string mFirst = "";
                foreach (PriceItem p in DataModel<Model>.Current.报价明细设置表)
                {
                    // The match is an exact, case-sensitive string comparison, with no trimming of
                    // 报价名称.
                    if (p.报价名称 == "投标总报价")
                    {
                        mFirst = p.列内容;
                    }
                }
                return mFirst;
            }
        }

        /// <summary>
        /// Read-only pass-through with no setter. Because it raises no change notification, the
        /// page sees a new value only when it reads the property again.
        /// </summary>
        public string 负责人姓名 => DataModel<Model>.Current.投标信息.负责人姓名;

        /// <summary>
        /// Read-only. It picks the bidder's own name or the consortium lead's name, depending on
        /// 是否联合体投标.
        /// </summary>
        public string 牵头方单位
        {
            get
            {
                // Only the exact string "否" selects 投标单位名称. Any other value, including null or an
                // empty string, takes the consortium branch.
                if (DataModel<Model>.Current.投标信息.是否联合体投标 == "否")
                {
                    return DataModel<Model>.Current.投标信息.投标单位名称;
                }
                else
                {
                    // The first member whose 角色 equals "牵头人" wins, so later members with the same
                    // role are ignored. If no member has that role, FirstOrDefault yields null,
                    // and ?. makes the result null instead of throwing.
                    string name = DataModel<Model>.Current.投标信息.联合体列表.FirstOrDefault(p => !string.IsNullOrEmpty(p.角色) && p.角色 == "牵头人")?.单位名称;
                    return name;
                }
            }
        }

        /// <summary>
        /// The date is kept as a string, and [Required] is the only rule attached to it.
        /// </summary>
        [Required]
        public string 投标函日期
        {
            get { return DataModel<Model>.Current.项目信息.投标函日期; }
            set
            {
                if (投标函日期 == value) return;
                DataModel<Model>.Current.项目信息.投标函日期 = value;
                RaisePropertyChanged("投标函日期");
            }
        }

        public string 法定代表人姓名
        {
            get { return DataModel<Model>.Current.项目信息.法定代表人姓名; }
            set
            {
                if (法定代表人姓名 == value) return;
                DataModel<Model>.Current.项目信息.法定代表人姓名 = value;
                RaisePropertyChanged("法定代表人姓名");
            }
        }

        /// <summary>
        /// Read-only pass-through from 投标信息. It is still listed in SumErrorCount, so its validation
        /// counts toward this page's total.
        /// </summary>
        public string 负责人证书编号
        {
            get
            {
                return DataModel<Model>.Current.投标信息.负责人证书编号;
            }

        }

        /// <summary>
        /// Each 备注 property below follows the same pattern: it forwards to the field of the same
        /// name in 项目信息, with no attribute on it.
        /// </summary>
        public string 投标总报价备注
        {
            get { return DataModel<Model>.Current.项目信息.投标总报价备注; }
            set
            {
                if (投标总报价备注 == value) return;
                DataModel<Model>.Current.项目信息.投标总报价备注 = value;
                RaisePropertyChanged("投标总报价备注");
            }
        }
        public string 投标总报价组成约定内容
        {
            get { return DataModel<Model>.Current.项目信息.投标总报价组成约定内容; }
            set
            {
                if (投标总报价组成约定内容 == value) return;
                DataModel<Model>.Current.项目信息.投标总报价组成约定内容 = value;
                RaisePropertyChanged("投标总报价组成约定内容");
            }
        }
        public string 全过程工程咨询服务期备注
        {
            get { return DataModel<Model>.Current.项目信息.全过程工程咨询服务期备注; }
            set
            {
                if (全过程工程咨询服务期备注 == value) return;
                DataModel<Model>.Current.项目信息.全过程工程咨询服务期备注 = value;
                RaisePropertyChanged("全过程工程咨询服务期备注");
            }
        }
        public string 投标总报价组成备注
        {
            get { return DataModel<Model>.Current.项目信息.投标总报价组成备注; }
            set
            {
                if (投标总报价组成备注 == value) return;
                DataModel<Model>.Current.项目信息.投标总报价组成备注 = value;
                RaisePropertyChanged("投标总报价组成备注");
            }
        }
        public string 投标有效期备注
        {
            get { return DataModel<Model>.Current.项目信息.投标有效期备注; }
            set
            {
                if (投标有效期备注 == value) return;
                DataModel<Model>.Current.项目信息.投标有效期备注 = value;
                RaisePropertyChanged("投标有效期备注");
            }
        }
        public string 投标保证金备注
        {
            get { return DataModel<Model>.Current.项目信息.投标保证金备注; }
            set
            {
                if (投标保证金备注 == value) return;
                DataModel<Model>.Current.项目信息.投标保证金备注 = value;
                RaisePropertyChanged("投标保证金备注");
            }
        }

        /// <summary>
        /// Not listed in SumErrorCount, so it adds nothing to this page's error total.
        /// </summary>
        public string 投标保证金
        {
            get { return DataModel<Model>.Current.项目信息.投标保证金; }
            set
            {
                if (投标保证金 == value) return;
                DataModel<Model>.Current.项目信息.投标保证金 = value;
                RaisePropertyChanged("投标保证金");
            }
        }
        public string 全过程工程咨询服务期
        {
            get { return DataModel<Model>.Current.项目信息.全过程工程咨询服务期; }
            set
            {
                if (全过程工程咨询服务期 == value) return;
                DataModel<Model>.Current.项目信息.全过程工程咨询服务期 = value;
                RaisePropertyChanged("全过程工程咨询服务期");
            }
        }

        /// <summary>
        /// The value is a string, and these attributes carry all of its rules. It is in the
        /// SumErrorCount list, so a failure on any of them adds to the page's count.
        /// </summary>
        [Required, Compare(GreaterThan = 0), IntegerNum]
        public string 投标有效期
        {
            get { return DataModel<Model>.Current.项目信息.投标有效期; }
            set
            {
                if (投标有效期 == value) return;
                DataModel<Model>.Current.项目信息.投标有效期 = value;
                RaisePropertyChanged("投标有效期");
            }
        }

        /// <summary>
        /// The setter replaces the whole collection in the model. Equals on ObservableCollection
        /// compares references, so assigning a different instance with the same items still raises
        /// PropertyChanged. Adding, removing or editing items in place never passes through this
        /// setter.
        /// </summary>
        public ObservableCollection<投标函附录表Item> 投标函附录表
        {
            get { return DataModel<Model>.Current.项目信息.投标函附录表; }
            set
            {
                if (Equals(投标函附录表, value)) return;
                DataModel<Model>.Current.项目信息.投标函附录表 = value;
                RaisePropertyChanged("投标函附录表");
            }
        }

        /// <summary>
        /// Builds the names to validate on every call and returns SumValidateErrors' count for
        /// them. Read-only 牵头方单位, 负责人姓名 and 负责人证书编号 are included. 投标总价, 投标保证金, 全过程工程咨询服务期,
        /// 投标总报价组成备注, 投标总报价组成约定内容 and 投标函附录表 are not, so errors on them never reach this total.
        /// </summary>
        public override int SumErrorCount()
        {
            List<string> pageFields = new List<string>();
            pageFields.Add("招标人名称");
            pageFields.Add("项目名称");
            pageFields.Add("牵头方单位");
            pageFields.Add("投标函日期");
            pageFields.Add("法定代表人姓名");
            pageFields.Add("负责人姓名");
            pageFields.Add("负责人证书编号");
            pageFields.Add("投标总报价备注");
            pageFields.Add("全过程工程咨询服务期备注");
            pageFields.Add("投标有效期备注");
            pageFields.Add("投标保证金备注");
            pageFields.Add("投标有效期");

            int currentErrorCount = this.SumValidateErrors(pageFields);
            return currentErrorCount;
        }

        /// <summary>
        /// Throws for every bookmark, so callers may use only the parameterless overload with this
        /// page.
        /// </summary>
        public override int SumErrorCount(string bookmark)
        {
            throw new Exception("这里需实现 各bookmark范围内错误数统计方法");
        }

    }

    /// <summary>
    /// Page model for the 授权委托书 fields. It shares 法定代表人姓名 and 项目名称 with the other pages through
    /// 项目信息.
    /// </summary>
    public class 三授权委托书PageModel : HtmlPageModel
    {
        public string 法定代表人姓名
        {
            get { return DataModel<Model>.Current.项目信息.法定代表人姓名; }
            set
            {
                if (法定代表人姓名 == value) return;
                DataModel<Model>.Current.项目信息.法定代表人姓名 = value;
                RaisePropertyChanged("法定代表人姓名");
            }
        }
        /// <summary>
        /// Same rule as 牵头方单位 on the first page: the exact value "否" returns the bidder's own name,
        /// and anything else returns the first "牵头人" member's name or null.
        /// </summary>
        public string 投标单位名称
        {
            get
            {
                if (DataModel<Model>.Current.投标信息.是否联合体投标 == "否")
                {
                    return DataModel<Model>.Current.投标信息.投标单位名称;
                }
                else
                {
                    string name = DataModel<Model>.Current.投标信息.联合体列表.FirstOrDefault(p => !string.IsNullOrEmpty(p.角色) && p.角色 == "牵头人")?.单位名称;
                    return name;
                }
            }
        }
        /// <summary>
        /// Together with 委托期限 and 授权委托书日期, this is one of the three [Required] values on this page.
        /// </summary>
        [Required]
        public string 我方代理人
        {
            get { return DataModel<Model>.Current.项目信息.我方代理人; }
            set
            {
                if (我方代理人 == value) return;
                DataModel<Model>.Current.项目信息.我方代理人 = value;
                RaisePropertyChanged("我方代理人");
            }
        }
        public string 项目名称
        {
            get { return DataModel<Model>.Current.项目信息.项目名称; }
            set
            {
                if (项目名称 == value) return;
                DataModel<Model>.Current.项目信息.项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }

        [Required]
        public string 委托期限
        {
            get { return DataModel<Model>.Current.项目信息.委托期限; }
            set
            {
                if (委托期限 == value) return;
                DataModel<Model>.Current.项目信息.委托期限 = value;
                RaisePropertyChanged("委托期限");
            }
        }
        [Required]
        public string 授权委托书日期
        {
            get { return DataModel<Model>.Current.项目信息.授权委托书日期; }
            set
            {
                if (授权委托书日期 == value) return;
                DataModel<Model>.Current.项目信息.授权委托书日期 = value;
                RaisePropertyChanged("授权委托书日期");
            }
        }

        /// <summary>
        /// 投标单位名称 is computed and left out of this list. The other five properties are counted,
        /// including 法定代表人姓名 and 项目名称, which carry no [Required] here.
        /// </summary>
        public override int SumErrorCount()
        {
            List<string> pageFields = new List<string>();
            pageFields.Add("法定代表人姓名");
            pageFields.Add("我方代理人");
            pageFields.Add("项目名称");
            pageFields.Add("委托期限");
            pageFields.Add("授权委托书日期");

            int currentErrorCount = this.SumValidateErrors(pageFields);
            return currentErrorCount;
        }

        /// <summary>
        /// Throws for any bookmark, like the first page's overload.
        /// </summary>
        public override int SumErrorCount(string bookmark)
        {
            throw new Exception("这里需实现 各bookmark范围内错误数统计方法");
        }

    }

    /// <summary>
    /// Page model whose properties, apart from 投标单位名称, are all [Required] and forward to 项目信息.
    /// </summary>
    public class 二法定代表人身份证明PageModel : HtmlPageModel
    {

        /// <summary>
        /// Read-only, with the same "否" test and "牵头人" lookup as the other two pages. This getter
        /// is not in SumErrorCount, so a null name adds no error here.
        /// </summary>
        public string 投标单位名称
        {
            get
            {
                if (DataModel<Model>.Current.投标信息.是否联合体投标 == "否")
                {
                    return DataModel<Model>.Current.投标信息.投标单位名称;
                }
                else
                {
                    string name = DataModel<Model>.Current.投标信息.联合体列表.FirstOrDefault(p => !string.IsNullOrEmpty(p.角色) && p.角色 == "牵头人")?.单位名称;
                    return name;
                }
            }


        }

        [Required]
        public string 单位性质
        {
            get { return DataModel<Model>.Current.项目信息.单位性质; }
            set
            {
                if (单位性质 == value) return;
                DataModel<Model>.Current.项目信息.单位性质 = value;
                RaisePropertyChanged("单位性质");
            }
        }

        [Required]
        public string 地址
        {
            get { return DataModel<Model>.Current.项目信息.地址; }
            set
            {
                if (地址 == value) return;
                DataModel<Model>.Current.项目信息.地址 = value;
                RaisePropertyChanged("地址");
            }
        }

        [Required]
        public string 成立时间
        {
            get { return DataModel<Model>.Current.项目信息.成立时间; }
            set
            {
                if (成立时间 == value) return;
                DataModel<Model>.Current.项目信息.成立时间 = value;
                RaisePropertyChanged("成立时间");
            }
        }

        [Required]
        public string 经营期限
        {
            get { return DataModel<Model>.Current.项目信息.经营期限; }
            set
            {
                if (经营期限 == value) return;
                DataModel<Model>.Current.项目信息.经营期限 = value;
                RaisePropertyChanged("经营期限");
            }
        }

        /// <summary>
        /// This is the same 项目信息 field the other two pages expose without [Required]. Its rules
        /// differ by page, while the stored value stays shared.
        /// </summary>
        [Required]
        public string 法定代表人姓名
        {
            get { return DataModel<Model>.Current.项目信息.法定代表人姓名; }
            set
            {
                if (法定代表人姓名 == value) return;
                DataModel<Model>.Current.项目信息.法定代表人姓名 = value;
                RaisePropertyChanged("法定代表人姓名");
            }
        }

        [Required]
        public string 性别
        {
            get { return DataModel<Model>.Current.项目信息.性别; }
            set
            {
                if (性别 == value) return;
                DataModel<Model>.Current.项目信息.性别 = value;
                RaisePropertyChanged("性别");
            }
        }

        /// <summary>
        /// Age is kept as a string, with [Required] as its only rule.
        /// </summary>
        [Required]
        public string 年龄
        {
            get { return DataModel<Model>.Current.项目信息.年龄; }
            set
            {
                if (年龄 == value) return;
                DataModel<Model>.Current.项目信息.年龄 = value;
                RaisePropertyChanged("年龄");
            }
        }

        [Required]
        public string 职务
        {
            get { return DataModel<Model>.Current.项目信息.职务; }
            set
            {
                if (职务 == value) return;
                DataModel<Model>.Current.项目信息.职务 = value;
                RaisePropertyChanged("职务");
            }
        }

        [Required]
        public string 法定代表人身份证明日期
        {
            get { return DataModel<Model>.Current.项目信息.法定代表人身份证明日期; }
            set
            {
                if (法定代表人身份证明日期 == value) return;
                DataModel<Model>.Current.项目信息.法定代表人身份证明日期 = value;
                RaisePropertyChanged("法定代表人身份证明日期");
            }
        }


        /// <summary>
        /// Counts errors for the nine [Required] properties. The list order differs from the
        /// declaration order and does not change the sum.
        /// </summary>
        public override int SumErrorCount()
        {
            List<string> pageFields = new List<string>();
            pageFields.Add("单位性质");
            pageFields.Add("地址");
            pageFields.Add("法定代表人姓名");
            pageFields.Add("成立时间");
            pageFields.Add("经营期限");
            pageFields.Add("性别");
            pageFields.Add("年龄");
            pageFields.Add("职务");
            pageFields.Add("法定代表人身份证明日期");

            int currentErrorCount = this.SumValidateErrors(pageFields);
            return currentErrorCount;
        }

        /// <summary>
        /// Returns 0 for any bookmark, including null. Unlike the other two pages, this overload
        /// never throws.
        /// </summary>
        public override int SumErrorCount(string bookmark)
        {
            return 0;
        }
    }
}
