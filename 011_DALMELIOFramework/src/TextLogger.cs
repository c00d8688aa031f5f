/*
 * Sends each message both to the debugger output with an HH:mm:ss.fff timestamp and to an NLog
 * logger. Error frames its debug output between separator lines and adds the exception text when
 * there is one.
 */
using NLog;
using System;
using System.Diagnostics;

namespace DALMELIO.Framework
{
    public class TextLogger : ILoggerFacade
    {
        /// <summary>
        /// GetCurrentClassLogger names the logger after this class, so every instance writes under
        /// the same logger name.
        /// </summary>
        private Logger logger;

        public TextLogger()
        {
            this.logger = LogManager.GetCurrentClassLogger();
        }

        public void Error(Exception ex)
        {
            // Uses an empty message, so the log entry relies on the exception for its content.
            this.Error("", ex);
        }

        public void Error(string msg, Exception ex = null)
        {
            // Debug.WriteLine is compiled only in DEBUG builds, while the NLog call below runs in
            // every build.
            System.Diagnostics.Debug.WriteLine(string.Format("--------------------------------------------------------------------------------------------------------"));
            System.Diagnostics.Debug.WriteLine(string.Format("{0}：{1}", DateTime.Now.ToString("HH:mm:ss.fff"), msg));
            if (ex != null) System.Diagnostics.Debug.WriteLine(ex.ToString());
            System.Diagnostics.Debug.WriteLine(string.Format("--------------------------------------------------------------------------------------------------------"));
            logger.Error(ex, msg);
        }

        public void Debug(string msg)
        {
            System.Diagnostics.Debug.WriteLine(string.Format("{0}：{1}", DateTime.Now.ToString("HH:mm:ss.fff"), msg));
            logger.Debug(msg);
        }
    }
}
