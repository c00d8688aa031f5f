using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 企业资质证书（全国公共资源交易平台企业库）
    /// </summary>
    public class G企业资质 : NotifyModel
    {
        /// <summary>
        /// Every setter here compares ordinally first, so assigning equal text again raises no
        /// notice.
        /// </summary>
        private string _证书编号;
        public string 证书编号 { get { return _证书编号; } set { if (string.Equals(_证书编号, value, StringComparison.Ordinal)) return; _证书编号 = value; RaisePropertyChanged("证书编号"); } }
        private string _资质名称;
        public string 资质名称 { get { return _资质名称; } set { if (string.Equals(_资质名称, value, StringComparison.Ordinal)) return; _资质名称 = value; RaisePropertyChanged("资质名称"); } }
        private string _资质等级;
        public string 资质等级 { get { return _资质等级; } set { if (string.Equals(_资质等级, value, StringComparison.Ordinal)) return; _资质等级 = value; RaisePropertyChanged("资质等级"); } }
        private string _发证机关;
        public string 发证机关 { get { return _发证机关; } set { if (string.Equals(_发证机关, value, StringComparison.Ordinal)) return; _发证机关 = value; RaisePropertyChanged("发证机关"); } }
        private string _有效期;
        /// <summary>
        /// The validity period is plain text, and nothing here parses it as a date.
        /// </summary>
        public string 有效期 { get { return _有效期; } set { if (string.Equals(_有效期, value, StringComparison.Ordinal)) return; _有效期 = value; RaisePropertyChanged("有效期"); } }
        private string _URL;
        /// <summary>
        /// The URL is stored as given, and nothing here checks its form.
        /// </summary>
        public string URL { get { return _URL; } set { if (string.Equals(_URL, value, StringComparison.Ordinal)) return; _URL = value; RaisePropertyChanged("URL"); } }
        /// <summary>
        /// This starts false, so fetched items begin unselected.
        /// </summary>
        private bool _是否选择;
        public bool 是否选择 { get { return _是否选择; } set { if (_是否选择 == value) return; _是否选择 = value; RaisePropertyChanged("是否选择"); } }
    }

    /// <summary>
    /// 营业执照（全国公共资源交易平台企业库）
    /// </summary>
    public class G营业执照 : NotifyModel
    {
        private string _统一社会信用代码;
        /// <summary>
        /// The code is stored as text with no format check.
        /// </summary>
        public string 统一社会信用代码 { get { return _统一社会信用代码; } set { if (string.Equals(_统一社会信用代码, value, StringComparison.Ordinal)) return; _统一社会信用代码 = value; RaisePropertyChanged("统一社会信用代码"); } }
        private string _单位名称;
        public string 单位名称 { get { return _单位名称; } set { if (string.Equals(_单位名称, value, StringComparison.Ordinal)) return; _单位名称 = value; RaisePropertyChanged("单位名称"); } }
        private string _法定代表人;
        public string 法定代表人 { get { return _法定代表人; } set { if (string.Equals(_法定代表人, value, StringComparison.Ordinal)) return; _法定代表人 = value; RaisePropertyChanged("法定代表人"); } }
        private string _注册资本;
        /// <summary>
        /// Registered capital is text, so any amount comparison needs parsing first.
        /// </summary>
        public string 注册资本 { get { return _注册资本; } set { if (string.Equals(_注册资本, value, StringComparison.Ordinal)) return; _注册资本 = value; RaisePropertyChanged("注册资本"); } }
        private string _成立日期;
        public string 成立日期 { get { return _成立日期; } set { if (string.Equals(_成立日期, value, StringComparison.Ordinal)) return; _成立日期 = value; RaisePropertyChanged("成立日期"); } }
        private string _营业期限;
        public string 营业期限 { get { return _营业期限; } set { if (string.Equals(_营业期限, value, StringComparison.Ordinal)) return; _营业期限 = value; RaisePropertyChanged("营业期限"); } }
        private string _住所;
        public string 住所 { get { return _住所; } set { if (string.Equals(_住所, value, StringComparison.Ordinal)) return; _住所 = value; RaisePropertyChanged("住所"); } }
        private string _URL;
        public string URL { get { return _URL; } set { if (string.Equals(_URL, value, StringComparison.Ordinal)) return; _URL = value; RaisePropertyChanged("URL"); } }
        private bool _是否选择;
        public bool 是否选择 { get { return _是否选择; } set { if (_是否选择 == value) return; _是否选择 = value; RaisePropertyChanged("是否选择"); } }
    }

    /// <summary>
    /// 企业信用管理档案（信用手册）
    /// </summary>
    public class G企业信用管理档案 : NotifyModel
    {
        private string _档案编号;
        public string 档案编号 { get { return _档案编号; } set { if (string.Equals(_档案编号, value, StringComparison.Ordinal)) return; _档案编号 = value; RaisePropertyChanged("档案编号"); } }
        private string _信用等级;
        /// <summary>
        /// The credit grade is text, and no ordering is defined on it here.
        /// </summary>
        public string 信用等级 { get { return _信用等级; } set { if (string.Equals(_信用等级, value, StringComparison.Ordinal)) return; _信用等级 = value; RaisePropertyChanged("信用等级"); } }
        private string _发证机关;
        public string 发证机关 { get { return _发证机关; } set { if (string.Equals(_发证机关, value, StringComparison.Ordinal)) return; _发证机关 = value; RaisePropertyChanged("发证机关"); } }
        private string _有效期;
        public string 有效期 { get { return _有效期; } set { if (string.Equals(_有效期, value, StringComparison.Ordinal)) return; _有效期 = value; RaisePropertyChanged("有效期"); } }
        private string _URL;
        public string URL { get { return _URL; } set { if (string.Equals(_URL, value, StringComparison.Ordinal)) return; _URL = value; RaisePropertyChanged("URL"); } }
        private bool _是否选择;
        public bool 是否选择 { get { return _是否选择; } set { if (_是否选择 == value) return; _是否选择 = value; RaisePropertyChanged("是否选择"); } }
    }

    /// <summary>
    /// 平台返回的企业资质数据
    /// </summary>
    public class GG平台企业库资质数据 : NotifyModel
    {
        /// <summary>
        /// GetCompanyInfos fills the code and a yyyy-MM-dd HH:mm:ss fetch time, shared by all three
        /// snapshots.
        /// </summary>
        private string _统一社会信用代码;
        public string 统一社会信用代码 { get { return _统一社会信用代码; } set { if (string.Equals(_统一社会信用代码, value, StringComparison.Ordinal)) return; _统一社会信用代码 = value; RaisePropertyChanged("统一社会信用代码"); } }
        private string _获取时间;
        public string 获取时间 { get { return _获取时间; } set { if (string.Equals(_获取时间, value, StringComparison.Ordinal)) return; _获取时间 = value; RaisePropertyChanged("获取时间"); } }
        /// <summary>
        /// This starts as an empty collection, not null, and the setter compares by reference.
        /// </summary>
        private ObservableCollection<G企业资质> _资质列表 = new ObservableCollection<G企业资质>();
        public ObservableCollection<G企业资质> 资质列表 { get { return _资质列表; } set { if (Equals(_资质列表, value)) return; _资质列表 = value; RaisePropertyChanged("资质列表"); } }
    }

    /// <summary>
    /// 平台返回的营业执照数据
    /// </summary>
    public class GG平台企业库营业执照数据 : NotifyModel
    {
        private string _统一社会信用代码;
        public string 统一社会信用代码 { get { return _统一社会信用代码; } set { if (string.Equals(_统一社会信用代码, value, StringComparison.Ordinal)) return; _统一社会信用代码 = value; RaisePropertyChanged("统一社会信用代码"); } }
        private string _获取时间;
        public string 获取时间 { get { return _获取时间; } set { if (string.Equals(_获取时间, value, StringComparison.Ordinal)) return; _获取时间 = value; RaisePropertyChanged("获取时间"); } }
        /// <summary>
        /// As in the qualification snapshot, the list starts empty and assignment compares by
        /// reference.
        /// </summary>
        private ObservableCollection<G营业执照> _营业执照列表 = new ObservableCollection<G营业执照>();
        public ObservableCollection<G营业执照> 营业执照列表 { get { return _营业执照列表; } set { if (Equals(_营业执照列表, value)) return; _营业执照列表 = value; RaisePropertyChanged("营业执照列表"); } }
    }

    /// <summary>
    /// 平台返回的信用手册数据
    /// </summary>
    public class GG平台企业库信用手册数据 : NotifyModel
    {
        private string _统一社会信用代码;
        public string 统一社会信用代码 { get { return _统一社会信用代码; } set { if (string.Equals(_统一社会信用代码, value, StringComparison.Ordinal)) return; _统一社会信用代码 = value; RaisePropertyChanged("统一社会信用代码"); } }
        private string _获取时间;
        public string 获取时间 { get { return _获取时间; } set { if (string.Equals(_获取时间, value, StringComparison.Ordinal)) return; _获取时间 = value; RaisePropertyChanged("获取时间"); } }
        private ObservableCollection<G企业信用管理档案> _信用手册列表 = new ObservableCollection<G企业信用管理档案>();
        public ObservableCollection<G企业信用管理档案> 信用手册列表 { get { return _信用手册列表; } set { if (Equals(_信用手册列表, value)) return; _信用手册列表 = value; RaisePropertyChanged("信用手册列表"); } }
    }

    /// <summary>
    /// 平台返回的单位信用信息
    /// </summary>
    public class CreditInfo : NotifyModel
    {
        private string _统一社会信用代码;
        public string 统一社会信用代码 { get { return _统一社会信用代码; } set { if (string.Equals(_统一社会信用代码, value, StringComparison.Ordinal)) return; _统一社会信用代码 = value; RaisePropertyChanged("统一社会信用代码"); } }
        private string _单位名称;
        /// <summary>
        /// CheckCredit compares this ordinally with the bidder's name, so any spacing or
        /// punctuation difference is reported as a mismatch.
        /// </summary>
        public string 单位名称 { get { return _单位名称; } set { if (string.Equals(_单位名称, value, StringComparison.Ordinal)) return; _单位名称 = value; RaisePropertyChanged("单位名称"); } }
        private string _信用等级;
        public string 信用等级 { get { return _信用等级; } set { if (string.Equals(_信用等级, value, StringComparison.Ordinal)) return; _信用等级 = value; RaisePropertyChanged("信用等级"); } }
        private string _说明;
        /// <summary>
        /// CheckCredit uses this as the blacklist reason, and QueryCredits uses it as the
        /// placeholder text for unknown codes.
        /// </summary>
        public string 说明 { get { return _说明; } set { if (string.Equals(_说明, value, StringComparison.Ordinal)) return; _说明 = value; RaisePropertyChanged("说明"); } }
        private bool _是否失信;
        /// <summary>
        /// A reply without this key deserializes to false, so the unit counts as not blacklisted.
        /// </summary>
        public bool 是否失信 { get { return _是否失信; } set { if (_是否失信 == value) return; _是否失信 = value; RaisePropertyChanged("是否失信"); } }
    }
}
