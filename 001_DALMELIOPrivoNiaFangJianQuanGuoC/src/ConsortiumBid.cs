/*
 * Holds one consortium bidder row and one bid-section entry as change-notifying models for data
 * binding. Each setter that has a backing field compares the new value with the field (ordinally
 * for strings) and returns early when they are equal. Otherwise it stores the value and calls
 * RaisePropertyChanged with the property's exact name, so those string literals must be renamed
 * together with the properties. ConsortiumBid derives from NotifyDataRow and declares validation
 * attributes on most of its fields. BidInfo derives from NotifyModel and has no validation
 * attributes. String fields are null until set, except the ones initialised to String.Empty.
 */
using DALMELIO.Framework;
using System;
using System.Diagnostics;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 联合体投标人
    /// </summary>
    public class ConsortiumBid : NotifyDataRow
    {
        /// <summary>
        /// The attribute hides each backing field from the debugger's variable windows, so only the
        /// public properties appear there; each string field starts as null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _role;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _unitName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _detailAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _legalRepName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _techLeadName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _contact;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _contactPhone;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _contactAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _contactFax;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _currentContact;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _currentContactPhone;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _currentContactFax;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _currentContactMobile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _orgCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _licenseNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _companyType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _registeredAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _qualificationLevel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _isSingleItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _creditBookExpiry;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _creditScore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _bank;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _bankAccount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _profile;
        /// <summary>
        /// 角色 carries no validation attribute, so it may stay null or empty without any rule being
        /// declared against it.
        /// </summary>
        public string 角色
        {
            get { return _role; }
            set
            {
                // String.Equals with Ordinal treats null and null as equal, so assigning null to a
                // never-set property raises nothing, while a case-only change such as "a" to "A"
                // counts as a change and is notified.
                if (String.Equals(_role, value, StringComparison.Ordinal))
                    return;
                _role = value;
                // The literal must match the property name exactly, or bindings on 角色 will not
                // refresh.
                RaisePropertyChanged("角色");
            }
        }
        /// <summary>
        /// Two rules are declared here, a 200-character cap and a required rule with its own error
        /// message; the setter itself checks neither, so a longer or empty value is still stored
        /// and notified.
        /// </summary>
        [MaxLength(200)]
        [Required(ErrorMsg = "不能为空，请读取CA锁")]
        public string 单位名称
        {
            get { return _unitName; }
            set
            {
                if (String.Equals(_unitName, value, StringComparison.Ordinal))
                    return;
                _unitName = value;
                RaisePropertyChanged("单位名称");
            }
        }
        /// <summary>
        /// Defaults to true, so a newly created row allows deletion until something sets it to
        /// false.
        /// </summary>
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
        /// Like RowDelete, editing is allowed by default; the setter only notifies on a real
        /// true/false change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _rowEdit = true;
        public bool RowEdit
        {
            get { return _rowEdit; }
            set
            {
                if (_rowEdit == value)
                    return;
                _rowEdit = value;
                RaisePropertyChanged("RowEdit");
            }
        }
        /// <summary>
        /// Required with the framework's default message and no length cap, unlike 单位名称.
        /// </summary>
        [Required]
        public string 详细地址
        {
            get { return _detailAddress; }
            set
            {
                if (String.Equals(_detailAddress, value, StringComparison.Ordinal))
                    return;
                _detailAddress = value;
                RaisePropertyChanged("详细地址");
            }
        }
        /// <summary>
        /// Both person-name fields are required strings; no format or length is declared for them.
        /// </summary>
        [Required]
        public string 法定代表人姓名
        {
            get { return _legalRepName; }
            set
            {
                if (String.Equals(_legalRepName, value, StringComparison.Ordinal))
                    return;
                _legalRepName = value;
                RaisePropertyChanged("法定代表人姓名");
            }
        }
        [Required]
        public string 技术负责人姓名
        {
            get { return _techLeadName; }
            set
            {
                if (String.Equals(_techLeadName, value, StringComparison.Ordinal))
                    return;
                _techLeadName = value;
                RaisePropertyChanged("技术负责人姓名");
            }
        }
        /// <summary>
        /// The four 联系 fields are all marked Required, unlike the 现联系人 group further down.
        /// </summary>
        [Required]
        public string 联系人
        {
            get { return _contact; }
            set
            {
                if (String.Equals(_contact, value, StringComparison.Ordinal))
                    return;
                _contact = value;
                RaisePropertyChanged("联系人");
            }
        }
        [Required]
        public string 联系电话
        {
            get { return _contactPhone; }
            set
            {
                // The same ordinal check applies to phone text, so "010-1" and "0101" count as
                // different values.
                if (String.Equals(_contactPhone, value, StringComparison.Ordinal))
                    return;
                _contactPhone = value;
                RaisePropertyChanged("联系电话");
            }
        }
        [Required]
        public string 联系地址
        {
            get { return _contactAddress; }
            set
            {
                if (String.Equals(_contactAddress, value, StringComparison.Ordinal))
                    return;
                _contactAddress = value;
                RaisePropertyChanged("联系地址");
            }
        }
        /// <summary>
        /// The fax field is declared required, just as the phone and address fields are.
        /// </summary>
        [Required]
        public string 联系传真
        {
            get { return _contactFax; }
            set
            {
                if (String.Equals(_contactFax, value, StringComparison.Ordinal))
                    return;
                _contactFax = value;
                RaisePropertyChanged("联系传真");
            }
        }
        /// <summary>
        /// The 现联系人 group has no attributes, so these four values may stay null.
        /// </summary>
        public string 现联系人
        {
            get { return _currentContact; }
            set
            {
                if (String.Equals(_currentContact, value, StringComparison.Ordinal))
                    return;
                _currentContact = value;
                RaisePropertyChanged("现联系人");
            }
        }
        public string 现联系人电话
        {
            get { return _currentContactPhone; }
            set
            {
                if (String.Equals(_currentContactPhone, value, StringComparison.Ordinal))
                    return;
                _currentContactPhone = value;
                RaisePropertyChanged("现联系人电话");
            }
        }
        public string 现联系人传真
        {
            get { return _currentContactFax; }
            set
            {
                if (String.Equals(_currentContactFax, value, StringComparison.Ordinal))
                    return;
                _currentContactFax = value;
                RaisePropertyChanged("现联系人传真");
            }
        }
        public string 现联系人手机
        {
            get { return _currentContactMobile; }
            set
            {
                if (String.Equals(_currentContactMobile, value, StringComparison.Ordinal))
                    return;
                _currentContactMobile = value;
                RaisePropertyChanged("现联系人手机");
            }
        }
        /// <summary>
        /// Identifier-like fields are declared only as required; no pattern or length rule is
        /// attached.
        /// </summary>
        [Required]
        public string 组织机构代码
        {
            get { return _orgCode; }
            set
            {
                if (String.Equals(_orgCode, value, StringComparison.Ordinal))
                    return;
                _orgCode = value;
                RaisePropertyChanged("组织机构代码");
            }
        }
        [Required]
        public string 营业执照号
        {
            get { return _licenseNo; }
            set
            {
                if (String.Equals(_licenseNo, value, StringComparison.Ordinal))
                    return;
                _licenseNo = value;
                RaisePropertyChanged("营业执照号");
            }
        }
        /// <summary>
        /// 公司类型 is a free string; no list of allowed values is enforced here.
        /// </summary>
        [Required]
        public string 公司类型
        {
            get { return _companyType; }
            set
            {
                if (String.Equals(_companyType, value, StringComparison.Ordinal))
                    return;
                _companyType = value;
                RaisePropertyChanged("公司类型");
            }
        }
        [Required]
        public string 注册地址
        {
            get { return _registeredAddress; }
            set
            {
                if (String.Equals(_registeredAddress, value, StringComparison.Ordinal))
                    return;
                _registeredAddress = value;
                RaisePropertyChanged("注册地址");
            }
        }
        [Required]
        public string 资质等级
        {
            get { return _qualificationLevel; }
            set
            {
                if (String.Equals(_qualificationLevel, value, StringComparison.Ordinal))
                    return;
                _qualificationLevel = value;
                RaisePropertyChanged("资质等级");
            }
        }
        /// <summary>
        /// Backed by _creditCode, which is declared further down and starts as String.Empty rather
        /// than null. Assigning null therefore counts as a change: String.Equals("", null) is
        /// false, so the field becomes null and a notification is raised.
        /// </summary>
        [MaxLength(200)]
        [Required(ErrorMsg = "不能为空，请填写")]
        public string 社会统一信用代码
        {
            get { return _creditCode; }
            set
            {
                if (String.Equals(_creditCode, value, StringComparison.Ordinal))
                    return;
                _creditCode = value;
                RaisePropertyChanged("社会统一信用代码");
            }
        }
        /// <summary>
        /// 是否单项 is kept as a string, not a bool, so any text passes the setter; only Required is
        /// declared.
        /// </summary>
        [Required]
        public string 是否单项
        {
            get { return _isSingleItem; }
            set
            {
                if (String.Equals(_isSingleItem, value, StringComparison.Ordinal))
                    return;
                _isSingleItem = value;
                RaisePropertyChanged("是否单项");
            }
        }
        /// <summary>
        /// The expiry date and the score are plain strings; nothing here parses them as a date or a
        /// number.
        /// </summary>
        [Required]
        public string 信用手册有效期
        {
            get { return _creditBookExpiry; }
            set
            {
                if (String.Equals(_creditBookExpiry, value, StringComparison.Ordinal))
                    return;
                _creditBookExpiry = value;
                RaisePropertyChanged("信用手册有效期");
            }
        }
        [Required]
        public string 信用评分
        {
            get { return _creditScore; }
            set
            {
                if (String.Equals(_creditScore, value, StringComparison.Ordinal))
                    return;
                _creditScore = value;
                RaisePropertyChanged("信用评分");
            }
        }
        /// <summary>
        /// The bank name and account number are both required strings with no format rule declared.
        /// </summary>
        [Required]
        public string 开户银行
        {
            get { return _bank; }
            set
            {
                if (String.Equals(_bank, value, StringComparison.Ordinal))
                    return;
                _bank = value;
                RaisePropertyChanged("开户银行");
            }
        }
        [Required]
        public string 开户账号
        {
            get { return _bankAccount; }
            set
            {
                if (String.Equals(_bankAccount, value, StringComparison.Ordinal))
                    return;
                _bankAccount = value;
                RaisePropertyChanged("开户账号");
            }
        }
        /// <summary>
        /// 企业简介 has no attribute, so it may be left empty.
        /// </summary>
        public string 企业简介
        {
            get { return _profile; }
            set
            {
                if (String.Equals(_profile, value, StringComparison.Ordinal))
                    return;
                _profile = value;
                RaisePropertyChanged("企业简介");
            }
        }
        /// <summary>
        /// These four fields start as String.Empty, so their getters return "" rather than null
        /// before the first assignment.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _creditCode = String.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _licenseInfo = String.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _qualificationInfo = String.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _creditFileInfo = String.Empty;
        /// <summary>
        /// The three 信息 properties carry no validation attributes and follow the same
        /// compare-store-notify pattern.
        /// </summary>
        public string 营业执照信息
        {
            get { return _licenseInfo; }
            set
            {
                if (String.Equals(_licenseInfo, value, StringComparison.Ordinal))
                    return;
                _licenseInfo = value;
                RaisePropertyChanged("营业执照信息");
            }
        }
        public string 企业资质信息
        {
            get { return _qualificationInfo; }
            set
            {
                if (String.Equals(_qualificationInfo, value, StringComparison.Ordinal))
                    return;
                _qualificationInfo = value;
                RaisePropertyChanged("企业资质信息");
            }
        }
        public string 信用管理档案信息
        {
            get { return _creditFileInfo; }
            set
            {
                if (String.Equals(_creditFileInfo, value, StringComparison.Ordinal))
                    return;
                _creditFileInfo = value;
                RaisePropertyChanged("信用管理档案信息");
            }
        }
        /// <summary>
        /// Computed rather than stored: the getter returns true exactly when ServiceManager.IsDebug
        /// is false.
        /// </summary>
        public bool 投标单位是否可只读
        {
            get
            {
                return !ServiceManager.IsDebug;
            }
            set
            {
                // The setter stores nothing. It raises a notification only when the given value
                // differs from the computed one, so bound views re-read the getter; the getter's
                // result is unchanged by the assignment.
                if (投标单位是否可只读 == value) return;
                RaisePropertyChanged("投标单位是否可只读");
            }
        }
    }

    /// <summary>
    /// A bid-section entry with identifying strings, two price-cap strings and a selection flag; it
    /// derives from NotifyModel and declares no validation attributes.
    /// </summary>
    public class BidInfo : NotifyModel
    {
        /// <summary>
        /// The first four backing fields start as null, while the two price-cap fields below start
        /// as String.Empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _serialNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _guid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sectionNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sectionName;
        public string 序号
        {
            get { return _serialNo; }
            set
            {
                if (String.Equals(_serialNo, value, StringComparison.Ordinal))
                    return;
                _serialNo = value;
                RaisePropertyChanged("序号");
            }
        }
        /// <summary>
        /// GUID is stored as a plain string; nothing here checks that it has a GUID format.
        /// </summary>
        public string GUID
        {
            get { return _guid; }
            set
            {
                if (String.Equals(_guid, value, StringComparison.Ordinal))
                    return;
                _guid = value;
                RaisePropertyChanged("GUID");
            }
        }
        public string 标段编号
        {
            get { return _sectionNo; }
            set
            {
                if (String.Equals(_sectionNo, value, StringComparison.Ordinal))
                    return;
                _sectionNo = value;
                RaisePropertyChanged("标段编号");
            }
        }
        public string 标段名称
        {
            get { return _sectionName; }
            set
            {
                if (String.Equals(_sectionName, value, StringComparison.Ordinal))
                    return;
                _sectionName = value;
                RaisePropertyChanged("标段名称");
            }
        }
        /// <summary>
        /// Starts as String.Empty, so an untouched section reports "" for its price cap rather than
        /// null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _maxPrice = String.Empty;
        /// <summary>
        /// Both price caps are strings, so nothing here parses or range-checks them.
        /// </summary>
        public string 最高限价
        {
            get { return _maxPrice; }
            set
            {
                if (String.Equals(_maxPrice, value, StringComparison.Ordinal))
                    return;
                _maxPrice = value;
                RaisePropertyChanged("最高限价");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _rateMaxPrice = String.Empty;
        public string 费率最高限价
        {
            get { return _rateMaxPrice; }
            set
            {
                if (String.Equals(_rateMaxPrice, value, StringComparison.Ordinal))
                    return;
                _rateMaxPrice = value;
                RaisePropertyChanged("费率最高限价");
            }
        }
        /// <summary>
        /// Sections start unselected; toggling the flag raises 选择状态 only when the value actually
        /// flips.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _selected = false;
        public bool 选择状态
        {
            get { return _selected; }
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                RaisePropertyChanged("选择状态");
            }
        }
    }
}
