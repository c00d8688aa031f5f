using System;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// Extension forms of ServiceManager.LogAndShow and GMessageHelper.ShowWarningInfo, as the page models call them.
    /// </summary>
    public static class MessageExtensions
    {
        public static void LogAndShow(this string prefix, Exception ex)
        {
            ServiceManager.LogAndShow(prefix, ex);
        }

        public static void LogAndShow(this Exception ex)
        {
            ServiceManager.LogAndShow(ex);
        }

        public static void ShowWarningInfo(this string message)
        {
            GMessageHelper.ShowWarningInfo(message);
        }
    }
}
