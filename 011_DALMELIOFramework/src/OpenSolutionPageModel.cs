/*
 * Backs the open-solution page: it remembers the work pad current at construction, lists recent
 * solutions sharing the current solution's extension, and opens a file by starting a new copy of
 * the running executable with that path. The dialog route and the recent-list route both end in
 * OpenSolution, which restores the remembered work pad afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALMELIO.Framework
{
    public class OpenSolutionPageModel
    {
        public OpenSolutionPageModel()
        {
            FromWindow = ServiceManager.WorkBenchService.WorkPad;
            var ext = Path.GetExtension(ServiceManager.SlnService.CurrentSln.FullName);
            // Example: for a current solution named x.abc, ext is .abc and only recent entries
            // ending in .abc are kept.
            this.RecentlyUsedSlns = RecentlyLogHelper.Solution.GetRecentlyFiles().Where(p => p.EndsWith(ext)).ToList();
        }
        public List<string> RecentlyUsedSlns { get; set; }
        public RelayCommand OpenCommand
        {
            get
            {
                // A new command is created on every read of this property.
                return new RelayCommand(this.OpenHandler);
            }
        }
        System.Windows.Controls.UserControl FromWindow;
        private void OpenHandler(object sender)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog { Filter = $"GEB7工程|*{Path.GetExtension(ServiceManager.SlnService.CurrentSln.FullName)}" };
                if (dlg.ShowDialog() == true)
                {
                    OpenSolution(dlg.FileName);
                }
            }
            catch (Exception ex) { ServiceManager.LoggerFacade.Error(ex); }
        }
        public void OpenSolution(string file)
        {
            try
            {
                // Quoting the path keeps one with spaces as a single argument.
                var process = new System.Diagnostics.Process { StartInfo = { FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{System.Diagnostics.Process.GetCurrentProcess().ProcessName}.exe"), Arguments = $"\"{file}\"" } };
                process.Start();
            }
            finally
            {
                // Runs even if Start throws, so the work pad is restored before the exception
                // reaches the logging callers.
                ServiceManager.WorkBenchService.WorkPad = FromWindow;
            }
        }
    }
}
