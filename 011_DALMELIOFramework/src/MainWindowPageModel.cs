/*
 * View model behind the main window. It holds the window title, the page shown in the main area,
 * the title-bar popup and visibility flags, and the RelayCommands those title-bar items bind to.
 * Every property setter skips an equal value and otherwise raises PropertyChanged, so bindings
 * refresh only on real changes. The constructor puts a waiting page in the main area and builds
 * all the commands. Most commands log their action through ServiceManager.GuxLogFrameworkAction
 * and send any exception to ServiceManager.LogAndShow. New and Open start another instance of the
 * current executable instead of replacing the loaded solution, and LoadRegion fills the contact
 * and help-document fields from a region's settings.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Hprose.RPC;
using MahApps.Metro;
using DALMELIO.GuxAdapter;
using HproseRPC;
using Microsoft.Win32;

namespace DALMELIO.Framework
{
    public class MainWindowPageModel : NotifyModel
    {
        /// <summary>
        /// Backing fields for the notifying properties below; DebuggerBrowsable Never hides them so
        /// only the properties show in the debugger. The Visibility fields that have initializers
        /// start Collapsed, so the QQ, help, telephone and robot items stay hidden until LoadRegion
        /// shows them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string uy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string uz;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Controls.UserControl va;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vb;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool vc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand ve;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vf;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vg;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vh;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Visibility vi;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vj;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool vk;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vl;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Visibility vm = System.Windows.Visibility.Collapsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Visibility vn = System.Windows.Visibility.Collapsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Visibility vo = System.Windows.Visibility.Collapsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Visibility vp = System.Windows.Visibility.Collapsed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vq;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vu;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand vv;
        /// <summary>
        /// Holds the robot browser window opened by GRobotClickHandler; nothing clears it when that
        /// window closes, which is why the handler checks IsVisible and not just null.
        /// </summary>
        private System.Windows.Window pageRobot;
        public string Title
        {
            get => uy;
            set
            {
                var a = this;
                // Ordinal comparison decides what counts as a change: setting "Abc" over "abc"
                // raises PropertyChanged, while setting identical text again does nothing; the
                // other string properties follow the same rule.
                if (string.Equals(uy, value, StringComparison.Ordinal)) return;
                uy = value;
                a.RaisePropertyChanged("Title");
            }
        }
        [Obsolete("已废弃，恒定空值，下版本将删除，请勿使用")]
        public string StartFile
        {
            // Nothing in this class assigns StartFile; it keeps the same skip-equal-then-raise
            // pattern.
            get => uz;
            set
            {
                var a = this;
                if (string.Equals(uz, value, StringComparison.Ordinal)) return;
                uz = value;
                a.RaisePropertyChanged("StartFile");
            }
        }
        public System.Windows.Controls.UserControl MainPad
        {
            get => va;
            set
            {
                var a = this;
                // The static object.Equals is null-safe: two nulls count as equal and raise
                // nothing, and for controls and commands it compares references unless their type
                // overrides Equals.
                if (Equals(va, value)) return;
                va = value;
                a.RaisePropertyChanged("MainPad");
            }
        }
        public RelayCommand LogoClickHandler
        {
            get => vb;
            set
            {
                var a = this;
                if (Equals(vb, value)) return;
                vb = value;
                a.RaisePropertyChanged("LogoClickHandler");
            }
        }
        public bool IsLogoMenuPopup
        {
            // Within this class only LogoClickHandler writes this, and only ever sets it to true.
            get => vc;
            set
            {
                var a = this;
                if (vc == value) return;
                vc = value;
                a.RaisePropertyChanged("IsLogoMenuPopup");
            }
        }
        public RelayCommand NewHandler
        {
            get => vd;
            set
            {
                var a = this;
                if (Equals(vd, value)) return;
                vd = value;
                a.RaisePropertyChanged("NewHandler");
            }
        }
        public RelayCommand OpenHandler
        {
            get => ve;
            set
            {
                var a = this;
                if (Equals(ve, value)) return;
                ve = value;
                a.RaisePropertyChanged("OpenHandler");
            }
        }
        public RelayCommand SaveHandler
        {
            get => vf;
            set
            {
                var a = this;
                if (Equals(vf, value)) return;
                vf = value;
                a.RaisePropertyChanged("SaveHandler");
            }
        }
        public RelayCommand SaveAsHandler
        {
            get => vg;
            set
            {
                var a = this;
                if (Equals(vg, value)) return;
                vg = value;
                a.RaisePropertyChanged("SaveAsHandler");
            }
        }
        public RelayCommand SystemSetHandler
        {
            get => vh;
            set
            {
                var a = this;
                if (Equals(vh, value)) return;
                vh = value;
                a.RaisePropertyChanged("SystemSetHandler");
            }
        }
        public System.Windows.Visibility DebugVisible
        {
            // Assigned once in the constructor from ServiceManager.IsDebug.
            get => vi;
            set
            {
                var a = this;
                if (vi == value) return;
                vi = value;
                a.RaisePropertyChanged("DebugVisible");
            }
        }
        public RelayCommand DebugClickHandler
        {
            get => vj;
            set
            {
                var a = this;
                if (Equals(vj, value)) return;
                vj = value;
                a.RaisePropertyChanged("DebugClickHandler");
            }
        }
        public bool IsDebugMenuPopup
        {
            get => vk;
            set
            {
                var a = this;
                if (vk == value) return;
                vk = value;
                a.RaisePropertyChanged("IsDebugMenuPopup");
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<NavTool> DebugTools
        {
            // There is no backing field: reads and writes go straight to
            // ServiceManager.WorkBenchService.DebugTools, so a collection replaced there directly
            // raises no change on this model.
            get
            {
                return ServiceManager.WorkBenchService.DebugTools;
            }
            set
            {
                var a = this;
                // ObservableCollection does not override Equals, so this compares references and
                // ignores assigning the same instance again.
                if (Equals(DebugTools, value)) return;
                ServiceManager.WorkBenchService.DebugTools = value;
                a.RaisePropertyChanged("DebugTools");
            }
        }
        public RelayCommand DebugToolCommand
        {
            get => vl;
            set
            {
                var a = this;
                if (Equals(vl, value)) return;
                vl = value;
                a.RaisePropertyChanged("DebugToolCommand");
            }
        }
        public System.Windows.Visibility QQVisible
        {
            get => vm;
            set
            {
                var a = this;
                if (vm == value) return;
                vm = value;
                a.RaisePropertyChanged("QQVisible");
            }
        }
        public System.Windows.Visibility HelpDocVisible
        {
            get => vn;
            set
            {
                var a = this;
                if (vn == value) return;
                vn = value;
                a.RaisePropertyChanged("HelpDocVisible");
            }
        }
        public System.Windows.Visibility TelephoneVisible
        {
            get => vo;
            set
            {
                var a = this;
                if (vo == value) return;
                vo = value;
                a.RaisePropertyChanged("TelephoneVisible");
            }
        }
        public System.Windows.Visibility RobotVisible
        {
            get => vp;
            set
            {
                var a = this;
                if (vp == value) return;
                vp = value;
                a.RaisePropertyChanged("RobotVisible");
            }
        }
        public string QQ
        {
            get => vq;
            set
            {
                var a = this;
                if (string.Equals(vq, value, StringComparison.Ordinal)) return;
                vq = value;
                a.RaisePropertyChanged("QQ");
            }
        }
        /// <summary>
        /// Private: set only by LoadRegion to the path of an existing help file, and read by
        /// HelpDocClickHandler.
        /// </summary>
        string HelpDoc
        {
            get => vr;
            set
            {
                var a = this;
                if (string.Equals(vr, value, StringComparison.Ordinal)) return;
                vr = value;
                a.RaisePropertyChanged("HelpDoc");
            }
        }
        public string Telephone
        {
            get => vs;
            set
            {
                var a = this;
                if (string.Equals(vs, value, StringComparison.Ordinal)) return;
                vs = value;
                a.RaisePropertyChanged("Telephone");
            }
        }
        public RelayCommand HelpDocClickHandler
        {
            get => vt;
            set
            {
                var a = this;
                if (Equals(vt, value)) return;
                vt = value;
                a.RaisePropertyChanged("HelpDocClickHandler");
            }
        }
        public RelayCommand GRobotClickHandler
        {
            get => vu;
            set
            {
                var a = this;
                if (Equals(vu, value)) return;
                vu = value;
                a.RaisePropertyChanged("GRobotClickHandler");
            }
        }
        public RelayCommand InstallVersionClickHandler
        {
            get => vv;
            set
            {
                var a = this;
                if (Equals(vv, value)) return;
                vv = value;
                a.RaisePropertyChanged("InstallVersionClickHandler");
            }
        }
        public MainWindowPageModel()
        {
            // The main area shows the waiting page until MainPad is replaced.
            MainPad = new InitWaitingPage();
            LogoClickHandler = new RelayCommand((object sender) =>
            {
                // The logo menu opens only after WorkBenchService reports IsInit; clicks before
                // that do nothing.
                if (ServiceManager.WorkBenchService.IsInit)
                    IsLogoMenuPopup = true;
            }
            );
            NewHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    // Logging happens before the update check, so a blocked attempt is still
                    // recorded.
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_左上角_新建);
                    // While Updater.IsUpdated is true, the G7Exception is caught below and shown
                    // through LogAndShow, and no process starts.
                    if (ServiceManager.Updater.IsUpdated)
                        throw new G7Exception("请重启软件更新版本！");
                    var a = new System.Diagnostics.Process();
                    // Starts another copy of the running program from the application's base
                    // directory, passing -new on the command line. For a process named Foo the
                    // path is BaseDirectory\Foo.exe. This instance and its solution stay as they
                    // are.
                    a.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}.exe", System.Diagnostics.Process.GetCurrentProcess().ProcessName));
                    a.StartInfo.Arguments = "-new";
                    a.Start();
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
            OpenHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_左上角_打开);
                    if (ServiceManager.Updater.IsUpdated)
                        throw new G7Exception("请重启软件更新版本！");
                    // The filter lists only files with the current solution's extension: a
                    // CurrentSln.FullName of D:\work\a.xyz gives GEB7工程|*.xyz.
                    OpenFileDialog a = new OpenFileDialog() { Filter = string.Format("GEB7工程|*{0}", Path.GetExtension(ServiceManager.SlnService.CurrentSln.FullName)) };
                    bool? d = a.ShowDialog();
                    // A null or false dialog result both mean the user cancelled, and nothing
                    // happens.
                    if (d ?? false)
                    {
                        var b = new System.Diagnostics.Process();
                        b.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}.exe", System.Diagnostics.Process.GetCurrentProcess().ProcessName));
                        // Quoting keeps a path with spaces as one argument; the file opens in the
                        // new process, not in this one.
                        b.StartInfo.Arguments = string.Format("\"{0}\"", a.FileName);
                        b.Start();
                    }
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
            SaveHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_左上角_保存);
                    // The save runs inside a ProgressBarTasker titled 保存工程 with ConsumingTime 20.
                    // The inner try/catch handles failures of SaveSln inside the delegate given to
                    // StartAsync, while the outer one covers logging and starting the tasker.
                    ProgressBarTasker c = new ProgressBarTasker("保存工程")
                    {
                        ConsumingTime = 20
                    };
                    c.StartAsync(() =>
                    {
                        try
                        {
                            ServiceManager.SlnService.SaveSln();
                            // Success is reported only after SaveSln returns without throwing.
                            GMessageHelper.ShowSuccessInfo("保存成功！");
                        }
                        catch (Exception e)
                        {
                            ServiceManager.LogAndShow(e);
                        }
                    });
                }
                catch (Exception d)
                {
                    ServiceManager.LogAndShow(d);
                }
            }, () => ServiceManager.SlnService.CurrentSln.IsLoaded);
            SaveAsHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_左上角_另存为);
                    // The current solution's extension drives the filter, and its folder sets the
                    // dialog's starting directory.
                    var a = System.IO.Path.GetExtension(ServiceManager.SlnService.CurrentSln.FullName);
                    SaveFileDialog dlg = new SaveFileDialog
                    {
                        Filter = string.Format("GEB7工程|*{0}", a),
                        InitialDirectory = System.IO.Path.GetDirectoryName(ServiceManager.SlnService.CurrentSln.FullName)
                    };
                    bool? b = dlg.ShowDialog();
                    // Choosing the file that is already open is skipped; this is an exact string
                    // match, so the same path written with different case still proceeds.
                    if ((b ?? false) && ServiceManager.SlnService.CurrentSln.FullName != dlg.FileName)
                    {
                        ProgressBarTasker c = new ProgressBarTasker("保存工程")
                        {
                            ConsumingTime = 20
                        };
                        c.StartAsync(() =>
                        {
                            try
                            {
                                // Saving first makes the copy hold the latest state, and overwrite
                                // true replaces an existing target. CurrentSln keeps its original
                                // FullName, so later saves go to the original file, not the copy.
                                ServiceManager.SlnService.SaveSln();
                                File.Copy(ServiceManager.SlnService.CurrentSln.FullName, dlg.FileName, true);
                                GMessageHelper.ShowSuccessInfo("保存成功！");
                            }
                            catch (Exception e)
                            {
                                ServiceManager.LogAndShow(e);
                            }
                        });
                    }
                }
                catch (Exception d)
                {
                    ServiceManager.LogAndShow(d);
                }
            }, () => ServiceManager.SlnService.CurrentSln.IsLoaded);
            SystemSetHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_左上角_软件设置);
                    // Each click shows a window built by ServiceManager.CreateWindow from a new
                    // SystemSettingPageModel, through GMessageHelper.ShowDialogWithBg.
                    GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new SystemSettingPageModel()));
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            }, () => ServiceManager.SlnService.CurrentSln.IsLoaded);
            // Debug menu visibility is fixed here; a later change of ServiceManager.IsDebug does
            // not update it.
            DebugVisible = ServiceManager.IsDebug ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            DebugClickHandler = new RelayCommand((object sender) =>
            {
                // Like the logo menu, the debug menu opens only once WorkBenchService.IsInit is
                // true.
                if (ServiceManager.WorkBenchService.IsInit)
                    IsDebugMenuPopup = true;
            }
            );
            DebugToolCommand = new RelayCommand((object sender) =>
            {
                try
                {
                    // The command parameter is expected to be the clicked NavTool; if it is
                    // anything else, a is null and the next access throws, which the catch reports
                    // through LogAndShow.
                    NavTool a = sender as NavTool;
                    if (a.Command != null)
                    {
                        ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_右侧_调试菜单, new Dictionary<string, string>
                        {
                            {"调试菜单",a.Header},
                        });
                        // The tool's Header is logged under the 调试菜单 key, and then the tool's own
                        // Command delegate runs with the tool as its argument.
                        a.Command(a);
                    }
                    else
                        throw new Exception(string.Format("{0}未设置Command处理命令", a.Header));
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
            GRobotClickHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    // The address is read from ServiceManager.Region at click time, not from the
                    // region last passed to LoadRegion.
                    var a = ServiceManager.Region.广小二地址;
                    // The click is logged before the empty check, so an unconfigured address is
                    // still recorded before the G7Exception.
                    ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_右侧_广小二, new Dictionary<string, string>
                    {
                        {"广小二地址",a},
                    });
                    if (string.IsNullOrEmpty(a))
                        throw new G7Exception("广小二地址配置不能为空");
                    // At most one robot window is kept: a visible one is brought to the front and
                    // no new one is created.
                    if (pageRobot != null && pageRobot.IsVisible)
                    {
                        pageRobot.Activate();
                        return;
                    }
                    // A window that exists but is not visible is closed before a new one replaces
                    // it; on the first click pageRobot is null and the null-conditional skips the
                    // call.
                    pageRobot?.Close();
                    // The new window gets a fresh RobotBrowserPageModel with the address and the
                    // caption 在线客服, and Show opens it without blocking.
                    pageRobot = new RobotBrowser() { DataContext = new RobotBrowserPageModel(a, "在线客服") };
                    pageRobot.Show();
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            }, () => true, 0);
            HelpDocClickHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    // Does nothing unless LoadRegion found a help file and that file still exists
                    // at click time; only then is the action logged.
                    if (!string.IsNullOrEmpty(HelpDoc) && File.Exists(HelpDoc))
                    {
                        ServiceManager.GuxLogFrameworkAction(FnSort.标题栏_右侧_帮助文档);
                        // Process.Start receives the document path itself; any failure to start it
                        // is caught and shown.
                        System.Diagnostics.Process.Start(HelpDoc);
                    }
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
            InstallVersionClickHandler = new RelayCommand((object sender) =>
            {
                try
                {
                    // Shows a window for a new InstallVersionPageModel; unlike the other title-bar
                    // commands this one logs no action.
                    GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new InstallVersionPageModel()));
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
        }
        /// <summary>
        /// The robot item follows 广小二地址 both ways, but QQ, telephone and help document are only
        /// ever switched to Visible here, so a later call with empty values leaves the earlier
        /// values and visibility in place.
        /// </summary>
        public void LoadRegion(GRegion region)
        {
            RobotVisible = string.IsNullOrEmpty(region.广小二地址) ? Visibility.Collapsed : Visibility.Visible;
            // QQ and Telephone are copied only when non-empty, and each one's visibility is
            // switched on together with its value.
            if (!string.IsNullOrEmpty(region.联系QQ))
            {
                QQ = region.联系QQ;
                QQVisible = System.Windows.Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(region.联系电话))
            {
                Telephone = region.联系电话;
                TelephoneVisible = System.Windows.Visibility.Visible;
            }
            // The help document is looked up next to ServiceManager.Region.模块, not the region
            // argument. For 模块 C:\m\abc.dll the candidates are C:\m\abc.pdf, then abc.doc, then
            // abc.docx, and the first file that exists wins. A null 模块 gives a null path, which
            // the checks skip.
            var a = System.IO.Path.ChangeExtension(ServiceManager.Region.模块, ".pdf");
            if (!string.IsNullOrEmpty(a) && File.Exists(a))
            {
                HelpDoc = a;
                HelpDocVisible = System.Windows.Visibility.Visible;
            }
            else
            {
                // Second choice, tried only when no PDF exists.
                a = System.IO.Path.ChangeExtension(ServiceManager.Region.模块, ".doc");
                if (!string.IsNullOrEmpty(a) && File.Exists(a))
                {
                    HelpDoc = a;
                    HelpDocVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Last choice; if none of the three exists, HelpDoc and HelpDocVisible are
                    // left unchanged.
                    a = System.IO.Path.ChangeExtension(ServiceManager.Region.模块, ".docx");
                    if (!string.IsNullOrEmpty(a) && File.Exists(a))
                    {
                        HelpDoc = a;
                        HelpDocVisible = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
    }
}
