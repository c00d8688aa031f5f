/*
 * Builds unique file paths inside the current solution's work directory, and reports failures
 * through a shared last-error message. GetFile and GetTemplate prepend a new GUID to the caller's
 * key and combine the result with the work directory. They only build the path and never create or
 * touch a file. Any exception is logged, its message is stored in lastError for ErrorMsg to
 * expose, and the method returns null or false.
 */
using System;
using System.IO;
using System.Web;

namespace DALMELIO.Framework
{
    internal static class FileService
    {
        /// <summary>
        /// Holds the message of the most recent failure from any method here; successful calls
        /// leave it unchanged, so it can be stale.
        /// </summary>
        private static string lastError;

        public static string ErrorMsg
        {
            get { return lastError; }
        }

        public static string GetFile(string filekey)
        {
            try
            {
                string filepath = string.Empty;
                string warkpath = ServiceManager.SlnService.CurrentSln.WorkDir;
                Guid guid = Guid.NewGuid();
                // The key is appended directly after the GUID with no separator, so a key of
                // ".docx" yields WorkDir\{36-character GUID}.docx, and each call returns a
                // different path for the same key.
                filepath = Path.Combine(warkpath, guid.ToString() + filekey);
                return filepath;
            }
            catch (Exception ex)
            {
                // Reached if reading the work directory throws or Path.Combine rejects its input,
                // such as a null work directory; callers must check for null.
                ServiceManager.LoggerFacade.Error(ex);
                FileService.lastError = ex.Message;
                return null;
            }
        }
        
        public static bool SetFile(string filekey, string filepath)
        {
          
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                FileService.lastError = ex.Message;
                return false;
            }
          
        }

        public static string GetTemplate(string filekey)
        {
            try
            {
                string filepath = string.Empty;
                string warkpath = ServiceManager.SlnService.CurrentSln.WorkDir;
                Guid guid = Guid.NewGuid();
                // Same naming scheme as GetFile: a new GUID plus the key, under the solution's
                // work directory.
                filepath = Path.Combine(warkpath, guid.ToString() + filekey);
                return filepath;
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                FileService.lastError = ex.Message;
                return null;
            }
        }


        public static bool DeleteFile(string filekey)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                FileService.lastError = ex.Message;
                return false;
            }
        }
    }
}
