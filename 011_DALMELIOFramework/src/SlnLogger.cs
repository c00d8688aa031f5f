/*
 * Appends log lines to a file in the current solution's work directory and computes an MD5 of that
 * file, so callers can compare it against a stored mark. One lock serializes appending and hashing
 * within an instance. The path is rebuilt on every call, so it follows whichever solution is
 * current.
 */
namespace DALMELIO.Framework
{
    using System.IO;
    using System.Text;

    public class SlnLogger
    {
        public string LogFileName { get; set; }//日志文件名
        private object locker = new object();
        public SlnLogger()
        {
            LogFileName = "Solution.log";
        }

        public void WriteLine(string msg)
        {
            WriteLines(new string[] { msg });
        }

        public void WriteLines(string[] msgs)
        {
            lock (locker)
            {
                // AppendAllLines creates the file if it is missing and writes each message as its
                // own UTF-8 line.
                File.AppendAllLines(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, LogFileName), msgs, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 日志文件的Md5
        /// </summary>
        /// <returns></returns>
        public string CalcMark()
        {
            lock (locker)
            {
                return SecurityHelper.MD5FileHash(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, LogFileName));
            }
        }

        public bool CheckMark(string mark)
        {
            // A missing log file fails the check before any hashing is tried.
            if (!File.Exists(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, LogFileName))) return false;
            return CalcMark() == mark;
        }
    }
}
