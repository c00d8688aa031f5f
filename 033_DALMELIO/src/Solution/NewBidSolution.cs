/*
 * Code-behind for a form that starts a new bid project from a tender file. The user first picks
 * the source file, then presses the lock button to copy the model's CAName into TendererName, then
 * saves a .GTB7 project. Every step writes into the one SolutionModel, which is also the
 * DataContext, so bound controls follow SrcProject and TendererName. Save stops with a warning
 * until both values are set, which forces the file button and then the lock button to be used
 * first. Cancel hides the workbench pad when the current solution is initialized and otherwise
 * puts the start-up view back.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls;
using MessageBox = DALMELIO.Core.Controls.MessageBox;
using DALMELIO.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows.Controls;

namespace DALMELIO.Solution
{
    /// <summary>
    /// NewBidSolution.xaml 的交互逻辑
    /// </summary>
    public partial class NewBidSolution : UserControl
    {
        public NewBidSolution()
        {
            InitializeComponent();
            Model = new SolutionModel();
            DataContext = Model;
        }

        public SolutionModel Model { get; set; }

        private void Button_Click_ZBFile(object sender, System.Windows.RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "招标标书文件(*.HNZ;*.SXZ;*.JTZ;*.FJGZB;*.SLZ;*.GPZ;*.TYZ;*.TYZSZ;*.BFX;*.CDZ;*.CDRZ;*.GZB7AS*.GZBS;*.SXJZZ;*.HBZ;*.ZBS;*.JMTYZB;)|*.HNZ;*.SXZ;*.JTZ;*.FJGZB;*.SLZ;*.GPZ;*.TYZ;*.TYZSZ;*.BFX;*.CDZ;*.CDRZ;*.GZB7AS;*.GZBS;*.SXJZZ;*.HBZ;*.ZBS;*.JMTYZB;"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                Model.SrcProject = openFileDialog.FileName;

                // Choosing a new source file clears the tenderer name, so a name read for an
                // earlier file is not saved with this one, and the lock button must be pressed
                // again.
                Model.TendererName = string.Empty;
                //初始化Main文件对应的External信息
                var strExtMessage = string.Empty;
                // If the region info cannot be initialized, the error text filled in through the
                // ref parameter is shown, and the bid section selection below is skipped.
                if (Model.InitAddinRegionInfo(Model.SrcProject, ref strExtMessage))
                {
                    // 找到对应的External文件,依次加载;
                    GEB7ServiceManager.AddInsService.RemoveRegionAdins();
                    // The region add-ins are removed and then initialized again only after the
                    // model has taken in region info for the newly chosen file.
                    GEB7ServiceManager.AddInsService.InitRegionAddIns();
                }
                else
                {
                    MessageBox.MessageInfo.ShowFailInfo(strExtMessage);
                    return;
                }
                //初始化选择标段
                Model.InitMulSelection(Model.SrcProject);
            }
        }

        private void Button_Click_LockInfo(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Model.SrcProject))
            {
                MessageBox.MessageInfo.ShowWarningInfo("请先选择正确的招标书文件！");
                return;
            }

            var strCAName = Model.CAName;
            // An empty CAName leaves TendererName unchanged and only shows a warning.
            if (string.IsNullOrEmpty(strCAName))
            {
                MessageBox.MessageInfo.ShowWarningInfo("请插入正确的锁，重新获取信息！");
                return;
            }

            Model.TendererName = strCAName;
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btn_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (GEB7ServiceManager.SlnService.CurrentSln.IsInitialization)
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = false;
            }
            else
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = new StartUp();
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void btn_Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(Model.SrcProject))
                {
                    MessageBox.MessageInfo.ShowWarningInfo("请选择招标文件！");
                    return;
                }
                if (string.IsNullOrEmpty(Model.TendererName))
                {
                    MessageBox.MessageInfo.ShowWarningInfo("请插入企业锁读取投标锁信息！");
                    return;
                }

                // UniteTB is true only when the model allows it and the checkbox is ticked. A null
                // IsChecked converts to false.
                Model.UniteTB = Model.CanUseUniteTB && Convert.ToBoolean(UseUniteTB.IsChecked);
                //新建GEB7工程
                var dlg = new SaveFileDialog
                {
                    Filter = "GEB7工程|*.GTB7",
                    FileName = Model.ProjectName,  //默认文件名
                    ValidateNames = true,
                };
                // If the dialog is dismissed, nothing is created and no message is shown.
                if (dlg.ShowDialog() == true)
                {
                    SolutionModel.CreateTB(dlg.FileName, Model.Template, Model.SrcProject, Model.TendererName, Model.UniteTB, LaunchHelper.AppVers(Model));
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, and the user sees only its message.
                GEB7Logger.Error($"{ex}");
                MessageBox.MessageInfo.ShowFailInfo(ex.Message);
            }
        }
    }
}
