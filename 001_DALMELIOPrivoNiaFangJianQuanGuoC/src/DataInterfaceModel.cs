using System.Collections.Generic;
using System.Linq;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 投标接口数据（标书生成\模板\*.xml 中的 {M.xxx}），每次读取当前数据模型。行为取自006的DataInterfaceModel。
    /// </summary>
    class DataInterfaceModel : DataInterfaceModelBase
    {
        /// <summary>
        /// Each getter reads DataModel&lt;Model&gt;.Current when called, so templates see the
        /// values as they are at compile time.
        /// </summary>
        public string 项目编号 { get { return DataModel<Model>.Current.项目信息.项目编号; } }
        public string 项目名称 { get { return DataModel<Model>.Current.项目信息.项目名称; } }
        public string 招标文件GUID { get { return DataModel<Model>.Current.项目信息.招标文件GUID; } }
        public string 标段编号 { get { return DataModel<Model>.Current.投标信息.标段编号; } }
        public string 标段名称 { get { return DataModel<Model>.Current.投标信息.标段名称; } }
        /// <summary>
        /// Null for a consortium bid that has no member marked 牵头人.
        /// </summary>
        public string 投标人名称 { get { return IssuanceHelper.BidderName(); } }
        public string 是否联合体投标 { get { return DataModel<Model>.Current.投标信息.是否联合体投标; } }
        public string 联合体名称 { get { return DataModel<Model>.Current.投标信息.联合体名称; } }
        public string 负责人姓名 { get { return DataModel<Model>.Current.投标信息.负责人姓名; } }
        public string 负责人证书编号 { get { return DataModel<Model>.Current.投标信息.负责人证书编号; } }
        public string 投标总报价
        {
            // If several rows are named 投标总报价, the last one wins. A missing table or row yields
            // "".
            get { return DataModel<Model>.Current.报价明细设置表?.LastOrDefault(p => p.报价名称 == "投标总报价")?.列内容 ?? ""; }
        }
        public List<BidOpening> 开标一览表
        {
            // Returns a new list each time. A null table yields an empty list.
            get { return DataModel<Model>.Current.开标一览表?.ToList() ?? new List<BidOpening>(); }
        }
    }
}
