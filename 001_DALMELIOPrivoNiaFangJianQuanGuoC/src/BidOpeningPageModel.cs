using System.Collections.ObjectModel;
using System.Linq;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 基本信息/开标一览表信息：编辑开标一览表各行内容并统计错误。
    /// </summary>
    public class BidOpeningPageModel : WpfPageModel
    {
        public ObservableCollection<BidOpening> 开标一览表
        {
            get { return DataModel<Model>.Current.开标一览表; }
        }

        public override int SumErrorCount()
        {
            return 开标一览表 == null ? 0 : 开标一览表.Sum(r => r.SumErrorCount());
        }
    }
}
