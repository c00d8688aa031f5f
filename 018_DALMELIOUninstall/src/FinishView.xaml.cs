/*
 * Final uninstall step. RootViewModel hands it the package tree and a registry display name, and
 * loading the control starts a BackgroundWorker that does the removal off the UI thread. The
 * worker deletes the JSON files of checked packages. Only when every top-level package is fully
 * checked does it also run uninstallers, move its own files to temp and delete the install folder.
 * The completion handler swaps the progress bar for the message and OK button and stores the
 * outcome in RootViewModel.IsUninstall for App_Exit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using System.ComponentModel;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 安装完成视图
    /// </summary>
    public partial class FinishView : UserControl
    {
        /// <summary>
        /// Holds the registry DisplayName passed in ("DALMELIO.招标" or "DALMELIO.投标"), not the
        /// GZB/GTB value kept in RootViewModel.SlnType.
        /// </summary>
        string SlnType = "";
        ObservableCollection<SelecterNavItem> Pkgs;
        public FinishView(ObservableCollection<SelecterNavItem> pkgs, string type)
        {
            this.InitializeComponent();
            this.Pkgs = pkgs;
            this.SlnType = type;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Climbs VisualTreeHelper parents to the topmost element and closes it as the hosting
            // Window.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (VisualTreeHelper.GetParent(parent) != null)
            {
                parent = VisualTreeHelper.GetParent(parent);
            };
            (parent as Window).Close();
        }

        private static BackgroundWorker backgroundWorker = null;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Created and started on the UI thread, so ProgressChanged and RunWorkerCompleted run
            // back on that thread.
            backgroundWorker = new BackgroundWorker();

            // this allows our worker to report progress during work
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            // what to do in the background thread
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);

            // what to do when progress changed (update the progress bar for example)
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);

            // what to do when worker completes its task (notify the user)
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            backgroundWorkerDownloader_RunWorkerCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            backgroundWorker.ReportProgress(10);

            // 清除所有的文件
            bool IsAll = true;
            // Example with 3 packages: the reports are 10, 20 and 30 (integer division,
            // 10+2*30/3). The loop never reaches 40 on its own; the fixed 40 follows it.
            for (int i = 0; i < this.Pkgs.Count; i++)
            {
                // A partial (null) check counts as not complete, though that item's checked
                // children are still deleted. With only the fallback 全部 item, which RootViewModel
                // creates checked, IsAll stays true.
                if (this.Pkgs[i].IsChecked != true) IsAll = false;
                DeleteItems(this.Pkgs[i]);
                backgroundWorker.ReportProgress(10+(i*30/this.Pkgs.Count));
            }

            // The static flag is written here and again in the completion handler, and App_Exit
            // reads it.
            IsUninstallAll = IsAll;
            RootViewModel.IsUninstall = IsUninstallAll;

            backgroundWorker.ReportProgress(40);

            // 清除根目录安装文件
            if (IsAll)
            {
                // 卸载
                try
                {
                    // Only the top level of the install folder is scanned. Each unins*.exe found
                    // is run silently, and each one is awaited before the next starts.
                    var files = System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
                    foreach( var f in files)
                    {
                        if(f.EndsWith(".exe") && System.IO.Path.GetFileName(f).StartsWith("unins"))
                        {
                            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                            info.FileName = f;
                            info.Arguments = "/SILENT /VERYSILENT";
                            info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                            System.Diagnostics.Process p = System.Diagnostics.Process.Start(info);
                            if (p != null)
                            {
                                p.WaitForExit();
                            }
                        }
                    }

                    backgroundWorker.ReportProgress(70);

                    // "DALMELIO.招标" selects GZB; any other type selects GTB. If the Package Cache
                    // folder is missing, GetFiles throws. The finally still runs, and the worker
                    // completes with the error.
                    var prefix = SlnType == "DALMELIO.招标" ? "GZB" : "GTB";
                    var file = System.IO.Directory.GetFiles("C:\\ProgramData\\Package Cache", string.Format("{0}.*.exe", prefix), System.IO.SearchOption.AllDirectories);
                    foreach (var f in file)
                    {
                        if (System.IO.File.Exists(f))
                        {
                            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                            info.FileName = f;
                            info.Arguments = "/uninstall /quiet";
                            info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                            System.Diagnostics.Process p = System.Diagnostics.Process.Start(info);
                            if (p != null)
                            {
                                p.WaitForExit();
                            }
                        }
                    }

                    // Scans the 32-bit uninstall registry view for entries whose DisplayName
                    // equals SlnType exactly. It runs each matching BundleCachePath with
                    // /uninstall /quiet.
                    var uninstallKeyPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
                    var uninstallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallKeyPath);
                    var dispalynames = uninstallKey.GetSubKeyNames();
                    foreach(var keyname in dispalynames )
                    {
                        var skeyPath = string.Format(@"{0}\{1}", uninstallKeyPath, keyname);

                        var skey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(skeyPath);
                        if(null!= skey && null!= skey.GetValue("DisplayName") && skey.GetValue("DisplayName").ToString() == SlnType)
                        {
                            // 识别到指定软件
                            var f = skey.GetValue("BundleCachePath") == null ? "" : skey.GetValue("BundleCachePath").ToString();
                            // An entry with no BundleCachePath, or one whose file is gone, is
                            // skipped.
                            if (!string.IsNullOrEmpty(f) && System.IO.File.Exists(f))
                            {
                                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                                info.FileName = f;
                                info.Arguments = "/uninstall /quiet";
                                info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                System.Diagnostics.Process p = System.Diagnostics.Process.Start(info);
                                if (p != null)
                                {
                                    p.WaitForExit();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when an uninstaller step above threw, so the folder removal is
                    // still attempted.
                    var rootpath = AppDomain.CurrentDomain.BaseDirectory;
                    // GetTempFileName creates an empty file. FileMove deletes it and then moves
                    // the file onto that name, retrying up to five times.
                    GFileHelper.FileMove(System.IO.Path.Combine(rootpath, "DALMELIO.Uninstall.exe"), System.IO.Path.GetTempFileName());
                    GFileHelper.FileMove(System.IO.Path.Combine(rootpath, "Newtonsoft.Json.dll"), System.IO.Path.GetTempFileName());
                    GFileHelper.FileMove(System.IO.Path.Combine(rootpath, "DALMELIO.Framework.dll"), System.IO.Path.GetTempFileName());
                    // Removes what remains recursively. If something is still locked after the
                    // last retry, it throws and the worker completes with that error.
                    GFileHelper.DirectoryDelete(AppDomain.CurrentDomain.BaseDirectory);
                }
            }

            // 通知系统刷新图标
            WinAPIHelper.SHChangeNotify(134217728/*SHCNE_ASSOCCHANGED*/, 8192/*SHCNF_FLUSH*/, IntPtr.Zero, IntPtr.Zero);
            backgroundWorker.ReportProgress(100);
        }

        /// <summary>
        /// A fully checked item that has Paths has those files deleted and is not descended.
        /// Unchecked items are skipped. Any other item with children is recursed. Example: a
        /// checked region with no Paths recurses to its trade, then to the leaf, whose JSON files
        /// are deleted.
        /// </summary>
        private void DeleteItems(SelecterNavItem item)
        {
            // 如果是叶子节点，就删除，如果不是叶子节点，就递归
            if (item.IsChecked == true && null!= item.Paths && item.Paths.Count > 0)
            {
                foreach(var p in item.Paths)
                {
                    System.IO.File.Delete(p);
                }
            }else if(item.IsChecked != false && null!=item.Items)
            {
                foreach (var i in item.Items)
                {
                    DeleteItems(i);
                }
            }
        }

        /// <summary>
        /// 卸载完成后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerDownloader_RunWorkerCompleted(
        object sender, RunWorkerCompletedEventArgs e)
        {
            // Swaps the progress bar for the result text and OK button, then shows the worker's
            // error, if any.
            grdBar.Visibility = System.Windows.Visibility.Hidden;
            lbl_Text.Visibility = System.Windows.Visibility.Visible;
            btn_OK.Visibility = System.Windows.Visibility.Visible;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            RootViewModel.IsUninstall = IsUninstallAll;
        }

        /// <summary>
        /// 进度变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The percentage is converted to double because the progress bar's Value property is a
            // double.
            pbBar.Dispatcher.Invoke(new Action<DependencyProperty, object>(pbBar.SetValue), DispatcherPriority.Background, RangeBase.ValueProperty, e.ProgressPercentage * 1.0);
        }

        /// <summary>
        /// Stays false until the worker finishes its package loop.
        /// </summary>
        bool IsUninstallAll = false;
    }
}
