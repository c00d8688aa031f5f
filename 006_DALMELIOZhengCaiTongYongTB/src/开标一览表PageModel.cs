/*
 * A page model that binds 项目编号, 项目名称 and 开标一览表 straight to the shared `DataModel<Model>.Current`,
 * so page edits land in the same 项目信息 read elsewhere. Each setter writes through and raises a
 * change notification only when the value really changes. Error counting always reports zero.
 */
using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// 开标一览表页面模型类。
    /// </summary>
    public class 开标一览表PageModel : HtmlPageModel
    {
        /// <summary>
        /// 获取或设置 项目编号。
        /// </summary>
        public string 项目编号
        {
            get
            {
                return DataModel<Model>.Current.项目信息.项目编号;
            }
            set
            {
                // This is an ordinal comparison, so two nulls count as equal. An unchanged value
                // skips both the write and the PropertyChanged event.
                if (string.Equals(this.项目编号, value, StringComparison.Ordinal))
                {
                    return;
                }
                DataModel<Model>.Current.项目信息.项目编号 = value;
                this.RaisePropertyChanged("项目编号");
            }
        }
        /// <summary>
        /// 获取或设置 项目名称。
        /// </summary>
        public string 项目名称
        {
            get
            {
                return DataModel<Model>.Current.项目信息.项目名称;
            }
            set
            {
                if (string.Equals(this.项目名称, value, StringComparison.Ordinal))
                {
                    return;
                }
                DataModel<Model>.Current.项目信息.项目名称 = value;
                this.RaisePropertyChanged("项目名称");
            }
        }
        public ObservableCollection<BidOpening> 开标一览表
        {
            get
            {
                return DataModel<Model>.Current.开标一览表;
            }
        }
        /// <summary>
        /// This always returns zero, whatever the bookmark in the overload below.
        /// </summary>
        public override int SumErrorCount()
        {
            return 0;
        }
        public override int SumErrorCount(string bookmark)
        {
            return 0;
        }
    }
}
