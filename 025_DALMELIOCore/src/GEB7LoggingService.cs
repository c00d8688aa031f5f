/*
 * Writes log entries to one text file per day under a Log folder beside the application, and
 * implements the ILoggingService level methods on top of that writer. The static G_LogLevel is
 * shared by every instance and decides, through the Is…Enabled properties, which calls reach the
 * file. Info, Warn, Error and Fatal all end in WriteLog with their level name as a prefix. The
 * overloads that take an exception first fold the exception text into the message. Debug goes to
 * System.Diagnostics.Trace instead of the file.
 */
using System;
using System.IO;
using ICSharpCode.Core;

namespace DALMELIO.Core
{
    /// <summary>
    /// 日志记录服务接口  
    /// </summary>
    public sealed class GEB7LoggingService : ILoggingService
    {
        /// <summary>
        /// Shared by every instance of the service; how it compares with the LogLevel members
        /// drives every Is…Enabled check below.
        /// </summary>
        public static LogLevel G_LogLevel;



        #region 成员变量

        /// <summary>
        /// Ends with a backslash so the daily file name can be appended directly.
        /// </summary>
        readonly string G_FilePath = AppDomain.CurrentDomain.BaseDirectory + @"Log\";

        /// <summary>
        /// Lock object for this instance; it serializes only the writes made through this instance.
        /// </summary>
        object obj = new object();

        public void WriteLog(string strLog)
        {
            // Any failure while creating the folder or writing is caught and discarded, so logging
            // never throws to the caller and the entry is lost.
            try
            {
                lock (obj)
                {
                    // The name comes from the current day in yyyy-MM-dd form, so entries move to a
                    // new file when the date changes. Each line holds the local long time string,
                    // a comma, then the text.
                    string sFileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                    string FileName = G_FilePath + sFileName; //文件的绝对路径
                    if (!Directory.Exists(G_FilePath))
                    {
                        Directory.CreateDirectory(G_FilePath);
                    }
                    FileStream fs;
                    if (File.Exists(FileName))
                        fs = new FileStream(FileName, FileMode.Append, FileAccess.Write);
                    else
                        fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
                    StreamWriter m_streamWriter = new StreamWriter(fs);
                    m_streamWriter.WriteLine(DateTime.Now.ToLongTimeString() + "," + strLog);
                    // Closing both streams on every call releases the file handle before the lock
                    // is left.
                    m_streamWriter.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
            }
        }

        #endregion

        #region ILoggingService接口实现

        public void Debug(object message)
        {
            if (IsDebugEnabled)
                System.Diagnostics.Trace.WriteLine(message);
        }

        public void DebugFormatted(string format, params object[] args)
        {
            // The level is checked only inside Debug, after the string has already been formatted.
            Debug(string.Format(format, args));
        }

        public void Info(object message)
        {
            if (IsInfoEnabled)
                WriteLog("Info," + message.ToSafeString());
        }

        public void InfoFormatted(string format, params object[] args)
        {
            // Writes straight to the file without checking IsInfoEnabled and without the Info
            // prefix.
            WriteLog(string.Format(format.ToSafeString(), args));
        }

        public void Warn(object message)
        {
            if (IsWarnEnabled)
                WriteLog("Warn," + message.ToSafeString());
        }

        public void Warn(object message, Exception exception)
        {
            if (IsWarnEnabled)
                Warn(message.ToSafeString() + exception.Message + Environment.NewLine + exception.StackTrace);
        }

        public void WarnFormatted(string format, params object[] args)
        {
            Warn(string.Format(format, args));
        }

        public void Error(object message)
        {
            if (IsErrorEnabled)
                WriteLog("Error," + message.ToSafeString());
        }

        public void Error(object message, Exception exception)
        {
            if (IsErrorEnabled)
                Error(message.ToSafeString() + exception.Message + Environment.NewLine + exception.InnerException + exception.StackTrace);
        }

        public void ErrorFormatted(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        public void Fatal(object message)
        {
            if (IsFatalEnabled)
                WriteLog("Fatal," + message.ToSafeString());
        }

        public void Fatal(object message, Exception exception)
        {
            if (IsFatalEnabled)
                Fatal(message.ToSafeString() + exception.Message + Environment.NewLine + exception.ToString());
        }

        public void FatalFormatted(string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
                Fatal(string.Format(format, args));
            }
        }

        #endregion

        #region 属性

        public bool IsDebugEnabled
        {
            get
            {
                // Unlike the other levels, Debug is enabled only for exactly Debug or All, not by
                // an ordering comparison.
                if (G_LogLevel == LogLevel.Debug || G_LogLevel == LogLevel.All)
                    return true;
                return false;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                // Info is enabled when G_LogLevel is ordered at or before Info, so any level
                // ordered earlier also turns Info on.
                if (G_LogLevel <= LogLevel.Info)
                    return true;
                return false;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                if (G_LogLevel <= LogLevel.Warn)
                    return true;
                return false;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                if (G_LogLevel <= LogLevel.Error)
                    return true;
                return false;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                if (G_LogLevel <= LogLevel.Fatal)
                    return true;
                return false;
            }
        }

        #endregion
    }
}
