/*
 * Defines two data holders. The first is a row model with five string properties whose setters
 * store the value and then call RaisePropertyChanged with the property's name, but only when the
 * value actually changes. The second is a plain class of auto-properties that raises no
 * notifications.
 */
using DALMELIO.Framework;
using System.Web.Script.Serialization;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// RaisePropertyChanged comes from NotifyModel. Every setter in this class uses the same three
    /// steps: compare, assign, then notify, so a new property should copy that shape.
    /// </summary>
    public class 企业信用等级情况表Item : NotifyModel
    {
        private string _序号;

        public string 序号
        {
            get { return _序号; }
            set
            {
                // String == compares contents, and two nulls count as equal. Writing "3" over "3",
                // or null over null, returns here without raising a notification, so listeners
                // fire only on a real change.
                if (_序号 == value) return;
                _序号 = value;
                // nameof ties the notified name to the property, so renaming the property updates
                // the name that listeners receive.
                RaisePropertyChanged(nameof(序号));
            }
        }

        private string _信用的名称等级;

        public string 信用的名称等级
        {
            get { return _信用的名称等级; }
            set
            {
                if (_信用的名称等级 == value) return;
                _信用的名称等级 = value;
                RaisePropertyChanged(nameof(信用的名称等级));
            }
        }

        private string _评定部门;

        public string 评定部门
        {
            get { return _评定部门; }
            set
            {
                if (_评定部门 == value) return;
                _评定部门 = value;
                RaisePropertyChanged(nameof(评定部门));
            }
        }

        private string _颁发时间;

        public string 颁发时间
        {
            get { return _颁发时间; }
            set
            {
                if (_颁发时间 == value) return;
                _颁发时间 = value;
                RaisePropertyChanged(nameof(颁发时间));
            }
        }

        private string _备注;

        public string 备注
        {
            get { return _备注; }
            set
            {
                if (_备注 == value) return;
                _备注 = value;
                RaisePropertyChanged(nameof(备注));
            }
        }

    }

    /// <summary>
    /// Unlike the row model, these auto-properties have no setter logic, so changing one notifies
    /// nobody. Every value is an unvalidated string, including the validity period and account
    /// fields.
    /// </summary>
    public class CompanyInfo
    {
        public string 投标单位名称 { get; set; }
        public string 注册地址 { get; set; }
        public string 法定代表人姓名 { get; set; }
        public string 技术负责人姓名 { get; set; }
        public string 联系人 { get; set; }
        public string 联系电话 { get; set; }
        public string 联系地址 { get; set; }
        public string 联系传真 { get; set; }
        public string 社会统一信用代码 { get; set; }
        public string 组织机构代码 { get; set; }
        public string 组织机构代码URL { get; set; }
        public string 营业执照号 { get; set; }
        public string 营业执照号URL { get; set; }
        public string 详细地址 { get; set; }
        public string 资质等级 { get; set; }
        public string 资质等级URL { get; set; }
        public string 信用手册URL { get; set; }
        public string 信用手册有效期 { get; set; }
        public string 开户银行 { get; set; }
        public string 开户账号 { get; set; }
        public string 开户许可URL { get; set; }
        public string 安全生产许可证URL { get; set; }

    }
}
