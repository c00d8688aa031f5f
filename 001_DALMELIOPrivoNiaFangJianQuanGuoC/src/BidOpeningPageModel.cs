using System.Collections.ObjectModel;
using System.Linq;
using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 基本信息/开标一览表信息：编辑开标一览表各行内容并统计错误。
    /// 投标单位名称与投标报价（大写）两行由程序填写（BidOpening.内容IsEditable），如006的基本信息页：
    /// 投标人名称取自投标信息，大写取自投标报价（小写）。
    /// </summary>
    public class BidOpeningPageModel : WpfPageModel
    {
        public ObservableCollection<BidOpening> 开标一览表
        {
            // Each read rewrites the computed rows before returning them, so views always get
            // fresh values.
            get { FillComputedRows(); return DataModel<Model>.Current.开标一览表; }
        }

        public void FillComputedRows()
        {
            var rows = DataModel<Model>.Current.开标一览表;
            if (rows == null) return;
            // Only the first lowercase row is used. With none, the uppercase row keeps its current
            // text.
            var 小写 = rows.FirstOrDefault(p => p.类型 == "投标报价（小写）");
            foreach (var row in rows)
            {
                if (row.类型 == "投标单位名称")
                    row.内容 = IssuanceHelper.BidderName();
                else if (row.类型 == "投标报价（大写）" && 小写 != null)
                    row.内容 = GConverter.ToBigRMB(小写.内容);
            }
        }

        public override int SumErrorCount()
        {
            FillComputedRows();
            return 开标一览表 == null ? 0 : 开标一览表.Sum(r => r.SumErrorCount());
        }
    }
}
