/*
 * View model for the main page, holding the save, reminder-save and ignore commands, plus two
 * background loops that the constructor starts. The first loop saves the open solution on its own
 * once AUTO_SAVE_SPAN minutes have passed since CurrentSln.LastSavedDt, and reports simulated
 * progress through AutoSavePercent and IsShowSaveProgress. The second loop keeps recomputing
 * IsPopup from the same LastSavedDt, so the reminder's buttons (SaveHandlerByPilot and
 * CancelHandler) end up clearing it. Both loops, and both save commands, wait while the solution
 * is not yet loaded.
 */
using System;
using System.Threading;
using System.Windows;

namespace DALMELIO.Framework
{
    public class MainPageModel : BaseMainPadModel
    {
        /// <summary>
        /// Each command and value property below raises PropertyChanged only when the new value
        /// differs from the stored one.
        /// </summary>
        private RelayCommand _saveHandler;
        public RelayCommand SaveHandler
        {
            get { return _saveHandler; }
            set
            {
                if (Equals(_saveHandler, value)) return;
                _saveHandler = value;
                RaisePropertyChanged(() => SaveHandler);
            }
        }
        private RelayCommand _saveHandlerByPilot;
        public RelayCommand SaveHandlerByPilot
        {
            get { return _saveHandlerByPilot; }
            set
            {
                if (Equals(_saveHandlerByPilot, value)) return;
                _saveHandlerByPilot = value;
                RaisePropertyChanged(() => SaveHandlerByPilot);
            }
        }
        private RelayCommand _cancelHandler;
        public RelayCommand CancelHandler
        {
            get { return _cancelHandler; }
            set
            {
                if (Equals(_cancelHandler, value)) return;
                _cancelHandler = value;
                RaisePropertyChanged(() => CancelHandler);
            }
        }

        private bool _autoSaveDisabled;

        public bool AutoSaveDisabled
        {
            get { return _autoSaveDisabled; }
            set
            {
                if (_autoSaveDisabled == value) return;
                _autoSaveDisabled = value;
                RaisePropertyChanged(() => AutoSaveDisabled);
            }
        }

        /// <summary>
        /// Default captions for the reminder's save and ignore buttons.
        /// </summary>
        private string _btnOKText = "马上保存";
        public string btnOKText
        {
            get { return _btnOKText; }
            set
            {
                if (string.Equals(_btnOKText, value, StringComparison.Ordinal)) return;
                _btnOKText = value;
                RaisePropertyChanged(() => btnOKText);
            }
        }
        private string _btnCancelText = "忽略";

        public string btnCancelText
        {
            get { return _btnCancelText; }
            set
            {
                if (string.Equals(_btnCancelText, value, StringComparison.Ordinal)) return;
                _btnCancelText = value;
                RaisePropertyChanged(() => btnCancelText);
            }
        }

        /// <summary>
        /// Both threads are created once by StartAutoSaveTask; a null value means that loop has not
        /// been started yet.
        /// </summary>
        Thread AutoSaveThread = null;
        Thread AutoSaveByPilotThread = null;
        private double _autoSavePercent;
        public double AutoSavePercent
        {
            get { return _autoSavePercent; }
            set
            {
                if (_autoSavePercent == value) return;
                _autoSavePercent = value;
                RaisePropertyChanged(() => AutoSavePercent);
            }
        }

        private bool _isShowSaveProgress;
        public bool IsShowSaveProgress
        {
            get { return _isShowSaveProgress; }
            set
            {
                if (_isShowSaveProgress == value) return;
                _isShowSaveProgress = value;
                // SaveText is derived from IsShowSaveProgress, so a change here must also notify
                // SaveText.
                RaisePropertyChanged(() => SaveText);
                RaisePropertyChanged(() => IsShowSaveProgress);
            }
        }

        public string SaveText
        {
            get { return IsShowSaveProgress ? "自动保存中..." : "保存"; }
        }

