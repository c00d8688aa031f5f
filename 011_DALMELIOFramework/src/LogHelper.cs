/*
 * Keeps short most-recent-first lists of file paths in JSON files in the application directory:
 * one list for opened solutions and one for viewer documents, each capped at six entries. No list
 * is held in memory between calls. Every change reads the list from disk, edits it and rewrites
 * the whole file. Reading drops paths whose files no longer exist and trims the list to the cap.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 最近打开记录辅助类
    /// </summary>
    public static class RecentlyLogHelper
    {
        /// <summary>
        /// 最近打开的标书
        /// </summary>
        public static Recently Solution = new Recently(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecentlySolutions.json"),6);
        /// <summary>
        /// 最近打开的查看器文档
        /// </summary>
        public static Recently Viewer = new Recently(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecentlyBidFiles.json"),6);
    }

    /// <summary>
    /// 最近打开记录
    /// </summary>
    public class Recently
    {
        private string LogFile = "";
        private int MaxCount = 6;
        /// <summary>
        /// logfile is the JSON file that holds the list, and max is the number of entries kept.
        /// </summary>
        public Recently(string logfile,int max=6)
        {
            LogFile = logfile;
            MaxCount = max;
        }

        /// <summary>
        /// 添加一条最近打开的文件记录
        /// </summary>
        /// <param name="file"></param>
        public void AddRecently(string file)
        {
            if (string.IsNullOrEmpty(file)) return;
            var files = GetRecentlyFiles();
            // Removing an existing copy before inserting at the front moves the path to the top
            // and keeps entries unique. For example, with a cap of 6 and six stored paths, adding
            // a new one makes seven, and the loop drops index 6, the oldest.
            if (files.Contains(file)) files.Remove(file);
            files.Insert(0, file);
            while (files.Count > MaxCount)
            {
                files.RemoveAt(MaxCount);
            }

            // The file is overwritten as a whole. Write errors are not caught here, so they reach
            // the caller.
            File.WriteAllText(LogFile, JsonHelper.SerializeObject(files));

        }

        /// <summary>
        /// 移除记录
        /// </summary>
        /// <param name="file"></param>
        public void RemoveRecently(string file)
        {
            if (string.IsNullOrEmpty(file)) return;
            var files = GetRecentlyFiles();
            if (files.Contains(file)) files.Remove(file);
            // The file is rewritten even when the path was not in the list.
            File.WriteAllText(LogFile, JsonHelper.SerializeObject(files));
        }

        /// <summary>
        /// Returns the stored paths in order, skipping files that no longer exist, at most MaxCount
        /// of them. A missing log file gives an empty list.
        /// </summary>
        public List<string> GetRecentlyFiles()
        {
            List<string> tmp = new List<string>();
            List<string> result = new List<string>();
            if (File.Exists(LogFile))
            {
                try
                {
                    tmp = JsonHelper.DeserializeObject<List<string>>(File.ReadAllText(LogFile));
                    foreach (var item in tmp)
                    {
                        // Skipped entries disappear from disk at the next Add or Remove, because
                        // those methods rewrite the file from this filtered list.
                        if (File.Exists(item.ToString())) result.Add(item);
                    }
                    if(result != null && result.Count > MaxCount)
                    {
                        result.RemoveRange(MaxCount, result.Count - MaxCount);
                    }
                }
                catch (Exception ex)
                {
                    // A read or parse failure is logged, and the method returns whatever was
                    // collected before the failure, which is empty when parsing fails.
                    ServiceManager.LoggerFacade.Error("最近打开记录",ex);
                }
            }


            return result;
        }
    }
}
