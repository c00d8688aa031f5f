/*
 * Holds the message and percentage shown on the startup waiting page, raising change notices
 * through the base model only when either value actually changes. ResetInit puts both back to the
 * values the fields start with, and the error count is always zero.
 */
using System;

namespace DALMELIO.Framework {
    /// <summary>
    /// 初始化等待页面的数据上下文模型类，主要包括系统初始化等待页面使用时的相关属性和方法
    /// </summary>
    public class InitWaitingPageModel : WpfPageModel {
        #region 属性

        /// <summary>
        /// 等待时首页加载的提示文字
        /// </summary>
        public string InitMsg {
            get { return _initMsg; }
            set {
                // Ordinal comparison means only an exact text change raises InitMsg.
                if (string.Equals(_initMsg, value, StringComparison.Ordinal)) return;
                _initMsg = value;
                RaisePropertyChanged("InitMsg");
            }
        }

        /// <summary>
        /// 等待时加载的百分比
        /// </summary>
        public double InitPercent {
            get { return _initPercent; }
            set {
                if (_initPercent == value) return;
                _initPercent = value;
                RaisePropertyChanged("InitPercent");
            }
        }

        #endregion 属性

        #region 方法

        public void ResetInit() {
            InitMsg = "正在加载中...";
            InitPercent = 10;
        }
        /// <summary>
        /// Nothing is validated here, so the count is fixed at 0 and also stored in the inherited
        /// ErrorCount.
        /// </summary>
        public override int SumErrorCount() {
            int r = 0;
            ErrorCount = r;
            return r;
        }
        #endregion 方法

        #region 属性申明

        private string _initMsg = "正在加载中...";
        private double _initPercent = 10;

        #endregion 属性申明
    }
}
