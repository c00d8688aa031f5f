/*
 * Defines the root data model the page models reach through DataModel<Model>.Current, as
 * BaseInfoPageModel does. It holds project, bidder, lot, bill of quantities, price table,
 * evaluation and template document data, plus lists of enterprise qualification, business licence
 * and credit file entries, each with a companion string collection. The constructor subscribes to
 * DataChanged so that every reported change resets the inherited 是否已转换 flag. The
 * qualification-related lists and flags are initialized inline, while the other collections and
 * objects start null until assigned.
 */
using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;
using DALMELIO.Datas;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB

{
    /// <summary>
    /// 重写系统默认的数据模型，用于定义新增方的数据结构
    /// </summary>
    public class Model : DataModel<Model>
    {
        /// <summary>
        /// A freshly constructed model starts with this set to true.
        /// </summary>
        public bool 第一次运行存档 { get; set; } = true;
        public ObservableCollection<G企业资质> 企业资质列表 { get; set; } = new ObservableCollection<G企业资质>();
        #region  资质文件选择
        /// <summary>
        /// 证书文件选择
        /// </summary>
        public ObservableCollection<String> 企业资质列表选择 { get; set; } = new ObservableCollection<string>();
        #endregion
        public ObservableCollection<G营业执照> 营业执照列表 { get; set; } = new ObservableCollection<G营业执照>();
        #region  资格审查文件选择
        /// <summary>
        /// 证书文件选择
        /// </summary>
        public ObservableCollection<String> 营业执照列表选择 { get; set; } = new ObservableCollection<string>();
        #endregion
        public ObservableCollection<G企业信用管理档案> 企业信用管理档案列表 { get; set; } = new ObservableCollection<G企业信用管理档案>();
        #region  企业信用管理档案列表
        /// <summary>
        /// 证书文件选择
        /// </summary>
        public ObservableCollection<String> 企业信用管理档案列表选择 { get; set; } = new ObservableCollection<string>();
        #endregion
        /// <summary>
        /// A new model starts with this false.
        /// </summary>
        public bool 是否更新了企业库 { get; set; } = false;
        public Model()
        {
            // The handler ignores which object changed, so 是否已转换 stays true only until the next
            // change is reported.
            DataChanged += sender =>
            {
                this.是否已转换 = false;
            };
        }

        /// <summary>
        /// 项目信息
        /// </summary>
        public ProjectInfo 项目信息 { get; set; }
        /// <summary>
        /// 投标人信息
        /// </summary>
        public BidderInfo 投标信息 { get; set; }
        /// <summary>
        /// 包号信息
        /// </summary>
        public ObservableCollection<BidInfo> 标段信息列表 { get; set; }
        /// <summary>
        /// 工程量清单
        /// </summary>
        public ObservableCollection<BaseBidInfo> 清单_标段集合 { get; set; }
        /// <summary>
        /// 报价明细设置表
        /// </summary>
        public ObservableCollection<PriceItem> 报价明细设置表 { get; set; }
        /// <summary>
        /// 评标参数
        /// </summary>
        public EvaluationSettingInfo 评标参数 { get; set; }
        /// <summary>
        /// 参数设置
        /// </summary>
        public EvaluationSettingInfo 参数设置信息 { get; set; }
        /// <summary>
        /// 开标一览表
        /// </summary>
        public ObservableCollection<BidOpening> 开标一览表 { get; set; }
        /// <summary>
        /// 综合评估法评分表
        /// </summary>
        public Evaluation 评标办法 { get; set; }
        /// <summary>
        /// 商务文件
        /// </summary>
        public ObservableCollection<TemplateNode> 商务文件 { get; set; }
        /// <summary>
        /// 技术文件
        /// </summary>
        public ObservableCollection<TemplateNode> 技术文件 { get; set; }
        /// <summary>
        /// 用于报价文件中是否需要重新导入清单表
        /// </summary>
        public bool 清单是否重新导入 { get; set; }


        /// <summary>
        /// Unlike the lists above, these platform data properties have no initializer and start
        /// null.
        /// </summary>
        public GG平台企业库资质数据 企业资质数据 { get; set; }

        public GG平台企业库营业执照数据 营业执照列表数据 { get; set; }

        public GG平台企业库信用手册数据 企业信用管理档案列表数据 { get; set; }
    }
}
