/*
 * Binds a WPF bid-entry page to the single shared `DataModel<Model>.Current` instance. Nearly
 * every property reads or writes `项目信息`, or a row of `开标一览表`, instead of keeping its own state.
 * Visibility strings ("Visible"/"Collapsed") and prompt texts are recomputed on each read from
 * `报价评审`, `是否专门面向中小企业`, `是否接受联合体`, `报价方式` and the bidder's choices. They refresh on screen only
 * when some setter raises their names. `SumErrorCount` first fills the uppercase price row through
 * `SetBJDX`, then picks which fields to validate from those same flags, and adds each
 * opening-table row's own error count. `ValidateExpr` adds a cross-field check that the
 * small/micro amount does not exceed the total bid.
 */
using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// Holds no fields of its own, so every value shown always reflects what is currently stored in
    /// `DataModel&lt;Model&gt;.Current`.
    /// </summary>
    public class BaseInfoPageModel : WpfPageModel
    {
        /// <summary>
        /// `ObservableCollection` does not override `Equals`, so the guard compares by reference:
        /// assigning the same list instance again raises nothing, while an equal-looking new list
        /// is stored and notified.
        /// </summary>
        public ObservableCollection<BidOpening> 开标一览表
        {
            get
            {
                return DataModel<Model>.Current.开标一览表;
            }
            set
            {
                if (Object.Equals(开标一览表, value)) return;
                DataModel<Model>.Current.开标一览表 = value;
                RaisePropertyChanged("开标一览表");
            }
        }

        /// <summary>
        /// The project and package fields pass straight through to `项目信息`. The comparison is
        /// ordinal, so a change in letter case or between null and "" still counts as a change and
        /// raises a notification.
        /// </summary>
        public string 项目编号
        {
            get
            {
                return DataModel<Model>.Current.项目信息.项目编号;
            }
            set
            {
                if (String.Equals(项目编号, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.项目编号 = value;
                RaisePropertyChanged("项目编号");
            }
        }

        public string 项目名称
        {
            get
            {
                return DataModel<Model>.Current.项目信息.项目名称;
            }
            set
            {
                if (String.Equals(项目名称, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }

        public string 标包编码
        {
            get
            {
                return DataModel<Model>.Current.项目信息.标包编码;
            }
            set
            {
                if (String.Equals(标包编码, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.标包编码 = value;
                RaisePropertyChanged("标包编码");
            }
        }

        public string 标包名称
        {
            get
            {
                return DataModel<Model>.Current.项目信息.标包名称;
            }
            set
            {
                if (String.Equals(标包名称, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.标包名称 = value;
                RaisePropertyChanged("标包名称");
            }
        }

        /// <summary>
        /// When the tender does not accept consortia (`是否接受联合体` == "否"), reads always return "否"
        /// and the setter stores "否" whatever is passed. For example, with consortia refused,
        /// setting "是" stores "否".
        /// </summary>
        [Required]
        public string 是否联合体投标人
        {
            get
            {
                if (DataModel<Model>.Current.项目信息.是否接受联合体 == "否")
                {
                    return "否";
                }
                return DataModel<Model>.Current.项目信息.是否联合体投标人;
            }
            set
            {
                // The guard compares against the getter, so with consortia refused, setting "否"
                // returns here without touching the stored value.
                if (String.Equals(是否联合体投标人, value, StringComparison.Ordinal)) return;
                if (DataModel<Model>.Current.项目信息.是否接受联合体 == "否")
                {
                    DataModel<Model>.Current.项目信息.是否联合体投标人 = "否";
                }
                else
                {
                    DataModel<Model>.Current.项目信息.是否联合体投标人 = value;
                }
                // These three properties depend on this value through `小微企业设置是否显示` and
                // `小微企业设置联合体是否显示`, so they are re-raised here.
                RaisePropertyChanged("小微企业设置是否显示"); 
                RaisePropertyChanged("小微企业报价提示");
                RaisePropertyChanged("小微企业设置联合体是否显示");
                RaisePropertyChanged("是否联合体投标人");
            }
        }

        /// <summary>
        /// Hidden exactly when the consortium section is hidden. The setter stores nothing and only
        /// raises the notification.
        /// </summary>
        public string 投标人基本信息是否显示
        {
            get
            {
                if (this.联合体投标人是否显示 == "Collapsed")
                {
                    return "Collapsed";
                }
                return "Visible";
            }
            set
            {
                if (String.Equals(投标人基本信息是否显示, value, StringComparison.Ordinal)) return;
                RaisePropertyChanged("投标人基本信息是否显示");
            }
        }

        /// <summary>
        /// "Visible" only when `是否接受联合体` is exactly "是"; any other value, null included, collapses
        /// the section. The setter also raises `投标人基本信息是否显示` because that property is derived from
        /// this one.
        /// </summary>
        public string 联合体投标人是否显示
        {
            get
            {
                if (DataModel<Model>.Current.项目信息.是否接受联合体 == "是")
                {
                    return "Visible";
                }
                return "Collapsed";
            }
            set
            {
                if (String.Equals(联合体投标人是否显示, value, StringComparison.Ordinal)) return;
                RaisePropertyChanged("投标人基本信息是否显示");
                RaisePropertyChanged("联合体投标人是否显示");
            }
        }

        /// <summary>
        /// Returns empty when the small/micro section is hidden or the type is "其他". Otherwise the
        /// wording names the selected enterprise type, and any unlisted type, null included, gets
        /// the generic small/micro wording. `ValidateExpr` also returns this text as its error
        /// message.
        /// </summary>
        public string 小微企业报价提示
        {
            get
            {
                if (this.小微企业设置是否显示 == "Collapsed")
                {
                    return "";
                }
                switch (this.投标商企业类型)
                {
                    case "其他":
                        return "";
                    case "小型企业":
                        return "本次投标报价中属于小型企业产品的价格总额，此值必须小于等于投标报价。";
                    case "微型企业":
                        return "本次投标报价中属于微型企业产品的价格总额，此值必须小于等于投标报价。";
                    case "监狱企业":
                        return "本次投标报价中属于监狱企业产品的价格总额，此值必须小于等于投标报价。";
                    case "福利性企业":
                        return "本次投标报价中属于福利性企业产品的价格总额，此值必须小于等于投标报价。";
                }
                return "本次投标报价中属于小微企业产品的价格总额，此值必须小于等于投标报价。";

            }
        }

        /// <summary>
        /// A read-only view of the opening-table row whose `类型` is "投标报价（小写）", or "" when there is
        /// no such row. The setter stores nothing; `ListenDataChanged` raises this name when the
        /// table is replaced.
        /// </summary>
        [AlsoValidateFor("小微企业产品金额")]
        public string 投标报价总价
        {
            get
            {
                var xm = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标报价（小写）");

                if (xm != null)
                {
                    return xm.内容;
                }
                return "";
            }
            set
            {
                if (String.Equals(投标报价总价, value, StringComparison.Ordinal)) return;
                RaisePropertyChanged("投标报价总价");
            }
        }

        public Visibility 报价方式可见性
        {
            get
            {
                // The price-method explanation is shown only when quote evaluation is "有".
                if (DataModel<Model>.Current.项目信息.报价评审 == "有")
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string 报价方式说明
        {
            get
            {
                // The explanation is keyed on the quote mode; an unknown or null mode gives an
                // empty string.
                if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价")
                    return "说明信息：报价以金额方式填报，单位为元";
                else if (DataModel<Model>.Current.项目信息.报价方式 == "下浮率报价")
                    return "说明信息：报价为百分比（%）且以下浮形式填报，如投标人填报10时即表示项目价格下浮10%成交";
                else if (DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                    return "说明信息：报价为百分比（%）且以折扣率形式填报，如投标人填报90，即表示项目价格以折扣90%成交";
                return "";
            }
        }


        /// <summary>
        /// Backed by the "投标单位名称" row of the opening table.
        /// </summary>
        [Required(ErrorMsg = "投标单位名称不能为空，请读取CA锁")]
        public string 投标人名称
        {
            get
            {
                var xm = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标单位名称");
                if (xm != null)
                {
                    return xm.内容;
                }
                return "";
            }
            // Writes both the table row (when present) and `项目信息.投标人名称`. It then re-raises the
            // read command and button visibility, since both depend on whether the name is empty.
            set
            {
                if (String.Equals(投标人名称, value, StringComparison.Ordinal)) return;
                var xm = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标单位名称");
                if (xm != null)
                {
                    xm.内容 = value;
                }
                DataModel<Model>.Current.项目信息.投标人名称 = value;
                RaisePropertyChanged("ReadBidderCommand");
                RaisePropertyChanged("BtnReadBidderVisible");
                RaisePropertyChanged("投标人名称");
            }
        }

        /// <summary>
        /// All three conditions must hold: quote evaluation "有", tender not reserved for SMEs, and
        /// bidder not a consortium. Because it reads the `是否联合体投标人` getter, a tender refusing
        /// consortia always counts as "否" here.
        /// </summary>
        public string 小微企业设置是否显示
        {
            get
            {
                if (DataModel<Model>.Current.项目信息.报价评审 == "有" && DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "否" && 是否联合体投标人 == "否")
                {
                    return "Visible";
                }
                return "Collapsed";
            }
        }

        /// <summary>
        /// The setter re-raises the prompt and both field visibilities, because each of them
        /// branches on this type and "其他" hides the fields.
        /// </summary>
        [Required]
        public string 投标商企业类型
        {
            get
            {
                return DataModel<Model>.Current.项目信息.投标商企业类型;
            }
            set
            {
                if (String.Equals(投标商企业类型, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.投标商企业类型 = value;
                RaisePropertyChanged("小微企业报价提示");
                RaisePropertyChanged("小微企业产品金额是否显示");
                RaisePropertyChanged("小微企业产品所占比例是否显示");
                RaisePropertyChanged("投标商企业类型");
            }
        }

        /// <summary>
        /// The amount is kept as a string and its format and range are declared by the attributes.
        /// The upper bound against the total bid is checked separately in `ValidateExpr`.
        /// </summary>
        [DecimalNum(IntegerPart = 13, DecimalPart = 2)]
        [Compare(GreaterThan =0)]
        [Required]
        public string 小微企业产品金额
        {
            get
            {
                return DataModel<Model>.Current.项目信息.小微企业产品金额;
            }
            set
            {
                if (String.Equals(小微企业产品金额, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.小微企业产品金额 = value;
                RaisePropertyChanged("小微企业产品金额");
            }
        }

        /// <summary>
        /// "Visible" only in "金额报价" mode with a type other than "其他". Both rate modes and any other
        /// or null mode leave it "Collapsed". For example, "金额报价" with "小型企业" gives "Visible",
        /// while "下浮率报价" gives "Collapsed".
        /// </summary>
        public string 小微企业产品金额是否显示
        {
            get
            {
                string result = "Collapsed";
                if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价")
                {
                    if (投标商企业类型 != "其他")
                    {
                        result = "Visible";
                    }
                    
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "下浮率报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                {
                    result = "Collapsed";
                }
                return result;
            }

        }

        /// <summary>
        /// The percentage form of the small/micro share, shown in discount-rate mode; the
        /// attributes limit it to 3 integer and 2 decimal digits, above 0 and at most 100.
        /// </summary>
        [DecimalNum(IntegerPart = 3, DecimalPart = 2)]
        [Compare(GreaterThan = 0, LessEqual = 100)]
        [Required]
        public string 小微企业产品所占比例
        {
            get
            {
                return DataModel<Model>.Current.项目信息.小微企业产品金额;
            }
            set
            {
                if (String.Equals(小微企业产品所占比例, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.小微企业产品金额 = value;
                RaisePropertyChanged("小微企业产品所占比例");
            }
        }

        /// <summary>
        /// "Visible" only in "折扣率报价" mode with a type other than "其他". In "下浮率报价" mode neither the
        /// amount nor the ratio is ever shown.
        /// </summary>
        public string 小微企业产品所占比例是否显示
        {
            get
            {
                string result = "Collapsed";
                if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "下浮率报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                {
                    if (投标商企业类型 != "其他")
                    {
                        result = "Visible";
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// The consortium counterpart of `小微企业设置是否显示`, with the same first two conditions but
        /// requiring "是". So at most one of the two sections is visible at a time.
        /// </summary>
        public string 小微企业设置联合体是否显示
        {
            get
            {
                if (DataModel<Model>.Current.项目信息.报价评审 == "有" && DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "否" && 是否联合体投标人 == "是")
                {
                    return "Visible";
                }
                return "Collapsed";
            }
        }

        [Required]
        public string 小微企业联合体设置
        {
            get
            {
                return DataModel<Model>.Current.项目信息.小微企业联合体设置;
            }
            set
            {
                // Both consortium field visibilities branch on this setting, so they are re-raised
                // with it.
                if (String.Equals(小微企业联合体设置, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.小微企业联合体设置 = value;
                RaisePropertyChanged("小微企业联合体产品金额是否显示");
                RaisePropertyChanged("小微企业联合体产品所占比例是否显示");
                RaisePropertyChanged("小微企业联合体设置");
            }
        }

        [DecimalNum(IntegerPart = 13, DecimalPart = 2)]
        [Compare(GreaterThan = 0)]
        [Required]
        public string 小微企业联合体产品金额
        {
            get
            {
                return DataModel<Model>.Current.项目信息.小微企业联合体产品金额;
            }
            set
            {
                if (String.Equals(小微企业联合体产品金额, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.小微企业联合体产品金额 = value;
                RaisePropertyChanged("小微企业联合体产品金额");
            }
        }

        /// <summary>
        /// In amount mode, visible only for the two settings listed (share above 30%, or exactly
        /// 100%). Any other setting hides the amount, and both rate modes hide it too.
        /// </summary>
        public string 小微企业联合体产品金额是否显示
        {
            get
            {
                string result = "Collapsed";
                if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价")
                {
                    if (小微企业联合体设置 == "联合体各方不全为小型、微型企业，且小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＞30%"
                        || 小微企业联合体设置 == "小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＝100%"
                        )
                    {
                        result = "Visible";
                    }

                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "下浮率报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                {
                    result = "Collapsed";
                }
                return result;
            }

        }

        [DecimalNum(IntegerPart = 3, DecimalPart = 2)]
        [Compare(GreaterThan = 0, LessEqual = 100)]
        [Required]
        public string 小微企业联合体产品所占比例
        {
            get
            {
                return DataModel<Model>.Current.项目信息.小微企业联合体产品金额;
            }
            set
            {
                if (String.Equals(小微企业联合体产品所占比例, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.小微企业联合体产品金额 = value;
                RaisePropertyChanged("小微企业联合体产品所占比例");
            }
        }

        /// <summary>
        /// Uses the same two settings as the amount field, but only in "折扣率报价" mode.
        /// </summary>
        public string 小微企业联合体产品所占比例是否显示
        {
            get
            {
                string result = "Collapsed";
                if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "下浮率报价")
                {
                    result = "Collapsed";
                }
                else if (DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                {
                    if (小微企业联合体设置 == "联合体各方不全为小型、微型企业，且小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＞30%"
    || 小微企业联合体设置 == "小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＝100%"
    )
                    {
                        result = "Visible";
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// Execute reads the enterprise name from the CA lock into `投标人名称`, which also updates the
        /// table row and `项目信息`. An empty result is turned into an exception so that `LogAndShow`
        /// displays the message. CanExecute is true only while the name is empty, so after a
        /// successful read the command disables itself.
        /// </summary>
        public ICommand ReadBidderCommand
        {
            get
            {
                return new RelayCommand(
                    sender =>
                    {
                        try
                        {
                            投标人名称 = GIssuance.Security.CA锁内企业名称;
                            if (string.IsNullOrEmpty(投标人名称))
                                throw new ApplicationException("请插入正确的锁，重新获取信息！");
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogAndShow(ex, "");
                        }
                    },
                    () =>
                    {
                        return string.IsNullOrEmpty(投标人名称);
                    });
            }
        }

        /// <summary>
        /// The read button disappears once a name is present; the `投标人名称` setter raises this
        /// property.
        /// </summary>
        public Visibility BtnReadBidderVisible
        {
            get
            {
                return string.IsNullOrEmpty(投标人名称) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Converts the lowercase bid price into the "投标报价（大写）" row through `GConverter.ToBigRMB`.
        /// If either row is missing or the lowercase content is empty, nothing is written and the
        /// old uppercase text stays.
        /// </summary>
        public void SetBJDX()
        {
            var 小写 = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标报价（小写）");
            var 大写 = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标报价（大写）");

            if (小写 != null)
            {
                var strBrief = 小写.内容;
                if (!string.IsNullOrEmpty(strBrief))
                {
                    if (大写 != null)
                    {
                        大写.内容 = GConverter.ToBigRMB(strBrief);
                    }
                }
            }
        }

        /// <summary>
        /// Only `小微企业产品金额` gets the extra check. It fails when the amount exceeds the total bid, or
        /// when either value cannot be converted.
        /// </summary>
        protected override string ValidateExpr(string columnName)
        {
            Console.WriteLine(columnName);
            if (columnName == "小微企业产品金额")
            {
                try
                {
                    if (Convert.ToDouble(this.小微企业产品金额) - Convert.ToDouble(this.投标报价总价) > 0)
                    {
                        return 小微企业报价提示;
                    }
                }
                catch (Exception)
                {
                    return 小微企业报价提示;
                }
            }
            return String.Empty;
        }

        public override void ListenDataChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ListenDataChanged(e);

            // A replaced opening table changes which row the total is read from, so the total is
            // re-raised.
            if (e.PropertyName == "开标一览表")
            {
                RaisePropertyChanged("投标报价总价");
            }
        }

        public override int SumErrorCount()
        {
            // Runs first so that the uppercase price row is filled before the opening-table rows
            // count their own errors.
            SetBJDX();
            List<string> errorList = new List<string>();
            #region 是否联合体投标人 
            // The consortium choice is validated only when the tender accepts consortia.
            if (DataModel<Model>.Current.项目信息.是否接受联合体 == "是")
            {
                errorList.Add("是否联合体投标人");
            }
            #endregion

            #region 联合体投标人的小微企业情况
            // These two branches mirror `小微企业设置联合体是否显示` and `小微企业设置是否显示`, so fields hidden on
            // screen are not counted as errors.
            if (DataModel<Model>.Current.项目信息.报价评审 == "有" && DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "否" && 是否联合体投标人 == "是")
            {
                errorList.Add("小微企业联合体设置");
                // The amount and the ratio are alternatives, and only whichever one is visible is
                // validated. In "下浮率报价" mode neither is visible, so only the setting is checked.
                if (this.小微企业联合体产品金额是否显示 == "Visible")
                {
                    errorList.Add("小微企业联合体产品金额");
                }
                else if (this.小微企业联合体产品所占比例是否显示 == "Visible")
                {
                    errorList.Add("小微企业联合体产品所占比例");
                }
            }
            #endregion
            #region 单体投标人的小微企业情况
            else if (DataModel<Model>.Current.项目信息.报价评审 == "有" && DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "否" && 是否联合体投标人 == "否")
            {
                errorList.Add("投标商企业类型");
                if (this.小微企业产品金额是否显示 == "Visible")
                {
                    errorList.Add("小微企业产品金额");
                }
                else if (this.小微企业产品所占比例是否显示 == "Visible")
                {
                    errorList.Add("小微企业产品所占比例");
                }
            }
            #endregion

            int errCount = SumValidateErrors(errorList);
            // Each opening-table row adds its own error count on top of the named fields.
            foreach (var item in 开标一览表)
            {
                errCount = errCount + item.SumErrorCount();
            }
            return errCount;
        }
    }
}
