/*
 * Routes framework errors and debug messages to one text logger and adds variants that also show a
 * warning to the user. LogAndShow always shows a warning, while LogAndShowInDebug always logs but
 * shows the warning only while IsDebug is true.
 */
using System;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 错误日志
        #region 框架日志
        /// <summary>
        /// Created once with the class and shared by every logging method in ServiceManager.
        /// </summary>
        public static ILoggerFacade LoggerFacade { get; } = new TextLogger();

        /// <summary>
        /// 记录错误记录
        /// </summary>
        /// <param name="e"></param>
        public static void LogError(Exception e)
        {
            LoggerFacade.Error(e);
        }

        /// <summary>
        /// 记录错误记录
        /// </summary>
        /// <param name="e"></param>
        public static void LogError(string prefix, Exception e)
        {
            LoggerFacade.Error(prefix, e);
        }

        /// <summary>
        /// 记录调试记录
        /// </summary>
        /// <param name="msg"></param>
        public static void LogDebug(string msg)
        {
            LoggerFacade.Debug(msg);
        }
        #endregion

        #region  直接对外
        /// <summary>
        /// 记录异常到控制台
        /// </summary>
        /// <param name="e"></param>
        /// <param name="prefix"></param>
        public static void LogAndShow(string prefix, Exception e)
        {
            LoggerFacade.Error(prefix, e);
            // With a prefix, the warning reads "<prefix>，<exception message>"; without one, only
            // the exception text is shown.
            if (string.IsNullOrEmpty(prefix)) GMessageHelper.ShowWarningInfo($"{TypeExtension.Message(e)}");
            else GMessageHelper.ShowWarningInfo($"{prefix}，{TypeExtension.Message(e)}");
        }

        /// <summary>
        /// 记录异常到控制台
        /// </summary>
        /// <param name="e"></param>
        /// <param name="msg"></param>
        public static void LogAndShow(Exception e, string msg = "")
        {
            // The log entry always uses the fixed prefix "异常". A non-empty msg replaces the
            // exception text in the warning shown to the user, but the log still records the
            // exception.
            LoggerFacade.Error("异常", e);
            GMessageHelper.ShowWarningInfo(!string.IsNullOrEmpty(msg) ? msg : TypeExtension.Message(e));
        }

        /// <summary>
        /// 记录异常到控制台
        /// </summary>
        /// <param name="e"></param>
        /// <param name="msg"></param>
        public static void LogAndShowInDebug(Exception e, string msg = "")
        {
            LoggerFacade.Error("异常", e);
            // The flag is read at call time, so toggling debug mode from the debug tools takes
            // effect on the very next error.
            if (IsDebug) GMessageHelper.ShowWarningInfo(!string.IsNullOrEmpty(msg) ? msg : TypeExtension.Message(e));
        }
        #endregion
        #endregion
    }
}
