/*
 * Appends timestamped operation records for the open solution in the background and refreshes the
 * project's update mark after each record.
 */
using System;
using System.Threading;
using System.Windows;
using DALMELIO.Controls;
using Newtonsoft.Json;
using Unity;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 数据日志
        public static SlnLogger slnlogger { get; } = new SlnLogger();
        private static string OPERATOR = "";
        public static void LogOperation(string mark)
        {
            // Nothing is recorded on the viewer platform, or before the current solution has
            // loaded.
            if (ESort == ESolutionSort.标书查看) return;
            if (!SlnService.CurrentSln.IsLoaded) return;
            GTasker.Run(() =>
            {
                // The operator text is built once, the first time; the task polls every 30 ms
                // until both Region and Hardware are set.
                if (string.IsNullOrEmpty(OPERATOR))
                {
                    while (Region == null || Hardware == null) Thread.Sleep(30);
                    OPERATOR = $"{Region.专业标识}@{Region.当前版本} [{Hardware.AppId} & {Hardware.计算机名称} & {Hardware.硬盘硬件编码} & {Hardware.MAC地址}]";
                }
                var record = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}：{mark} By {OPERATOR}";
                slnlogger.WriteLine(record);
                // The mark is recalculated from the logger after every written line.
                SlnService.CurrentSln.Project.UpdateMark = slnlogger.CalcMark();
            });
        }
        #endregion
    }
}
