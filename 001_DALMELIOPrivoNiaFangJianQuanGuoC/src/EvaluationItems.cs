using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 评审步骤（评分构成）：名称、分值及其下的评审因素
    /// </summary>
    public class ScoresComposition : NotifyModel
    {
        /// <summary>
        /// Setters compare strings ordinally and raise PropertyChanged only on a real change. Null
        /// and "" count as different values.
        /// </summary>
        private string _序号;
        public string 序号 { get { return _序号; } set { if (string.Equals(_序号, value, StringComparison.Ordinal)) return; _序号 = value; RaisePropertyChanged("序号"); } }
        private string _评审步骤;
        public string 评审步骤 { get { return _评审步骤; } set { if (string.Equals(_评审步骤, value, StringComparison.Ordinal)) return; _评审步骤 = value; RaisePropertyChanged("评审步骤"); } }
        private string _评审因素;
        public string 评审因素 { get { return _评审因素; } set { if (string.Equals(_评审因素, value, StringComparison.Ordinal)) return; _评审因素 = value; RaisePropertyChanged("评审因素"); } }
        private string _评审标准;
        public string 评审标准 { get { return _评审标准; } set { if (string.Equals(_评审标准, value, StringComparison.Ordinal)) return; _评审标准 = value; RaisePropertyChanged("评审标准"); } }
        private string _分值;
        public string 分值 { get { return _分值; } set { if (string.Equals(_分值, value, StringComparison.Ordinal)) return; _分值 = value; RaisePropertyChanged("分值"); } }
        /// <summary>
        /// The type nests itself, so a step can hold factors to any depth. The collection starts
        /// empty. Its setter raises only when a different instance is assigned, and it accepts
        /// null.
        /// </summary>
        private ObservableCollection<ScoresComposition> _子项 = new ObservableCollection<ScoresComposition>();
        public ObservableCollection<ScoresComposition> 子项 { get { return _子项; } set { if (Equals(_子项, value)) return; _子项 = value; RaisePropertyChanged("子项"); } }
    }

    /// <summary>
    /// 无效标条款
    /// </summary>
    public class EvaluationAbolishItem : NotifyModel
    {
        private string _序号;
        public string 序号 { get { return _序号; } set { if (string.Equals(_序号, value, StringComparison.Ordinal)) return; _序号 = value; RaisePropertyChanged("序号"); } }
        private string _条款内容;
        public string 条款内容 { get { return _条款内容; } set { if (string.Equals(_条款内容, value, StringComparison.Ordinal)) return; _条款内容 = value; RaisePropertyChanged("条款内容"); } }
        /// <summary>
        /// False until set. Raises only when the value flips.
        /// </summary>
        private bool _是否选择;
        public bool 是否选择 { get { return _是否选择; } set { if (_是否选择 == value) return; _是否选择 = value; RaisePropertyChanged("是否选择"); } }
    }
}
