/*
 * Runs an installer bundle's custom bootstrapper application: Run sets up the shared model, sets
 * an engine path variable, starts detection, optionally shows the window and then blocks in a
 * dispatcher loop until the UI ends, after which it quits with the model's result. Plan and
 * PlanLayout are static entry points that record the chosen action on the shared Model and hand it
 * to the engine. Every engine callback override appends a timestamped entry to an in-memory list,
 * rewrites an optional log file from that list, and then calls the base handler. OnApplyComplete
 * reads that list to decide whether a failed apply ever reached execution.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using DALMELIO.WixBA.ViewModel;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Security.Policy;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;
using StartupEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.StartupEventArgs;

namespace DALMELIO.WixBA
{
    /// <summary>
    /// Static Model, View and Dispatcher are shared across the class, so only one instance's Run
    /// may populate them, and the static methods fail until Run has assigned Model and Dispatcher.
    /// </summary>
    public class WixBA : BootstrapperApplication
    {
        /// <summary>
        /// Assigned once in Run before detection starts; Plan, PlanLayout and Run's final Quit all
        /// read it.
        /// </summary>
        public static Model Model { get; private set; }

        /// <summary>
        /// Stays null unless the command's display level is Full or Passive, so code that touches
        /// View, such as the cancel branch in PlanLayout, depends on a window having been created.
        /// </summary>
        public static RootView View { get; private set; }

        /// <summary>
        /// Captured from the thread that runs Run, making that thread the UI thread; PlanLayout
        /// marshals its folder dialog onto it.
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Records the action on the model and starts engine planning; PlanLayout calls it once a
        /// target directory is known.
        /// </summary>
        public static void Plan(LaunchAction action)
        {
            // Stored before the engine call so the planned action is already on the model when
            // planning callbacks run.
            Model.PlannedAction = action;

            Model.Engine.Plan(Model.PlannedAction);
        }

        /// <summary>
        /// Chooses the layout directory and then plans. A directory from the command line is used
        /// directly; otherwise the current directory becomes the default, and only a Full display
        /// offers a folder browser. With any other display level and no directory given,
        /// LayoutDirectory is set here but Plan is not called.
        /// </summary>
        public static void PlanLayout()
        {
            // Null or empty both count as no directory supplied.
            if (String.IsNullOrEmpty(Model.Command.LayoutDirectory))
            {
                // Set before the dialog so it serves as the browser's starting path and stays as
                // the value if no dialog is shown.
                Model.LayoutDirectory = Directory.GetCurrentDirectory();

                // If the display is full then pop-up a folder browser for the administrator.
                if (Display.Full == Model.Command.Display)
                {
                    // Invoke runs the dialog synchronously on the thread captured in Run, so the
                    // caller is blocked until the user closes the browser, whatever thread
                    // PlanLayout was called from.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                        // Rooting at MyComputer lets the user pick any drive, while SelectedPath
                        // preselects the default directory.
                        folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                        folderDialog.SelectedPath = Model.LayoutDirectory;

                        // Only an OK result replaces the default path; any other result takes the
                        // else branch.
                        if (System.Windows.Forms.DialogResult.OK == folderDialog.ShowDialog())
                        {
                            Model.LayoutDirectory = folderDialog.SelectedPath;
                            // Runs on the UI thread inside the Invoke callback, so planning starts
                            // only after a folder is chosen.
                            Plan(Model.Command.Action);
                        }
                        else
                        {
                            // Cancelling the folder choice closes the main window without planning
                            // anything.
                            View.Close();
                        }
                    }));
                }
            }
            else
            {
                // A directory from the command line is taken as given, with no prompt, for every
                // display level.
                Model.LayoutDirectory = Model.Command.LayoutDirectory;
                Plan(Model.Command.Action);
            }
        }

        /// <summary>
        /// Order matters here: the log path, model and dispatcher are set up before detection and
        /// the window, and Dispatcher.Run blocks this thread until the UI shuts down, so Quit runs
        /// only afterwards.
        /// </summary>
        protected override void Run()
        {
            // Read first so the callbacks that follow can persist their entries; while it is empty
            // the entries accumulate in memory only.
            logpath = IniHelper.Get("logpath");

            this.Engine.Log(LogLevel.Verbose, "Running the WiX BA.");

            Model = new Model(this);
            // CurrentDispatcher returns the dispatcher for this thread, creating one if needed; it
            // must be captured before the view is built and before PlanLayout can use it.
            Dispatcher = Dispatcher.CurrentDispatcher;


            // Built whether or not a window will be shown, because its Welcome data context also
            // supplies the product name and version for the path below.
            RootViewModel rootViewModel = new RootViewModel();

            // The as-cast yields null when the context is not an InstallModel, in which case
            // UNINSTALLER_PATH is left unset.
            InstallModel installModel = rootViewModel.Welcome.DataContext as InstallModel;
            if (installModel != null)
            {
                // TrimEnd strips every trailing '7', not just one: "Foo7" and "Foo77" both become
                // "Foo".
                string productName = installModel.ProductName.TrimEnd('7');
                // TrimStart removes leading 'v' characters, so "v1.2.3" becomes "1.2.3".
                string productVersion = installModel.Version.TrimStart('v');
                // With the values above the variable becomes the common application data folder
                // followed by \Package Cache\, the engine's WixBundleProviderKey value, and then
                // \Foo.1.2.3.exe.
                this.Engine.StringVariables["UNINSTALLER_PATH"] = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\Package Cache\\{this.Engine.StringVariables["WixBundleProviderKey"]}\\{productName}.{productVersion}.exe";
            }
            

            // Force the detection to occur.
            this.Engine.Detect();

            // If the display is full or passive then create and show the user interface shell.
            if (Display.Full == Model.Command.Display || Display.Passive == Model.Command.Display)
            {
                this.Engine.Log(LogLevel.Verbose, "Creating a UI.");
                // The window receives the same RootViewModel used above for the product name, so
                // the welcome page and the path share one data context.
                WixBA.View = new RootView(rootViewModel);
                WixBA.View.Show();
            }

            // Blocks until the dispatcher is shut down; with no window created, something else on
            // this dispatcher must end the loop, or Quit is never reached.
            Dispatcher.Run();

            // Quit with the planned value from the last executed phase.
            this.Engine.Quit(Model.Result);
        }

        /// <summary>
        /// One entry per callback in the order they arrived; OnApplyComplete searches it, and the
        /// log file is always rewritten from the whole list.
        /// </summary>
        List<string> logs = new List<string>();
        /// <summary>
        /// Empty means no file is written; it keeps its initial empty value until Run reads the
        /// setting.
        /// </summary>
        string logpath = "";

        #region Event Handler

        /// <summary>
        /// Every callback below follows this shape: append the event name after a timestamp,
        /// rewrite the file when a path is set, then call the base method.
        /// </summary>
        protected override void OnApplyBegin(ApplyBeginEventArgs args)
        {
            // The format string ends in a colon, so the event name follows the timestamp directly;
            // OnApplyComplete relies on that suffix.
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnApplyBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                // WriteAllLines replaces the file's contents with every entry so far, so after
                // each event the file mirrors the in-memory list.
                File.WriteAllLines(logpath, logs);
            }
            // The base call raises the matching public event for any subscribers; dropping it
            // would silence them.
            base.OnApplyBegin(args);
        }

        /// <summary>
        /// If apply fails without execution ever starting, and the user did not cancel, the user
        /// is told to close antivirus software. Completion then carries on as normal.
        /// </summary>
        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {

            // Matches any entry ending ":OnExecuteBegin", such as
            // "...12:30:05.123:OnExecuteBegin". Only OnExecuteBegin appends that suffix, so the
            // test is true exactly when execution began at least once during this run.
            // 0x80070642 is the status the engine reports when the user cancels.
            if (!logs.Any(p => p.EndsWith(":OnExecuteBegin")) && args.Status < 0 && args.Status != unchecked((int)0x80070642))
            {
                System.Windows.MessageBox.Show("安装失败，请先退出杀毒软件并且确保拥有系统安装权限，再安装!");
            }


            // Logged on every completion, whether or not execution began.
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnApplyComplete");
            // Appended only after the check above, so this run's own entry can never affect the
            // search for the execution marker.
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            // The base call comes last, after the message box has been dismissed, so subscribers
            // to the completion event wait until the user closes the box.
            base.OnApplyComplete(args);
        }

        /// <summary>
        /// Logged like every other event; the phase count in args is not recorded in the entry.
        /// </summary>
        protected override void OnApplyPhaseCount(ApplyPhaseCountArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnApplyPhaseCount");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnApplyPhaseCount(args);
        }

        /// <summary>
        /// Begin, progress and complete entries for cache acquisition appear in the list in the
        /// order the engine raised them.
        /// </summary>
        protected override void OnCacheAcquireBegin(CacheAcquireBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheAcquireBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheAcquireBegin(args);
        }

        protected override void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheAcquireComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheAcquireComplete(args);
        }

        /// <summary>
        /// Progress callbacks can fire many times per package, and each one adds an entry and
        /// rewrites the whole file.
        /// </summary>
        protected override void OnCacheAcquireProgress(CacheAcquireProgressEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheAcquireProgress");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheAcquireProgress(args);
        }

        /// <summary>
        /// Only the event name and time are kept; package IDs and other arguments are not written
        /// to the list.
        /// </summary>
        protected override void OnCacheBegin(CacheBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheBegin(args);
        }

        protected override void OnCacheComplete(CacheCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheComplete(args);
        }

        protected override void OnCachePackageBegin(CachePackageBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCachePackageBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCachePackageBegin(args);
        }

        /// <summary>
        /// Logged after the package's caching finishes, whatever its result; the result in args is
        /// not recorded.
        /// </summary>
        protected override void OnCachePackageComplete(CachePackageCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCachePackageComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCachePackageComplete(args);
        }

        protected override void OnCacheVerifyBegin(CacheVerifyBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheVerifyBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheVerifyBegin(args);
        }

        /// <summary>
        /// Like every handler here, it leaves args unchanged, so the engine's default handling of
        /// verification continues through the base call.
        /// </summary>
        protected override void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnCacheVerifyComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnCacheVerifyComplete(args);
        }

        /// <summary>
        /// The first detection entry after Run calls Engine.Detect; the following detect entries
        /// show which packages and bundles the engine examined.
        /// </summary>
        protected override void OnDetectBegin(DetectBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectBegin(args);
        }

        protected override void OnDetectCompatiblePackage(DetectCompatiblePackageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectCompatiblePackage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectCompatiblePackage(args);
        }

        /// <summary>
        /// Marks the end of detection; the completion status in args is not recorded in the log.
        /// </summary>
        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectComplete(args);
        }

        protected override void OnDetectForwardCompatibleBundle(DetectForwardCompatibleBundleEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectForwardCompatibleBundle");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectForwardCompatibleBundle(args);
        }

        /// <summary>
        /// One entry per feature the engine reports, so bundles with many features produce many
        /// lines here.
        /// </summary>
        protected override void OnDetectMsiFeature(DetectMsiFeatureEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectMsiFeature");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectMsiFeature(args);
        }

        protected override void OnDetectPackageBegin(DetectPackageBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectPackageBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectPackageBegin(args);
        }

        protected override void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectPackageComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectPackageComplete(args);
        }

        protected override void OnDetectPriorBundle(DetectPriorBundleEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectPriorBundle");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectPriorBundle(args);
        }

        /// <summary>
        /// Entries for related bundles let the log show whether an earlier or later install of this
        /// bundle was found.
        /// </summary>
        protected override void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectRelatedBundle");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectRelatedBundle(args);
        }

        protected override void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectRelatedMsiPackage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectRelatedMsiPackage(args);
        }

        protected override void OnDetectTargetMsiPackage(DetectTargetMsiPackageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectTargetMsiPackage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectTargetMsiPackage(args);
        }

        protected override void OnDetectUpdate(DetectUpdateEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectUpdate");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectUpdate(args);
        }

        /// <summary>
        /// Update detection gets its own begin, result and complete entries, separate from the main
        /// detect sequence.
        /// </summary>
        protected override void OnDetectUpdateBegin(DetectUpdateBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectUpdateBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectUpdateBegin(args);
        }

        protected override void OnDetectUpdateComplete(DetectUpdateCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnDetectUpdateComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnDetectUpdateComplete(args);
        }

        /// <summary>
        /// Recorded before the base call, so the entry exists even when elevation later fails.
        /// </summary>
        protected override void OnElevate(ElevateEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnElevate");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnElevate(args);
        }

        /// <summary>
        /// Only the fact that an error occurred is logged; the error code and message in args are
        /// not written.
        /// </summary>
        protected override void OnError(ErrorEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnError");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnError(args);
        }

        /// <summary>
        /// The marker that OnApplyComplete searches for. If this entry is renamed or its format
        /// changes, every failed install counts as never having started and the message is shown.
        /// </summary>
        protected override void OnExecuteBegin(ExecuteBeginEventArgs args)
        {
            // The entry text must keep the exact suffix OnApplyComplete looks for.
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecuteBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecuteBegin(args);
        }

        /// <summary>
        /// Execution completion is logged but not searched for; only the begin marker decides the
        /// message in OnApplyComplete.
        /// </summary>
        protected override void OnExecuteComplete(ExecuteCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecuteComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecuteComplete(args);
        }

        protected override void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecuteFilesInUse");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecuteFilesInUse(args);
        }
        /// <summary>
        /// Each message from a running package adds an entry, so a single package can add many
        /// lines here.
        /// </summary>
        protected override void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecuteMsiMessage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecuteMsiMessage(args);
        }

        protected override void OnExecutePackageBegin(ExecutePackageBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecutePackageBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecutePackageBegin(args);
        }

        protected override void OnExecutePackageComplete(ExecutePackageCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecutePackageComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecutePackageComplete(args);
        }

        protected override void OnExecutePatchTarget(ExecutePatchTargetEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecutePatchTarget");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecutePatchTarget(args);
        }

        /// <summary>
        /// Fires repeatedly while packages run; each call adds an entry and rewrites the log file.
        /// </summary>
        protected override void OnExecuteProgress(ExecuteProgressEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnExecuteProgress");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnExecuteProgress(args);
        }

        protected override void OnLaunchApprovedExeBegin(LaunchApprovedExeBeginArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnLaunchApprovedExeBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnLaunchApprovedExeBegin(args);
        }

        protected override void OnLaunchApprovedExeComplete(LaunchApprovedExeCompleteArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnLaunchApprovedExeComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnLaunchApprovedExeComplete(args);
        }

        /// <summary>
        /// Follows a call to Plan, which sets the planned action on the model before the engine
        /// begins planning.
        /// </summary>
        protected override void OnPlanBegin(PlanBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanBegin(args);
        }

        protected override void OnPlanCompatiblePackage(PlanCompatiblePackageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanCompatiblePackage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanCompatiblePackage(args);
        }

        /// <summary>
        /// Logged before the base handler runs, so the entry is already in the list when any
        /// listener reacts to planning finishing.
        /// </summary>
        protected override void OnPlanComplete(PlanCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanComplete(args);
        }

        protected override void OnPlanMsiFeature(PlanMsiFeatureEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanMsiFeature");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanMsiFeature(args);
        }

        /// <summary>
        /// Begin and complete entries bracket each package's planning, making per-package planning
        /// visible in the log.
        /// </summary>
        protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanPackageBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanPackageBegin(args);
        }

        protected override void OnPlanPackageComplete(PlanPackageCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanPackageComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanPackageComplete(args);
        }

        protected override void OnPlanRelatedBundle(PlanRelatedBundleEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanRelatedBundle");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanRelatedBundle(args);
        }

        protected override void OnPlanTargetMsiPackage(PlanTargetMsiPackageEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnPlanTargetMsiPackage");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnPlanTargetMsiPackage(args);
        }

        /// <summary>
        /// Overall progress is logged with no percentage; only the event name and time are stored.
        /// </summary>
        protected override void OnProgress(ProgressEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnProgress");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnProgress(args);
        }

        /// <summary>
        /// Registration entries record when the bundle's registration step started and ended.
        /// </summary>
        protected override void OnRegisterBegin(RegisterBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnRegisterBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnRegisterBegin(args);
        }

        protected override void OnRegisterComplete(RegisterCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnRegisterComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnRegisterComplete(args);
        }

        /// <summary>
        /// Logged before the base handler handles the source request, so the entry appears even if
        /// resolving the source fails.
        /// </summary>
        protected override void OnResolveSource(ResolveSourceEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnResolveSource");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnResolveSource(args);
        }

        /// <summary>
        /// A restart request is recorded only by name; whether a restart is actually needed is not
        /// logged.
        /// </summary>
        protected override void OnRestartRequired(RestartRequiredEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnRestartRequired");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnRestartRequired(args);
        }

        /// <summary>
        /// Still writes to the file if a path was set, so the shutdown entry is kept on disk.
        /// </summary>
        protected override void OnShutdown(ShutdownEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnShutdown");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnShutdown(args);
        }

        /// <summary>
        /// Logged like any other event; the file is written only if logpath has already been set by
        /// this point.
        /// </summary>
        protected override void OnStartup(StartupEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnStartup");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnStartup(args);
        }

        /// <summary>
        /// Records that a system shutdown notification arrived; the base call keeps the default
        /// handling in place.
        /// </summary>
        protected override void OnSystemShutdown(SystemShutdownEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnSystemShutdown");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnSystemShutdown(args);
        }

        protected override void OnUnregisterBegin(UnregisterBeginEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnUnregisterBegin");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnUnregisterBegin(args);
        }

        /// <summary>
        /// The last handler in the class; unregister begin and complete bracket removal of the
        /// bundle's registration, with nothing recorded beyond the event name and time.
        /// </summary>
        protected override void OnUnregisterComplete(UnregisterCompleteEventArgs args)
        {
            logs.Add($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:")}OnUnregisterComplete");
            if (!string.IsNullOrEmpty(logpath))
            {
                File.WriteAllLines(logpath, logs);
            }
            base.OnUnregisterComplete(args);
        }

        #endregion
    }
}
