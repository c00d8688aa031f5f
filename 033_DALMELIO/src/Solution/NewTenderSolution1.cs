/*
 * Code-behind for a form that creates a new tender project. Save asks for a .GZB7 path, with the
 * model's ProjectName as the default file name, and passes a 新建招标 task to
 * LaunchHelper.ExecuteByVers. The task carries that path, the model's template and the app
 * versions derived from the model. Cancel hides the workbench pad when the current solution is
 * initialized and otherwise shows the start-up view.
 */
using System;
using System.Windows.Controls;
using DALMELIO.Core;

namespace DALMELIO.Solution
{
    /// <summary>
    /// NewTenderSolution1.xaml 的交互逻辑
    /// </summary>
    public partial class NewTenderSolution1 : UserControl
    {
        public NewTenderSolution1()
        {
            InitializeComponent();
            Model = new ViewModels.SolutionModel();
            DataContext = Model;
        }

        public ViewModels.SolutionModel Model { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        private void btn_Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                //新建GEB7工程
                // ReSharper disable once UseObjectOrCollectionInitializer
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "GEB7工程|*.GZB7";
                dlg.FileName = Model.ProjectName;   //默认文件名
                dlg.ValidateNames = true;

                // A dismissed dialog does nothing.
                if (dlg.ShowDialog() == true)
                {
                    LaunchHelper.ExecuteByVers(new ArgsTask
                    {
                        Task = "新建招标",
                        SlnPath = dlg.FileName,
                        Template = Model.Template,
                        AppVers = LaunchHelper.AppVers(Model),
                    });
                }
            }
            catch (Exception ex)
            {
                // Template may be null here, so the null-conditional keeps the log call from
                // throwing inside the catch.
                GEB7Logger.Error($"新建[{Model.Template?.TemplateName}]", ex);
                Core.Controls.MessageBox.MessageInfo.ShowFailInfo("新建失败，" + ex.Message);
            }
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
    }
}