        /// <summary>
        /// Reads "auto_save_span" from the system INI file with a default of 5 and clamps it to at
        /// least 1 minute. For example, 0 or -3 gives 1, and 10 gives 10.
        /// </summary>
        private int AUTO_SAVE_SPAN { get { return (IniHelper.Get(ServiceManager.SYSTEM_INI, "auto_save_span", 5) <= 1 ?
                    1 :
            IniHelper.Get(ServiceManager.SYSTEM_INI, "auto_save_span", 5)); } }

        /// <summary>
        /// Toolbar save. If the solution is not loaded, the exception is thrown and then caught
        /// here, and the user sees it through LogAndShow. The save itself runs through DoSaveTask.
        /// </summary>
        void DoSaveCommand(object sender)
        {
            try
            {
                if (!ServiceManager.SlnService.CurrentSln.IsLoaded)
                {
                    throw new Exception("加载尚未完成，请稍后再试！");
                }
                DoSaveTask();
                ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_保存);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
        /// <summary>
        /// Same as DoSaveCommand, but it is bound to the reminder's save button and logs a separate
        /// action.
        /// </summary>
        private void DoSaveCommandByPilot(object sender)
        {
            try
            {
                if (!ServiceManager.SlnService.CurrentSln.IsLoaded)
                {
                    throw new Exception("加载尚未完成，请稍后再试！");
                }
                DoSaveTask();
                ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_提醒框保存);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
        /// <summary>
        /// Clears IsPopup first so the reminder closes, then runs the save asynchronously. A failed
        /// save is logged and shown inside the task, so the calling command never sees it.
        /// </summary>
        void DoSaveTask()
        {
            IsPopup = false;
            ProgressBarTasker tasker = new ProgressBarTasker("保存工程", 10)
            {
                ConsumingTime = 20
            };
            tasker.StartAsync(() =>
            {
                try
                {
                    ServiceManager.SlnService.SaveSln();
                    ServiceManager.LogDebug($"{ServiceManager.Region.专业标识}：{ServiceManager.SlnService.CurrentSln.FullName}  提醒后自动保存完成");
                    GMessageHelper.ShowSuccessInfo("保存成功！");
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }, true);
        }

        /// <summary>
        /// Ignoring the reminder sets LastSavedDt to now. AutoSaveByPilotTask then finds the time
        /// condition false for another AUTO_SAVE_SPAN minutes, and AutoSaveTask waits just as long.
        /// </summary>
        void DoCancelCommand(object sender)
        {
            try
            {
                IsPopup = false;
                ServiceManager.SlnService.CurrentSln.LastSavedDt = DateTime.Now;
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
        public MainPageModel()
        {
            //工具栏
            SaveHandler = new RelayCommand(DoSaveCommand);
            SaveHandlerByPilot = new RelayCommand(DoSaveCommandByPilot);
            CancelHandler = new RelayCommand(DoCancelCommand);
            // Each MainPageModel instance starts its own pair of loops here.
            StartAutoSaveTask();

        }

        /// <summary>
        /// The null checks mean repeated calls start no extra threads. Background threads do not
        /// keep the process alive when it exits.
        /// </summary>
        public void StartAutoSaveTask()
        {
            if (AutoSaveThread == null)
            {
                AutoSaveThread = new Thread(AutoSaveTask);
                AutoSaveThread.IsBackground = true;
                AutoSaveThread.Start();
            }
            if (AutoSaveByPilotThread == null)
            {
                AutoSaveByPilotThread = new Thread(AutoSaveByPilotTask);
                AutoSaveByPilotThread.IsBackground = true;
                AutoSaveByPilotThread.Start();
            }
        }
        /// <summary>
        /// Runs for the life of the thread. Each pass that skips via continue still runs the
        /// finally block, so the loop polls every 50 ms until a save is due.
        /// </summary>
        void AutoSaveTask()
        {
            try
            {
                while (true)
                {
                    try
                    {
                        if (!ServiceManager.SlnService.CurrentSln.IsLoaded)
                        {
                            continue;
                        }
                        // The "auto_save" setting defaults to true when absent from the INI file.
                        if (!IniHelper.Get(ServiceManager.SYSTEM_INI, "auto_save", true))
                        {
                            continue;
                        }
                        // With a span of 5 and a last save at 10:00, nothing happens until 10:05.
                        if (DateTime.Now < ServiceManager.SlnService.CurrentSln.LastSavedDt.AddMinutes(AUTO_SAVE_SPAN))
                        {
                            continue;
                        }
                        try
                        {
                            // Progress starts at 5, and the bar is shown before the save begins.
                            AutoSavePercent = 5;
                            IsShowSaveProgress = true;
                            bool saveDone = false;
                            GTasker.Run(() =>
                            {
                                try
                                {
                                    DateTime tm = DateTime.Now;
                                    ServiceManager.SlnService.SaveSln();
                                    // If the save finished within 2 seconds, the worker sleeps a
                                    // further 2 seconds so the progress display stays visible.
                                    if (DateTime.Now < tm.AddSeconds(2)) Thread.Sleep(2000);
                                }
                                catch (Exception ex)
                                {
                                    ServiceManager.LogError(ex);
                                }
                                finally
                                {
                                    // Setting saveDone in finally is what ends the polling loop below,
                                    // even when the save fails.
                                    Volatile.Write(ref saveDone, true);
                                    AutoSavePercent = 100;
                                    Thread.Sleep(500);
                                }
                            }, true);
                            // Simulated progress: every 400 ms it moves a tenth of the remaining
                            // gap to 95, so 5, 14, 22.1, and so on. It never reaches 95 by this
                            // step alone; only the completion of the save ends the loop.
                            while (!Volatile.Read(ref saveDone) && AutoSavePercent < 95)
                            {
                                Thread.Sleep(400);
                                AutoSavePercent += (95 - AutoSavePercent) / 10;
                            }
                            // This line is reached whether or not the save succeeded, because the
                            // worker catches and logs its own failure.
                            ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_自动保存);
                            ServiceManager.LogDebug($"{ServiceManager.Region.专业标识}：{ServiceManager.SlnService.CurrentSln.FullName}  自动保存完成");
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError(ex);
                        }
                        finally
                        {
                            IsShowSaveProgress = false;
                        }
                        // After each attempt the thread sleeps a full span, for example 5 × 60 ×
                        // 1000 = 300000 ms, before checking again.
                        System.Threading.Thread.Sleep(AUTO_SAVE_SPAN * 60 * 1000);
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogError(ex);
                    }
                    finally
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an exception that escapes the inner handlers reaches here, and it ends the
                // loop and the thread.
                ServiceManager.LogError(ex);
            }
        }
        /// <summary>
        /// Polls every 50 ms and recomputes IsPopup whenever the solution is loaded,
        /// AutoSaveDisabled is false, and "auto_save_by_pilot" (default false) is on.
        /// </summary>
        void AutoSaveByPilotTask()
        {
            try
            {
                while (true)
                {
                    try
                    {
                        if (!ServiceManager.SlnService.CurrentSln.IsLoaded)
                        {
                            continue;
                        }
                        if (AutoSaveDisabled)
                        {
                            continue;
                        }
                        if (!IniHelper.Get(ServiceManager.SYSTEM_INI, "auto_save_by_pilot", false))
                        {
                            continue;
                        }
                        try
                        {
                            // Reading the main window's WindowState and the view state must happen
                            // on the UI thread, so the check is marshalled there synchronously.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    // IsPopup becomes true only when the window is not minimized,
                                    // no pad is popped up, and AUTO_SAVE_SPAN minutes have passed
                                    // since LastSavedDt. Otherwise it is set back to false.
                                    var needTime = ServiceManager.SlnService.CurrentSln.LastSavedDt.AddMinutes(AUTO_SAVE_SPAN);
                                    var winState = ServiceManager.MainWindow.WindowState;
                                    ///< 窗口没有处于最小 &&  弹出面板没有被打开 &&　当前时间大于上次保存时间
                                    IsPopup = (!(winState == WindowState.Minimized) && (PoppedUpPad == null) && (DateTime.Now > needTime));
                                }
                                catch (Exception ex)
                                {
                                    ServiceManager.LogError(ex);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogError(ex);
                    }
                    finally
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }
    }
}
