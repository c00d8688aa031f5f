using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// Tender side of the region (地区配置.招标.模块): the tender program's project holds the same
    /// Model the bidder's Module syncs from, and issues it as the 政采文件 (答疑: ZhuangBei) package
    /// that Module.AcceptAndVerifyZBFile / SyncZBData and UpdateDYPageModel.UpdateDY read.
    /// </summary>
    public class ZBModule : GZBSolutionBase
    {
        public override string Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public override void CreateModel()
        {
            GCache.Init<Model>();
        }

        public override void InitWorkBench()
        {
            var sln = ServiceManager.SlnService.CurrentSln;
            ObservableCollection<NavMenu> menus = new ObservableCollection<NavMenu>();
            menus.Add(new NavMenu("项目信息", new ZBBaseInfoPageModel()));
            // The clarification rounds are listed once the project has one.
            if (sln.IsAnswer)
                menus.Add(new NavMenu("答疑文件", new AnswerListPageModel()));
            NavFlow edit = new NavFlow("编制招标文件", new NavTreeMainPageModel(menus));

            var work = sln.IsAnswer ? "生成答疑文件" : "生成招标文件";
            ServiceManager.WorkBenchService.FlowPads.Add(edit);
            ServiceManager.WorkBenchService.FlowPads.Add(new NavFlow(work, new IssuancePageModel(ZBIssuanceHelper.IssuanceZBFile, work))
            {
                Enabled = () => ServiceManager.ErrorCount <= 0
            });
            // Both tools work on the last issued file's folder (招标书), so they wait for one.
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导出招标文件")
            {
                IcoImage = "导出.png",
                Command = sender => ToolPadHelper.ExportAllFile(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书")),
                Enabled = () => File.Exists(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书", "文件组成结构.xml"))
            });
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("新建答疑")
            {
                IcoImage = "更新答疑文件.png",
                Command = sender =>
                {
                    if (GMessageHelper.Question("确定新建答疑文件？"))
                        ServiceManager.WorkBenchService.CreateAnswerFile();
                },
                Enabled = () => File.Exists(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书", "文件组成结构.xml"))
            });

            ServiceManager.WorkBenchService.OpenPage(edit);
        }
    }
}
