using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 项目信息：由招标文件（PBZB.xml）同步，投标函、授权委托书、法定代表人身份证明等页面读写。
    /// </summary>
    public class ProjectInfo : NotifyModel
    {
        /// <summary>
        /// Every string property here follows the same rule. The setter compares with ordinal,
        /// case-sensitive equality and returns early on an equal value, so bindings see
        /// PropertyChanged only on a real change. Null and "" count as different values, so
        /// switching between them still notifies.
        /// </summary>
        private string _项目名称;
        /// <summary>
        /// 项目名称, 项目编号 and 招标文件GUID are read live by DataInterfaceModel. A later change reaches the
        /// interface files only when the bid is generated again.
        /// </summary>
        public string 项目名称
        {
            get { return _项目名称; }
            set { if (string.Equals(_项目名称, value, StringComparison.Ordinal)) return; _项目名称 = value; RaisePropertyChanged("项目名称"); }
        }
        private string _项目编号;
        public string 项目编号
        {
            get { return _项目编号; }
            set { if (string.Equals(_项目编号, value, StringComparison.Ordinal)) return; _项目编号 = value; RaisePropertyChanged("项目编号"); }
        }
        /// <summary>
        /// Defaults to "无" rather than null, so a project that never sets it still compares equal
        /// to "无".
        /// </summary>
        private string _有无清单 = "无";
        public string 有无清单
        {
            get { return _有无清单; }
            set { if (string.Equals(_有无清单, value, StringComparison.Ordinal)) return; _有无清单 = value; RaisePropertyChanged("有无清单"); }
        }
        private string _招标人名称;
        public string 招标人名称
        {
            get { return _招标人名称; }
            set { if (string.Equals(_招标人名称, value, StringComparison.Ordinal)) return; _招标人名称 = value; RaisePropertyChanged("招标人名称"); }
        }
        private string _招标单位;
        public string 招标单位
        {
            get { return _招标单位; }
            set { if (string.Equals(_招标单位, value, StringComparison.Ordinal)) return; _招标单位 = value; RaisePropertyChanged("招标单位"); }
        }
        private string _招标代理;
        public string 招标代理
        {
            get { return _招标代理; }
            set { if (string.Equals(_招标代理, value, StringComparison.Ordinal)) return; _招标代理 = value; RaisePropertyChanged("招标代理"); }
        }
        private string _招标方式;
        public string 招标方式
        {
            get { return _招标方式; }
            set { if (string.Equals(_招标方式, value, StringComparison.Ordinal)) return; _招标方式 = value; RaisePropertyChanged("招标方式"); }
        }
        /// <summary>
        /// Stored exactly as given. Nothing here checks that it has GUID format.
        /// </summary>
        private string _招标文件GUID;
        public string 招标文件GUID
        {
            get { return _招标文件GUID; }
            set { if (string.Equals(_招标文件GUID, value, StringComparison.Ordinal)) return; _招标文件GUID = value; RaisePropertyChanged("招标文件GUID"); }
        }
        private string _招标人加密公钥;
        public string 招标人加密公钥
        {
            get { return _招标人加密公钥; }
            set { if (string.Equals(_招标人加密公钥, value, StringComparison.Ordinal)) return; _招标人加密公钥 = value; RaisePropertyChanged("招标人加密公钥"); }
        }
        /// <summary>
        /// Kept as text. Nothing here parses or validates it as a date.
        /// </summary>
        private string _创建工程时间;
        public string 创建工程时间
        {
            get { return _创建工程时间; }
            set { if (string.Equals(_创建工程时间, value, StringComparison.Ordinal)) return; _创建工程时间 = value; RaisePropertyChanged("创建工程时间"); }
        }
        private string _创建工程GUID;
        public string 创建工程GUID
        {
            get { return _创建工程GUID; }
            set { if (string.Equals(_创建工程GUID, value, StringComparison.Ordinal)) return; _创建工程GUID = value; RaisePropertyChanged("创建工程GUID"); }
        }
        /// <summary>
        /// Text rather than bool. Its accepted values are whatever the bound pages write, and no
        /// check is made here.
        /// </summary>
        private string _是否接受联合体投标;
        public string 是否接受联合体投标
        {
            get { return _是否接受联合体投标; }
            set { if (string.Equals(_是否接受联合体投标, value, StringComparison.Ordinal)) return; _是否接受联合体投标 = value; RaisePropertyChanged("是否接受联合体投标"); }
        }
        private string _资格审查方式;
        public string 资格审查方式
        {
            get { return _资格审查方式; }
            set { if (string.Equals(_资格审查方式, value, StringComparison.Ordinal)) return; _资格审查方式 = value; RaisePropertyChanged("资格审查方式"); }
        }
        private string _全过程工程咨询服务期;
        public string 全过程工程咨询服务期
        {
            get { return _全过程工程咨询服务期; }
            set { if (string.Equals(_全过程工程咨询服务期, value, StringComparison.Ordinal)) return; _全过程工程咨询服务期 = value; RaisePropertyChanged("全过程工程咨询服务期"); }
        }
        private string _全过程工程咨询服务期备注;
        public string 全过程工程咨询服务期备注
        {
            get { return _全过程工程咨询服务期备注; }
            set { if (string.Equals(_全过程工程咨询服务期备注, value, StringComparison.Ordinal)) return; _全过程工程咨询服务期备注 = value; RaisePropertyChanged("全过程工程咨询服务期备注"); }
        }
        /// <summary>
        /// The amount is kept as text with its own remark field, so no numeric format or range is
        /// enforced and an empty value is allowed.
        /// </summary>
        private string _投标保证金;
        public string 投标保证金
        {
            get { return _投标保证金; }
            set { if (string.Equals(_投标保证金, value, StringComparison.Ordinal)) return; _投标保证金 = value; RaisePropertyChanged("投标保证金"); }
        }
        private string _投标保证金备注;
        public string 投标保证金备注
        {
            get { return _投标保证金备注; }
            set { if (string.Equals(_投标保证金备注, value, StringComparison.Ordinal)) return; _投标保证金备注 = value; RaisePropertyChanged("投标保证金备注"); }
        }
        private string _投标有效期;
        public string 投标有效期
        {
            get { return _投标有效期; }
            set { if (string.Equals(_投标有效期, value, StringComparison.Ordinal)) return; _投标有效期 = value; RaisePropertyChanged("投标有效期"); }
        }
        private string _投标有效期备注;
        public string 投标有效期备注
        {
            get { return _投标有效期备注; }
            set { if (string.Equals(_投标有效期备注, value, StringComparison.Ordinal)) return; _投标有效期备注 = value; RaisePropertyChanged("投标有效期备注"); }
        }
        private string _投标总报价备注;
        public string 投标总报价备注
        {
            get { return _投标总报价备注; }
            set { if (string.Equals(_投标总报价备注, value, StringComparison.Ordinal)) return; _投标总报价备注 = value; RaisePropertyChanged("投标总报价备注"); }
        }
        private string _投标总报价组成备注;
        public string 投标总报价组成备注
        {
            get { return _投标总报价组成备注; }
            set { if (string.Equals(_投标总报价组成备注, value, StringComparison.Ordinal)) return; _投标总报价组成备注 = value; RaisePropertyChanged("投标总报价组成备注"); }
        }
        private string _投标总报价组成约定内容;
        public string 投标总报价组成约定内容
        {
            get { return _投标总报价组成约定内容; }
            set { if (string.Equals(_投标总报价组成约定内容, value, StringComparison.Ordinal)) return; _投标总报价组成约定内容 = value; RaisePropertyChanged("投标总报价组成约定内容"); }
        }
        /// <summary>
        /// The dates on the bid forms are plain strings. No format is enforced, and an empty value
        /// is allowed.
        /// </summary>
        private string _投标函日期;
        public string 投标函日期
        {
            get { return _投标函日期; }
            set { if (string.Equals(_投标函日期, value, StringComparison.Ordinal)) return; _投标函日期 = value; RaisePropertyChanged("投标函日期"); }
        }
        private string _法定代表人姓名;
        public string 法定代表人姓名
        {
            get { return _法定代表人姓名; }
            set { if (string.Equals(_法定代表人姓名, value, StringComparison.Ordinal)) return; _法定代表人姓名 = value; RaisePropertyChanged("法定代表人姓名"); }
        }
        private string _法定代表人身份证明日期;
        public string 法定代表人身份证明日期
        {
            get { return _法定代表人身份证明日期; }
            set { if (string.Equals(_法定代表人身份证明日期, value, StringComparison.Ordinal)) return; _法定代表人身份证明日期 = value; RaisePropertyChanged("法定代表人身份证明日期"); }
        }
        private string _单位性质;
        public string 单位性质
        {
            get { return _单位性质; }
            set { if (string.Equals(_单位性质, value, StringComparison.Ordinal)) return; _单位性质 = value; RaisePropertyChanged("单位性质"); }
        }
        private string _地址;
        public string 地址
        {
            get { return _地址; }
            set { if (string.Equals(_地址, value, StringComparison.Ordinal)) return; _地址 = value; RaisePropertyChanged("地址"); }
        }
        private string _成立时间;
        public string 成立时间
        {
            get { return _成立时间; }
            set { if (string.Equals(_成立时间, value, StringComparison.Ordinal)) return; _成立时间 = value; RaisePropertyChanged("成立时间"); }
        }
        private string _经营期限;
        public string 经营期限
        {
            get { return _经营期限; }
            set { if (string.Equals(_经营期限, value, StringComparison.Ordinal)) return; _经营期限 = value; RaisePropertyChanged("经营期限"); }
        }
        private string _性别;
        public string 性别
        {
            get { return _性别; }
            set { if (string.Equals(_性别, value, StringComparison.Ordinal)) return; _性别 = value; RaisePropertyChanged("性别"); }
        }
        /// <summary>
        /// Age is text too, so non-numeric input is accepted and no range is checked.
        /// </summary>
        private string _年龄;
        public string 年龄
        {
            get { return _年龄; }
            set { if (string.Equals(_年龄, value, StringComparison.Ordinal)) return; _年龄 = value; RaisePropertyChanged("年龄"); }
        }
        private string _职务;
        public string 职务
        {
            get { return _职务; }
            set { if (string.Equals(_职务, value, StringComparison.Ordinal)) return; _职务 = value; RaisePropertyChanged("职务"); }
        }
        private string _我方代理人;
        public string 我方代理人
        {
            get { return _我方代理人; }
            set { if (string.Equals(_我方代理人, value, StringComparison.Ordinal)) return; _我方代理人 = value; RaisePropertyChanged("我方代理人"); }
        }
        private string _委托期限;
        public string 委托期限
        {
            get { return _委托期限; }
            set { if (string.Equals(_委托期限, value, StringComparison.Ordinal)) return; _委托期限 = value; RaisePropertyChanged("委托期限"); }
        }
        private string _授权委托书日期;
        public string 授权委托书日期
        {
            get { return _授权委托书日期; }
            set { if (string.Equals(_授权委托书日期, value, StringComparison.Ordinal)) return; _授权委托书日期 = value; RaisePropertyChanged("授权委托书日期"); }
        }
        /// <summary>
        /// Bool setters compare by value and raise only when the value flips. The default is false
        /// until set.
        /// </summary>
        private bool _技术标是否暗标;
        public bool 技术标是否暗标
        {
            get { return _技术标是否暗标; }
            set { if (_技术标是否暗标 == value) return; _技术标是否暗标 = value; RaisePropertyChanged("技术标是否暗标"); }
        }
        private bool _PreviewHideNotSelected;
        public bool PreviewHideNotSelected
        {
            get { return _PreviewHideNotSelected; }
            set { if (_PreviewHideNotSelected == value) return; _PreviewHideNotSelected = value; RaisePropertyChanged("PreviewHideNotSelected"); }
        }
        /// <summary>
        /// Starts as an empty, non-null collection. The setter raises only when a different
        /// instance is assigned, because ObservableCollection compares by reference. Adding or
        /// removing rows raises CollectionChanged on the collection itself, not PropertyChanged
        /// here. Assigning null is accepted.
        /// </summary>
        private ObservableCollection<投标函附录表Item> _投标函附录表 = new ObservableCollection<投标函附录表Item>();
        public ObservableCollection<投标函附录表Item> 投标函附录表
        {
            get { return _投标函附录表; }
            set { if (Equals(_投标函附录表, value)) return; _投标函附录表 = value; RaisePropertyChanged("投标函附录表"); }
        }
    }

    /// <summary>
    /// 投标人信息：投标单位或联合体及项目负责人。
    /// </summary>
    public class BidderInfo : NotifyModel
    {
        /// <summary>
        /// 标段编号, 标段名称, 联合体名称, 负责人姓名 and 负责人证书编号 are read live by DataInterfaceModel for the
        /// interface files.
        /// </summary>
        private string _标段编号;
        public string 标段编号
        {
            get { return _标段编号; }
            set { if (string.Equals(_标段编号, value, StringComparison.Ordinal)) return; _标段编号 = value; RaisePropertyChanged("标段编号"); }
        }
        private string _标段名称;
        public string 标段名称
        {
            get { return _标段名称; }
            set { if (string.Equals(_标段名称, value, StringComparison.Ordinal)) return; _标段名称 = value; RaisePropertyChanged("标段名称"); }
        }
        /// <summary>
        /// Used as the bidder name only when 是否联合体投标 is "否" or empty. The CA company name must then
        /// match it exactly, or generation stops.
        /// </summary>
        private string _投标单位名称;
        public string 投标单位名称
        {
            get { return _投标单位名称; }
            set { if (string.Equals(_投标单位名称, value, StringComparison.Ordinal)) return; _投标单位名称 = value; RaisePropertyChanged("投标单位名称"); }
        }
        private string _社会统一信用代码;
        public string 社会统一信用代码
        {
            get { return _社会统一信用代码; }
            set { if (string.Equals(_社会统一信用代码, value, StringComparison.Ordinal)) return; _社会统一信用代码 = value; RaisePropertyChanged("社会统一信用代码"); }
        }
        /// <summary>
        /// Compared as text: only "否" or null/empty mean a single bid. Any other value, including
        /// whitespace or another spelling, is treated as a consortium bid.
        /// </summary>
        private string _是否联合体投标;
        public string 是否联合体投标
        {
            get { return _是否联合体投标; }
            set { if (string.Equals(_是否联合体投标, value, StringComparison.Ordinal)) return; _是否联合体投标 = value; RaisePropertyChanged("是否联合体投标"); }
        }
        private string _联合体名称;
        public string 联合体名称
        {
            get { return _联合体名称; }
            set { if (string.Equals(_联合体名称, value, StringComparison.Ordinal)) return; _联合体名称 = value; RaisePropertyChanged("联合体名称"); }
        }
        private string _负责人姓名;
        public string 负责人姓名
        {
            get { return _负责人姓名; }
            set { if (string.Equals(_负责人姓名, value, StringComparison.Ordinal)) return; _负责人姓名 = value; RaisePropertyChanged("负责人姓名"); }
        }
        private string _负责人证书编号;
        public string 负责人证书编号
        {
            get { return _负责人证书编号; }
            set { if (string.Equals(_负责人证书编号, value, StringComparison.Ordinal)) return; _负责人证书编号 = value; RaisePropertyChanged("负责人证书编号"); }
        }
        private bool _是否新建;
        public bool 是否新建
        {
            get { return _是否新建; }
            set { if (_是否新建 == value) return; _是否新建 = value; RaisePropertyChanged("是否新建"); }
        }
        /// <summary>
        /// For a consortium bid, the bidder name comes from the first entry whose 角色 is exactly
        /// "牵头人". Without such an entry the name is null and generation stops at the CA check. The
        /// list starts empty; replacing it raises only for a different instance.
        /// </summary>
        private ObservableCollection<ConsortiumBid> _联合体列表 = new ObservableCollection<ConsortiumBid>();
        public ObservableCollection<ConsortiumBid> 联合体列表
        {
            get { return _联合体列表; }
            set { if (Equals(_联合体列表, value)) return; _联合体列表 = value; RaisePropertyChanged("联合体列表"); }
        }
    }

    /// <summary>
    /// 投标函附录表的一行。
    /// </summary>
    public class 投标函附录表Item : NotifyModel
    {
        /// <summary>
        /// 序号 is text. Nothing in this class renumbers rows or checks that numbers are unique.
        /// </summary>
        private string _序号;
        public string 序号
        {
            get { return _序号; }
            set { if (string.Equals(_序号, value, StringComparison.Ordinal)) return; _序号 = value; RaisePropertyChanged("序号"); }
        }
        private string _条款名称;
        public string 条款名称
        {
            get { return _条款名称; }
            set { if (string.Equals(_条款名称, value, StringComparison.Ordinal)) return; _条款名称 = value; RaisePropertyChanged("条款名称"); }
        }
        private string _合同条款号;
        public string 合同条款号
        {
            get { return _合同条款号; }
            set { if (string.Equals(_合同条款号, value, StringComparison.Ordinal)) return; _合同条款号 = value; RaisePropertyChanged("合同条款号"); }
        }
        private string _约定内容;
        public string 约定内容
        {
            get { return _约定内容; }
            set { if (string.Equals(_约定内容, value, StringComparison.Ordinal)) return; _约定内容 = value; RaisePropertyChanged("约定内容"); }
        }
        private string _备注;
        public string 备注
        {
            get { return _备注; }
            set { if (string.Equals(_备注, value, StringComparison.Ordinal)) return; _备注 = value; RaisePropertyChanged("备注"); }
        }
    }
}
