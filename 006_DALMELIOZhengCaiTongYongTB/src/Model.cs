/*
 * Defines the shared data model. `Model` holds the project information, the opening table, two
 * template-node trees and the package list. `ProjectInfo` and `BidInfo` are change-notifying
 * records whose setters skip unchanged values and raise `PropertyChanged` with the property's own
 * name. The constructor ties `Model` to the framework's static `DataChanged` event.
 */
using System;
using System.Collections.ObjectModel;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// Its collection and record properties are auto-properties, so replacing one outright raises
    /// no `PropertyChanged` from `Model` itself.
    /// </summary>
    public class Model : DALMELIO.Framework.DataModel<Model>
    {
        #region 初始化
        public Model()
            : base()
        {
            // Subscribes to the static `DataChanged` event, so each reported data change clears
            // `是否已转换`. The static event also keeps this instance reachable for as long as the
            // handler stays attached.
            DALMELIO.Framework.DataModel.DataChanged += (sender) =>
           {
               this.是否已转换 = false;
           };
        }
        #endregion

        #region 类
        /// <summary>
        /// `BaseInfoPageModel` reads this through `DataModel&lt;Model&gt;.Current` in almost every
        /// getter, so it must be set before that page is shown.
        /// </summary>
        public ProjectInfo 项目信息 { get; set; }
        public ObservableCollection<BidOpening> 开标一览表 { get; set; }
        public ObservableCollection<TemplateNode> 响应文件 { get; set; }
        public ObservableCollection<TemplateNode> 招标书范本 { get; set; }
        public ObservableCollection<BidInfo> 标包信息列表 { get; set; }
        #endregion
    }

    /// <summary>
    /// Every value is a string, including the yes/no flags, which the page model compares against
    /// the literals "是", "否" and "有".
    /// </summary>
    public class ProjectInfo : DALMELIO.Framework.NotifyModel
    {
        #region 属性 and 实现

        private string _项目编号;
        public string 项目编号
        {
            get => _项目编号;
            set
            {
                // The ordinal comparison is an exact character match: null and "" differ, so
                // switching between them stores the value and raises a notification.
                if (String.Equals(_项目编号, value, StringComparison.Ordinal)) return;
                _项目编号 = value;
                RaisePropertyChanged("项目编号");
            }
        }

        private string _项目名称;
        public string 项目名称
        {
            get => _项目名称;
            set
            {
                if (String.Equals(_项目名称, value, StringComparison.Ordinal)) return;
                _项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }

        private string _标包编码;
        public string 标包编码
        {
            get => _标包编码;
            set
            {
                if (String.Equals(_标包编码, value, StringComparison.Ordinal)) return;
                _标包编码 = value;
                RaisePropertyChanged("标包编码");
            }
        }

        private string _标包名称;
        public string 标包名称
        {
            get => _标包名称;
            set
            {
                if (String.Equals(_标包名称, value, StringComparison.Ordinal)) return;
                _标包名称 = value;
                RaisePropertyChanged("标包名称");
            }
        }

        /// <summary>
        /// The page model treats "有" as enabling the price-method explanation and the small/micro
        /// sections.
        /// </summary>
        private string _报价评审;
        public string 报价评审
        {
            get => _报价评审;
            set
            {
                if (String.Equals(_报价评审, value, StringComparison.Ordinal)) return;
                _报价评审 = value;
                RaisePropertyChanged("报价评审");
            }
        }

        /// <summary>
        /// The page model branches on "金额报价", "下浮率报价" and "折扣率报价"; any other value hides every
        /// amount and ratio field.
        /// </summary>
        private string _报价方式;
        public string 报价方式
        {
            get => _报价方式;
            set
            {
                if (String.Equals(_报价方式, value, StringComparison.Ordinal)) return;
                _报价方式 = value;
                RaisePropertyChanged("报价方式");
            }
        }

        /// <summary>
        /// "是" shows the consortium section, and "否" forces the bidder's consortium choice to "否".
        /// </summary>
        private string _是否接受联合体;
        public string 是否接受联合体
        {
            get => _是否接受联合体;
            set
            {
                if (String.Equals(_是否接受联合体, value, StringComparison.Ordinal)) return;
                _是否接受联合体 = value;
                RaisePropertyChanged("是否接受联合体");
            }
        }

        /// <summary>
        /// Only "否" allows the small/micro sections to appear.
        /// </summary>
        private string _是否专门面向中小企业;
        public string 是否专门面向中小企业
        {
            get => _是否专门面向中小企业;
            set
            {
                if (String.Equals(_是否专门面向中小企业, value, StringComparison.Ordinal)) return;
                _是否专门面向中小企业 = value;
                RaisePropertyChanged("是否专门面向中小企业");
            }
        }

        /// <summary>
        /// Also written by `BaseInfoPageModel` whenever the bidder name is set, alongside the
        /// opening-table row.
        /// </summary>
        private string _投标人名称;
        public string 投标人名称
        {
            get => _投标人名称;
            set
            {
                if (String.Equals(_投标人名称, value, StringComparison.Ordinal)) return;
                _投标人名称 = value;
                RaisePropertyChanged("投标人名称");
            }
        }

        /// <summary>
        /// Compared against "是" and "否" to choose between the consortium and the single-bidder
        /// small/micro sections.
        /// </summary>
        private string _是否联合体投标人;
        public string 是否联合体投标人
        {
            get => _是否联合体投标人;
            set
            {
                if (String.Equals(_是否联合体投标人, value, StringComparison.Ordinal)) return;
                _是否联合体投标人 = value;
                RaisePropertyChanged("是否联合体投标人");
            }
        }

        /// <summary>
        /// "其他" hides the small/micro amount and ratio fields; the other values choose the wording
        /// of the validation prompt.
        /// </summary>
        private string _投标商企业类型;
        public string 投标商企业类型
        {
            get => _投标商企业类型;
            set
            {
                if (String.Equals(_投标商企业类型, value, StringComparison.Ordinal)) return;
                _投标商企业类型 = value;
                RaisePropertyChanged("投标商企业类型");
            }
        }

        private string _小微企业产品金额;
        public string 小微企业产品金额
        {
            get => _小微企业产品金额;
            set
            {
                if (String.Equals(_小微企业产品金额, value, StringComparison.Ordinal)) return;
                _小微企业产品金额 = value;
                RaisePropertyChanged("小微企业产品金额");
            }
        }

        /// <summary>
        /// Holds the full option text, which the page model compares character for character to
        /// decide whether amount or ratio fields appear.
        /// </summary>
        private string _小微企业联合体设置;
        public string 小微企业联合体设置
        {
            get => _小微企业联合体设置;
            set
            {
                if (String.Equals(_小微企业联合体设置, value, StringComparison.Ordinal)) return;
                _小微企业联合体设置 = value;
                RaisePropertyChanged("小微企业联合体设置");
            }
        }

        private string _小微企业联合体产品金额;
        public string 小微企业联合体产品金额
        {
            get => _小微企业联合体产品金额;
            set
            {
                if (String.Equals(_小微企业联合体产品金额, value, StringComparison.Ordinal)) return;
                _小微企业联合体产品金额 = value;
                RaisePropertyChanged("小微企业联合体产品金额");
            }
        }
        #endregion
    }

    /// <summary>
    /// One entry of the package list, carrying its own opening table and evaluation settings next
    /// to its identifiers.
    /// </summary>
    public class BidInfo : DALMELIO.Framework.NotifyModel
    {
        #region 属性 and 实现

        private string _序号;
        public string 序号
        {
            get => _序号;
            set
            {
                if (String.Equals(_序号, value, StringComparison.Ordinal)) return;
                _序号 = value;
                RaisePropertyChanged("序号");
            }
        }

        private string _唯一标识;
        public string 唯一标识
        {
            get => _唯一标识;
            set
            {
                if (String.Equals(_唯一标识, value, StringComparison.Ordinal)) return;
                _唯一标识 = value;
                RaisePropertyChanged("唯一标识");
            }
        }

        private string _标包名称;
        public string 标包名称
        {
            get => _标包名称;
            set
            {
                if (String.Equals(_标包名称, value, StringComparison.Ordinal)) return;
                _标包名称 = value;
                RaisePropertyChanged("标包名称");
            }
        }

        private string _标包编码;
        public string 标包编码
        {
            get => _标包编码;
            set
            {
                if (String.Equals(_标包编码, value, StringComparison.Ordinal)) return;
                _标包编码 = value;
                RaisePropertyChanged("标包编码");
            }
        }

        private bool _选择状态;
        public bool 选择状态
        {
            get => _选择状态;
            set
            {
                // A plain `bool` comparison, so only an actual flip of the selection raises a
                // notification.
                if (_选择状态 == value) return;
                _选择状态 = value;
                RaisePropertyChanged("选择状态");
            }
        }

        private ObservableCollection<BidOpening> _开标一览表;
        public ObservableCollection<BidOpening> 开标一览表
        {
            get => _开标一览表;
            set
            {
                // Reference comparison for the collection: the same instance is ignored, while a
                // new instance always notifies.
                if (Object.Equals(_开标一览表, value)) return;
                _开标一览表 = value;
                RaisePropertyChanged("开标一览表");
            }
        }

        private EvaluationSettingInfo _参数设置信息;
        public EvaluationSettingInfo 参数设置信息
        {
            get => _参数设置信息;
            set
            {
                // `EvaluationSettingInfo` is compared with `Object.Equals`, which uses that type's
                // own `Equals` when it overrides one.
                if (Object.Equals(_参数设置信息, value)) return;
                _参数设置信息 = value;
                RaisePropertyChanged("参数设置信息");
            }
        }

        #endregion
    }
}
