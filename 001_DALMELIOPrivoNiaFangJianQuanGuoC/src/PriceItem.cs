/*
 * Models a price line and a BQItem entry as change-notifying objects for binding. In PriceItem,
 * 报价方式 is the key state: both the computed 报价单位 and the validation that ValidateExpr applies to
 * 列内容 switch on its value. Its setter therefore raises notifications for itself and for 报价单位.
 * BQItem only stores import settings and status, using the same compare-store-notify setters.
 */
using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 项目类型-主栏内容-报价
    /// </summary>
    public class PriceItem : NotifyDataRow
    {
        /// <summary>
        /// These backing fields start as null; the string setters compare ordinally, so null to
        /// null raises no change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _priceName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _columnContent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _priceMode;
        public string 报价名称
        {
            get { return _priceName; }
            set
            {
                if (string.Equals(_priceName, value, System.StringComparison.Ordinal))
                    return;
                _priceName = value;
                RaisePropertyChanged("报价名称");
            }
        }
        public string 列内容
        {
            get { return _columnContent; }
            set
            {
                if (string.Equals(_columnContent, value, System.StringComparison.Ordinal))
                    return;
                _columnContent = value;
                RaisePropertyChanged("列内容");
            }
        }
        /// <summary>
        /// Defaults to true, so 报价名称 starts editable until a caller turns the flag off.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _priceNameEditable = true;
        public bool 报价名称可编辑
        {
            get { return _priceNameEditable; }
            set
            {
                if (_priceNameEditable == value)
                    return;
                _priceNameEditable = value;
                RaisePropertyChanged("报价名称可编辑");
            }
        }
        /// <summary>
        /// Changing this value changes both the unit label and which validators apply to 列内容.
        /// </summary>
        public string 报价方式
        {
            get { return _priceMode; }
            set
            {
                if (string.Equals(_priceMode, value, System.StringComparison.Ordinal))
                    return;
                _priceMode = value;
                // 报价单位 has no setter and is derived from 报价方式, so it is notified here; without
                // this line a bound unit label would keep showing the old unit.
                RaisePropertyChanged("报价单位");
                RaisePropertyChanged("报价方式");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<string> _priceModeList;
        public ObservableCollection<string> 报价方式列表
        {
            get { return _priceModeList; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference
                // comparison. A different collection with identical items still replaces the field
                // and raises, while adding to the existing collection bypasses this setter.
                if (object.Equals(_priceModeList, value))
                    return;
                _priceModeList = value;
                RaisePropertyChanged("报价方式列表");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _priceModeNote;
        public string 报价方式说明
        {
            get { return _priceModeNote; }
            set
            {
                if (string.Equals(_priceModeNote, value, System.StringComparison.Ordinal))
                    return;
                _priceModeNote = value;
                RaisePropertyChanged("报价方式说明");
            }
        }
        /// <summary>
        /// Defaults to false, so a new price item is left out of scoring until it is enabled.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _inScoring;
        public bool 是否参与评分计算
        {
            get { return _inScoring; }
            set
            {
                if (_inScoring == value)
                    return;
                _inScoring = value;
                RaisePropertyChanged("是否参与评分计算");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _score;
        /// <summary>
        /// 分值 is kept as a string; no numeric rule is declared for it.
        /// </summary>
        public string 分值
        {
            get { return _score; }
            set
            {
                if (string.Equals(_score, value, System.StringComparison.Ordinal))
                    return;
                _score = value;
                RaisePropertyChanged("分值");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _rowDelete = true;
        public bool RowDelete
        {
            get { return _rowDelete; }
            set
            {
                if (_rowDelete == value)
                    return;
                _rowDelete = value;
                RaisePropertyChanged("RowDelete");
            }
        }

        /// <summary>
        /// Read-only and derived from 报价方式 by an exact string match. For example, "金额报价" gives
        /// "（元）", "下浮率报价" gives "（%）", and null or any other mode gives "".
        /// </summary>
        public string 报价单位
        {
            get
            {
                switch (报价方式)
                {
                    case "金额报价":
                        return "（元）";
                    case "折扣率报价":
                    case "下浮率报价":
                        return "（%）";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Validation for 列内容 is built per call from the current 报价方式, so the same text can pass
        /// under one mode and fail under another; every other column name yields string.Empty.
        /// </summary>
        protected override string ValidateExpr(string columnName)
        {
            if (columnName == "列内容")
            {
                switch (报价方式)
                {
                    case "金额报价":
                        // In amount mode the value is required, must be at least 0, and is limited
                        // to 13 integer digits and 2 decimal digits; "12.345" exceeds the
                        // two-decimal limit.
                        return ValidateByValidators("列内容", new List<ValidatorAttribute>
                                                             {
                                                                 new RequiredAttribute(),
                                                                 new CompareAttribute {GreaterEqual = 0},
                                                                 new DecimalNumAttribute {IntegerPart = 13, DecimalPart = 2}
                                                             });
                    case "折扣率报价":
                    case "下浮率报价":
                        // In rate mode the value is required, has at most 2 decimal digits and
                        // must lie between 0 and 100 inclusive; "100.5" is out of range.
                        return ValidateByValidators("列内容", new List<ValidatorAttribute>
                                                             {
                                                                 new RequiredAttribute(),
                                                                 new DecimalNumAttribute {DecimalPart = 2},
                                                                 new CompareAttribute {GreaterEqual = 0, LessEqual = 100}
                                                             });
                    case "其他方式报价":
                        // In the other-quote mode 列内容 is free text: required and at most 2000
                        // characters.
                        return ValidateByValidators("列内容", new List<ValidatorAttribute>
                                                             {
                                                                 new RequiredAttribute(),
                                                                 new MaxLengthAttribute(2000)
                                                             });
                    // An unset or unrecognised mode applies no validators and falls through to the
                    // empty result.
                    default:
                        break;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Describes one importable item with a type, name, whether import is needed, two
    /// file-extension strings, an imported flag and a file path; it holds state only and has no
    /// logic.
    /// </summary>
    public class BQItem:NotifyModel
    {
        public string 类型
        {
            get
            {
                return _type;
            }
            set
            {
                if (String.Equals(_type, value, StringComparison.Ordinal))
                    return;
                _type = value;
                RaisePropertyChanged("类型");
            }
        }
        public string 名称
        {
            get
            {
                return _name;
            }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                RaisePropertyChanged("名称");
            }
        }
        public bool 是否需要导入
        {
            get
            {
                return _needImport;
            }
            set
            {
                if (_needImport == value)
                    return;
                _needImport = value;
                RaisePropertyChanged("是否需要导入");
            }
        }
        /// <summary>
        /// The two extension properties are independent strings; nothing here checks their format
        /// or relation to FilePath.
        /// </summary>
        public string ImportFileExt
        {
            get
            {
                return _importFileExt;
            }
            set
            {
                if (String.Equals(_importFileExt, value, StringComparison.Ordinal))
                    return;
                _importFileExt = value;
                RaisePropertyChanged("ImportFileExt");
            }
        }
        public string ImportFileExt2
        {
            get
            {
                return _importFileExt2;
            }
            set
            {
                if (String.Equals(_importFileExt2, value, StringComparison.Ordinal))
                    return;
                _importFileExt2 = value;
                RaisePropertyChanged("ImportFileExt2");
            }
        }
        /// <summary>
        /// Starts false through its explicit initialiser and changes only when a caller sets it;
        /// setting FilePath does not change it.
        /// </summary>
        public bool IsImported
        {
            get
            {
                return _isImported;
            }
            set
            {
                if (_isImported == value)
                    return;
                _isImported = value;
                RaisePropertyChanged("IsImported");
            }
        }
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (String.Equals(_filePath, value, StringComparison.Ordinal))
                    return;
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        /// <summary>
        /// The backing fields are declared after the properties; the strings start as null and the
        /// booleans as false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _needImport;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _importFileExt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _importFileExt2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isImported = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _filePath;
    }
}
