using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xaml;
using System.Xml.Serialization;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 001's copy of the 006 opening-table row (same behaviour, this module's namespace).
    /// One row of the bid opening table. Which validators apply to 内容 depends on 类型, and 列名称 is the
    /// label used in error messages.
    /// </summary>
    public class BidOpening : NotifyModel
    {
        private string singleItemST1;
        private string singleItemST2;
        private string singleItemST3;
        private ObservableCollection<string> arrayItemST1;
        private string singleItemST4;
        private bool singleItemBl1;
        private bool singleItemBl2;

        public string 序号
        {
            get => singleItemST1;
            set
            {
                if (string.Equals(singleItemST1, value, StringComparison.Ordinal)) return;
                singleItemST1 = value;
                RaisePropertyChanged("序号");
            }
        }

        public string 类型
        {
            get => singleItemST2;
            set
            {
                if (string.Equals(singleItemST2, value, StringComparison.Ordinal)) return;
                singleItemST2 = value;
                // 内容IsEditable is computed from 类型, so it has to be re-announced whenever the type
                // changes, or the bound cell keeps its old editability.
                RaisePropertyChanged("内容IsEditable");
                RaisePropertyChanged("类型");
            }
        }

        
        /// <summary>
        /// These attributes are static metadata. The validation that actually runs is chosen per
        /// type in ValidateExpr.
        /// </summary>
        [MaxLength(250)]
        [Required]
        public string 内容
        {
            get => singleItemST3;
            set
            {
                if (string.Equals(singleItemST3, value, StringComparison.Ordinal)) return;
                singleItemST3 = value;
                RaisePropertyChanged("内容");
            }
        }

        
        public ObservableCollection<string> 类型集合
        {
            get => arrayItemST1;
            set
            {
                // This is reference equality on the collection, so assigning a new collection with
                // the same items still raises an event.
                if (Equals(arrayItemST1, value)) return;
                arrayItemST1 = value;
                RaisePropertyChanged("类型集合");
            }
        }

        public string 列名称
        {
            get => singleItemST4;
            set
            {
                if (string.Equals(singleItemST4, value, StringComparison.Ordinal)) return;
                singleItemST4 = value;
                RaisePropertyChanged("列名称");
            }
        }

        public bool 列名称IsEditable
        {
            get => singleItemBl1;
            set
            {
                if (singleItemBl1 == value) return;
                singleItemBl1 = value;
                RaisePropertyChanged("列名称IsEditable");
            }
        }
        public bool 类型IsEditable
        {
            get => singleItemBl2;
            set
            {
                if (singleItemBl2 == value) return;
                singleItemBl2 = value;
                RaisePropertyChanged("类型IsEditable");
            }
        }
       
        /// <summary>
        /// Editability comes from 类型 alone. The bidder name and the uppercase price are filled in
        /// by the program, so they stay read-only.
        /// </summary>
        public bool 内容IsEditable
        {
            get
            {
                return 类型 != "投标单位名称" && 类型 != "投标报价（大写）";
            }
            set
            {
                // The setter stores nothing. It only re-raises the event, and only when the
                // requested value differs from the computed one.
                if (内容IsEditable == value) return;

                RaisePropertyChanged("内容IsEditable");
            }
        }

       

        /// <summary>
        /// Only 内容 is validated; every other column returns an empty string, meaning no error.
        /// </summary>
        protected override string ValidateExpr(string columnName)
        {
            if (columnName == "内容")
            {
                switch (类型)
                {
                    case "投标单位名称":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
							new MaxLengthAttribute(250) {ItemName = 列名称}
						});
                    // Up to 13 integer digits and 2 decimals, and it must be above zero. For
                    // example 1234567.89 passes, while 0 and 1.234 fail.
                    case "投标报价（小写）":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
						    new DecimalNumAttribute() {ItemName= 列名称, IntegerPart = 13, DecimalPart = 2},
						    new CompareAttribute() {ItemName= 列名称, GreaterThan = 0 }
						});
                    case "投标报价（大写）":
                            // The uppercase price is derived from the lowercase price, so an empty
                            // value here means the lowercase price is missing, and the message
                            // says so.
                            return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称, ErrorMsg = "请先输入投标报价小写"},
							new MaxLengthAttribute(250) {ItemName = 列名称}
						});
                    // The markdown rate allows 0 through 100 with 2 decimals. The discount rate
                    // below differs only in that it excludes 0.
                    case "下浮率报价":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
						    new DecimalNumAttribute() {ItemName= 列名称, IntegerPart = 3, DecimalPart = 2},
						    new CompareAttribute() {ItemName= 列名称, GreaterEqual = 0, LessEqual = 100}
						});
                    case "折扣率报价":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
                        {
                            new RequiredAttribute() {ItemName = 列名称},
                            new DecimalNumAttribute() {ItemName = 列名称, IntegerPart = 3, DecimalPart = 2},
                            new CompareAttribute() {ItemName = 列名称, GreaterThan = 0, LessEqual = 100}
                        });
                    case "交付期（日历天）":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
							new MaxLengthAttribute(250) {ItemName = 列名称}
						});
                    case "其他":
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
							new MaxLengthAttribute(250) {ItemName = 列名称}
						});
                    // A type not listed above only has to be non-empty.
                    default:
                        return ValidateByValidators("内容", new List<ValidatorAttribute>()
						{
						    new RequiredAttribute() {ItemName = 列名称},
						});
                }
               
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Counts errors on 内容 alone, matching the single column ValidateExpr checks.
        /// </summary>
        public int SumErrorCount()
        {
            return SumValidateErrors(new List<string>() { "内容"});
        }
    }
}
