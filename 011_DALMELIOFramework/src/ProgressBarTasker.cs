/*
 * Shows a progress window (ProgressBarWin bound to a ProgressModel) while an action runs through
 * GTasker.Run, optionally moving the percentage on a background loop. Instances created with the
 * same work name share one running flag in the static Runs dictionary, so starting a second one
 * while the first runs returns without doing anything. The window is removed and the flag cleared
 * in finally blocks once the awaited work ends.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DALMELIO.Framework
{
    public class ProgressBarTasker
    {
        /// <summary>
        /// Forwards straight to the bound model, so the background percent loops and the caller
        /// write the same value.
        /// </summary>
        public double Percent { get => model.Percent; set => model.Percent = value; }

        public int ConsumingTime { get => model.ConsumingTime; set => model.ConsumingTime = value; }

        /// <summary>
        /// Holds the constructor's work name and is the Runs key. WorkName can later change the
        /// text shown without changing the key: SelectAndImportFile sets 检查文件 while its key stays
        /// 导入文件.
        /// </summary>
        private string _worksort = "";
        public string WorkName
        {
            get { return _workname; }
            set
            {
                _workname = value;
                // The message gets the 正在 prefix, so WorkName 导入文件 shows 正在导入文件.
                model.Msg = $"正在{value}";
            }
        }
        public string MsgBody { get => model.MsgBody; set => model.MsgBody = value; }

        public Action TaskWork { get; set; }

        ProgressModel model = new ProgressModel();
        private string _workname = "正在处理任务";

        private bool IsRunning { get => Runs[_worksort]; set => Runs[_worksort] = value; }

        public ProgressBarTasker(string workname, int consumingtime = 10)
        {
            _worksort = workname;
            WorkName = workname;
            ConsumingTime = consumingtime;

            // The first instance under a name adds a false entry; later instances reuse the
            // existing one, whatever its state.
            if (!Runs.ContainsKey(_worksort)) Runs.Add(_worksort, false);
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await, after the window is
        /// shown, and the caller cannot await the work.
        /// </summary>
        public async void StartAsync(Action work, bool auto = false)
        {
            if (IsRunning) return;
            try
            {
                IsRunning = true;

                TaskWork = work;

                if (auto)
                    StartAutoPercent();

                // The finally block clears the pad only if it is still a ProgressBarWin, so a
                // different pad set in the meantime is left in place.
                ServiceManager.WorkBenchService.PoppedUpPad = new ProgressBarWin() { DataContext = model };

                await GTasker.Run(TaskWork, true);

                // Set only when the awaited work completes; clearing IsRunning in finally also
                // ends the auto percent loop.
                Percent = 100;
            }
            finally
            {
                if (ServiceManager.WorkBenchService.PoppedUpPad is ProgressBarWin)
                    ServiceManager.WorkBenchService.PoppedUpPad = null;

                IsRunning = false;
            }


        }

        /// <summary>
        /// Follows the same flow as StartAsync, but uses ProgressModel2 and, when auto is false,
        /// the repeating 1 to 99 counter.
        /// </summary>
        public async void RunAync(Action work, bool auto = false)
        {
            if (IsRunning) return;
            try
            {
                IsRunning = true;

                TaskWork = work;

                if (auto)
                    StartAutoPercent();
                else
                    StartRepeatModel();

                model = new ProgressModel2();
                ServiceManager.WorkBenchService.PoppedUpPad = new ProgressBarWin() { DataContext = model };

                await GTasker.Run(TaskWork, true);

                Percent = 100;
            }
            finally
            {
                if (ServiceManager.WorkBenchService.PoppedUpPad is ProgressBarWin)
                    ServiceManager.WorkBenchService.PoppedUpPad = null;

                IsRunning = false;
            }
        }

        /// <summary>
        /// Moves a tenth of the way to 95 every 400 ms, approaching 95 without reaching it: from 0
        /// it goes 9.5, then 18.05. The final 100 comes from the caller; the loop also ends with the
        /// run, so a step that overwrites that 100 does not keep it going.
        /// </summary>
        private void StartAutoPercent()
        {
            Task.Run(() =>
            {
                while (IsRunning && Percent < 95)
                {
                    Thread.Sleep(400);
                    Percent += (95d - Percent) / 10;
                }
            });
        }

        /// <summary>
        /// Counts 1 to 99 every 100 ms and wraps to 1, looping until something sets Percent to 100
        /// or the run ends.
        /// </summary>
        private void StartRepeatModel()
        {
            Task.Run(() =>
            {
                while (IsRunning && Percent < 100)
                {
                    Thread.Sleep(100);
                    if (Percent < 99)
                        Percent += 1;
                    else
                        Percent = 1;
                }
            });
        }

        /// <summary>
        /// Static and keyed by work name; entries are never removed.
        /// </summary>
        private static Dictionary<string, bool> Runs = new Dictionary<string, bool>();

    }
}
