/*
 * Holds bid-evaluation settings as text values plus two lists of rule rows, and defines the two
 * rule-row types. Every setter compares the incoming value with the stored one and returns early
 * when they match; otherwise it stores the value and calls RaisePropertyChanged with the
 * property's name. Each rule row keeps two flags, 第一条 and CanDelete, from which three read-only
 * position properties are derived. The flag setters also raise the derived names, so those change
 * together with the flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// Every setting is a string, so numeric-looking entries such as 报价打分分值, 计算价下浮率 or the
    /// deduction values are kept as entered text. Nothing in this class parses or range-checks
    /// them.
    /// </summary>
    public class EvaluationSettingInfo : NotifyModel
    {
        /// <summary>
        /// This is the only backing field here with an initial value. 计算规则 therefore reads a
        /// default string before any assignment, while every other string property reads null.
        /// </summary>
        string 计算规则s = "系统内置计算规则";
        /// <summary>
        /// 评分方式
        /// </summary>
        public string 评审步骤评分方式
        {
            get { return myItemModel; }
            set
            {
                // Ordinal comparison matches exact characters with no culture or case folding.
                // Null equals null, but null and an empty string differ, so changing one into the
                // other still notifies.
                if (String.Equals(myItemModel, value, StringComparison.Ordinal)) return;
                this.myItemModel = value;
                this.RaisePropertyChanged("评审步骤评分方式");
            }
        }


        /// <summary>
        /// 技术标：评审方式
        /// </summary>
        public string 技术标评审方式
        {
            get { return FangShi; }
            set
            {
                if (String.Equals(FangShi, value, StringComparison.Ordinal)) return;
                this.FangShi = value;
                this.RaisePropertyChanged("技术标评审方式");
            }
        }

        /// <summary>
        /// 是否需要报价打分评审
        /// </summary>
        public string 有无报价打分评审
        {
            get { return BaoJia; }
            set
            {
                if (String.Equals(BaoJia, value, StringComparison.Ordinal)) return;
                this.BaoJia = value;
                this.RaisePropertyChanged("有无报价打分评审");
            }
        }



        /// <summary>
        /// 报价打分分值
        /// </summary>
        public string 报价打分分值
        {
            get { return FenZhi; }
            set
            {
                if (String.Equals(FenZhi, value, StringComparison.Ordinal)) return;
                this.FenZhi = value;
                this.RaisePropertyChanged("报价打分分值");
            }
        }

        /// <summary>
        /// 打分汇总方式
        /// </summary>
        public string 打分汇总方式
        {
            get { return HuiZongFangShi; }
            set
            {
                if (String.Equals(HuiZongFangShi, value, StringComparison.Ordinal)) return;
                this.HuiZongFangShi = value;
                this.RaisePropertyChanged("打分汇总方式");
            }
        }

        /// <summary>
        /// 计算价取值方法
        /// </summary>
        public string 计算价取值方法
        {
            get { return JiSuanJiaFangFa; }
            set
            {
                if (String.Equals(JiSuanJiaFangFa, value, StringComparison.Ordinal)) return;
                this.JiSuanJiaFangFa = value;
                this.RaisePropertyChanged("计算价取值方法");
            }
        }
        /// <summary>
        /// 取值方法：计算规则
        /// </summary>
        public string 计算规则
        {
            get { return 计算规则s; }
            set
            {
                // Assigning the same text as the initial default is caught by this check and
                // raises nothing, so the default never produces a notification on its own.
                if (String.Equals(计算规则s, value, StringComparison.Ordinal)) return;
                this.计算规则s = value;
                this.RaisePropertyChanged("计算规则");
            }
        }


        /// <summary>
        /// 其他内容
        /// </summary>
        public string 其他内容
        {
            get { return QiTaNeiRong; }
            set
            {
                if (String.Equals(QiTaNeiRong, value, StringComparison.Ordinal)) return;
                this.QiTaNeiRong = value;
                this.RaisePropertyChanged("其他内容");
            }
        }


        public string 计算价下浮率
        {
            get { return xiaFu; }
            set
            {
                if (String.Equals(xiaFu, value, StringComparison.Ordinal)) return;
                this.xiaFu = value;
                this.RaisePropertyChanged("计算价下浮率");
            }
        }

        public string 上浮扣分
        {
            get { return kouFen; }
            set
            {
                if (String.Equals(kouFen, value, StringComparison.Ordinal)) return;
                this.kouFen = value;
                this.RaisePropertyChanged("上浮扣分");
            }
        }



        public string 下浮扣分
        {
            get { return kouFenxia; }
            set
            {
                if (String.Equals(kouFenxia, value, StringComparison.Ordinal)) return;
                this.kouFenxia = value;
                this.RaisePropertyChanged("下浮扣分");
            }
        }

        public ObservableCollection<RuleSetting> 评委打分汇总规则设置
        {
            get { return ruleSettings; }
            set
            {
                // The comparison is by reference. Replacing the list with another instance
                // notifies even if its rows match. Adding or removing rows in the current list
                // goes through the collection itself and never reaches this setter.
                if (Object.Equals(ruleSettings, value)) return;
                this.ruleSettings = value;
                this.RaisePropertyChanged("评委打分汇总规则设置");
            }
        }

        public ObservableCollection<RuleSetting2> 平均值计算规则设置
        {
            get { return ruleSettings2; }
            set
            {
                // Same reference rule as the list above, applied to the averaging rule rows.
                if (Object.Equals(ruleSettings2, value)) return;
                this.ruleSettings2 = value;
                this.RaisePropertyChanged("平均值计算规则设置");
            }
        }

        /// <summary>
        /// These backing fields are declared together and are all null until set; only 计算规则s above
        /// has a default.
        /// </summary>
        string myItemModel, FangShi, BaoJia, FenZhi, HuiZongFangShi, JiSuanJiaFangFa, QiTaNeiRong, xiaFu, kouFen, kouFenxia;

        ObservableCollection<RuleSetting> ruleSettings;
        ObservableCollection<RuleSetting2> ruleSettings2;
    }

    /// <summary>
    /// Rule row for averaging. Its members match RuleSetting one for one and the two share no base
    /// beyond NotifyModel, so any change to the position logic must be made in both types.
    /// </summary>
    public class RuleSetting2 : NotifyModel
    {
        /// <summary>
        /// 少于或等于此数按实际家数计算
        /// </summary>
        public string 下区间
        {
            get { return Xia_Qu_Jian; }
            set
            {
                if (String.Equals(Xia_Qu_Jian, value, StringComparison.Ordinal)) return;
                this.Xia_Qu_Jian = value;
                this.RaisePropertyChanged("下区间");
            }
        }

        /// <summary>
        /// 大于或等于此数按固定家数计算
        /// </summary>
        public string 上区间
        {
            get { return shang_Qu_Jian; }
            set
            {
                if (String.Equals(shang_Qu_Jian, value, StringComparison.Ordinal)) return;
                this.shang_Qu_Jian = value;
                this.RaisePropertyChanged("上区间");
            }
        }


        /// <summary>
        /// 中间：去掉最高数目
        /// </summary>
        public string 去掉最高数目
        {
            get { return Qu_zuigao; }
            set
            {
                if (String.Equals(Qu_zuigao, value, StringComparison.Ordinal)) return;
                this.Qu_zuigao = value;
                this.RaisePropertyChanged("去掉最高数目");
            }
        }


        /// <summary>
        /// 中间：去掉最低数目
        /// </summary>
        public string 去掉最低数目
        {
            get { return Qu_zuidi; }
            set
            {
                if (String.Equals(Qu_zuidi, value, StringComparison.Ordinal)) return;
                this.Qu_zuidi = value;
                this.RaisePropertyChanged("去掉最低数目");
            }
        }
        /// <summary>
        /// The getters of 最后一条 and 非最后一条 read this flag, so its setter raises those two names
        /// before its own. 中间条目 depends only on CanDelete and is not raised here.
        /// </summary>
        public bool 第一条
        {
            get { return _第一条; }
            set
            {
                if (_第一条 == value) return;
                _第一条 = value;
                this.RaisePropertyChanged("最后一条");
                this.RaisePropertyChanged("非最后一条");
                this.RaisePropertyChanged("第一条");
            }
        }

        /// <summary>
        /// This is a read-only alias for CanDelete with no setter, so it changes only through
        /// CanDelete's setter.
        /// </summary>
        public bool 中间条目
        {
            get { return CanDelete; }
        }

        public bool 最后一条
        {
            // Worked states: 第一条 true with CanDelete false gives a first row with 最后一条 false.
            // CanDelete true gives a middle row with 中间条目 true and 最后一条 false. Both false gives
            // 最后一条 true and 非最后一条 false.
            get { return !CanDelete && !第一条; }
        }

        public bool 非最后一条
        {
            // This is always the negation of 最后一条, so every setter that raises 最后一条 raises this
            // name too.
            get { return !最后一条; }
        }

        public bool CanDelete
        {
            get { return _CanDelete; }
            set
            {
                // The equal-value guard means setting the flag to its current value raises none of
                // the four names.
                if (_CanDelete == value) return;
                _CanDelete = value;
                // All three derived properties read CanDelete, so each is raised before CanDelete
                // itself.
                this.RaisePropertyChanged("中间条目");
                this.RaisePropertyChanged("最后一条");
                this.RaisePropertyChanged("非最后一条");
                this.RaisePropertyChanged("CanDelete");
            }
        }
        /// <summary>
        /// The interval bounds and trim counts are stored as text and are never converted or
        /// compared with each other here.
        /// </summary>
        string Xia_Qu_Jian, shang_Qu_Jian, Qu_zuigao, Qu_zuidi;
        /// <summary>
        /// Both flags default to false, so a new row reports 最后一条 true and 非最后一条 false until one
        /// flag is set.
        /// </summary>
        bool _第一条, _CanDelete;
    }

    /// <summary>
    /// This has the same members and notification order as RuleSetting2. It is the row type for
    /// 评委打分汇总规则设置, while RuleSetting2 backs 平均值计算规则设置.
    /// </summary>
    public class RuleSetting : NotifyModel
    {
        /// <summary>
        /// 少于或等于此数按实际家数计算
        /// </summary>
        public string 下区间
        {
            get { return Xia_Qu_Jian; }
            set
            {
                if (String.Equals(Xia_Qu_Jian, value, StringComparison.Ordinal)) return;
                this.Xia_Qu_Jian = value;
                this.RaisePropertyChanged("下区间");
            }
        }

        /// <summary>
        /// 大于或等于此数按固定家数计算
        /// </summary>
        public string 上区间
        {
            get { return shang_Qu_Jian; }
            set
            {
                if (String.Equals(shang_Qu_Jian, value, StringComparison.Ordinal)) return;
                this.shang_Qu_Jian = value;
                this.RaisePropertyChanged("上区间");
            }
        }


        /// <summary>
        /// 中间：去掉最高数目
        /// </summary>
        public string 去掉最高数目
        {
            get { return Qu_zuigao; }
            set
            {
                if (String.Equals(Qu_zuigao, value, StringComparison.Ordinal)) return;
                this.Qu_zuigao = value;
                this.RaisePropertyChanged("去掉最高数目");
            }
        }


        /// <summary>
        /// 中间：去掉最低数目
        /// </summary>
        public string 去掉最低数目
        {
            get { return Qu_zuidi; }
            set
            {
                if (String.Equals(Qu_zuidi, value, StringComparison.Ordinal)) return;
                this.Qu_zuidi = value;
                this.RaisePropertyChanged("去掉最低数目");
            }
        }
        public bool 第一条
        {
            get { return _第一条; }
            set
            {
                if (_第一条 == value) return;
                _第一条 = value;
                // This is raised for the same reason as in RuleSetting2: 最后一条 and 非最后一条 both read
                // 第一条.
                this.RaisePropertyChanged("最后一条");
                this.RaisePropertyChanged("非最后一条");
                this.RaisePropertyChanged("第一条");
            }
        }

        public bool 中间条目
        {
            get { return CanDelete; }
        }

        public bool 最后一条
        {
            // This is true only when neither CanDelete nor 第一条 is set, as in RuleSetting2.
            get { return !CanDelete && !第一条; }
        }

        public bool 非最后一条
        {
            get { return !最后一条; }
        }

        public bool CanDelete
        {
            get { return _CanDelete; }
            set
            {
                if (_CanDelete == value) return;
                _CanDelete = value;
                // The three derived names are raised before CanDelete, matching the order in
                // RuleSetting2.
                this.RaisePropertyChanged("中间条目");
                this.RaisePropertyChanged("最后一条");
                this.RaisePropertyChanged("非最后一条");
                this.RaisePropertyChanged("CanDelete");
            }
        }
        string Xia_Qu_Jian, shang_Qu_Jian, Qu_zuigao, Qu_zuidi;
        /// <summary>
        /// Both flags default to false, so a new row starts in the 最后一条 state.
        /// </summary>
        bool _第一条, _CanDelete;
    }
}
