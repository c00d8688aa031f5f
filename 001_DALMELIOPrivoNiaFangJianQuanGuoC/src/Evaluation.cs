/*
 * Keeps three collections used in evaluation: two lists of scoring steps and one list of abolish
 * items. Each is exposed through a property whose setter stores a new collection and calls
 * RaisePropertyChanged with that property's own name.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    public class Evaluation : NotifyModel
    {
        /// <summary>
        /// 方法一：综合评估法评审步骤
        /// </summary>
        public ObservableCollection<ScoresComposition> 综合评估法评审步骤
        {
            get { return 方法一; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references.
                // Assigning the same instance is ignored, and so is assigning null over null,
                // while a different instance with identical items still notifies.
                if (Object.Equals(方法一, value)) return;
                this.方法一 = value;
                this.RaisePropertyChanged("综合评估法评审步骤");
            }
        }

        /// <summary>
        /// 方法二：经评审的最低投标价法评审步骤
        /// </summary>
        public ObservableCollection<ScoresComposition> 经评审的最低投标价法评审步骤
        {
            get { return 方法二; }
            set
            {
                if (Object.Equals(方法二, value)) return;
                this.方法二 = value;
                this.RaisePropertyChanged("经评审的最低投标价法评审步骤");
            }
        }

        /// <summary>
        /// 无效标条款
        /// </summary>
        public ObservableCollection<EvaluationAbolishItem> 无效标条款
        {
            get { return rules; }
            set
            {
                if (Object.Equals(rules, value)) return;
                this.rules = value;
                this.RaisePropertyChanged("无效标条款");
            }
        }

        /// <summary>
        /// All three backing fields start null until their setters run.
        /// </summary>
        ObservableCollection<ScoresComposition> 方法一;
        ObservableCollection<ScoresComposition> 方法二;
        ObservableCollection<EvaluationAbolishItem> rules;
    }
}
