/*
 * View model behind the uninstall window. The constructor scans the modules folder for JSON files,
 * deserializes each into a GRegionAddIn and merges them into a three-level tree: region, trade,
 * then sub-trade and specialty. Each leaf collects the paths of the files that produced it.
 * UninstallCommand checks that something is selected and that the matching program is not running,
 * then switches StepPage to FinishView, which performs the removal. The static SlnType (set by
 * App) and IsUninstall (read by App_Exit) connect this class to the application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace DALMELIO.Uninstall
{
    public class RootViewModel : BaseModel
    {
        #region 静态属性
        /// <summary>
        /// Set by App from the first command-line argument; UninstallCommand accepts only GZB or
        /// GTB.
        /// </summary>
        public static string SlnType
        {
            get;
            set;
        }

        /// <summary>
        /// Reset to false in the constructor; FinishView sets it true after a full removal, and
        /// App_Exit reads it.
        /// </summary>
        public static bool IsUninstall
        {
            get;
            set;
        }
        #endregion

        #region 实例属性
        private Control _steppage = new Control();
        /// <summary>
        /// 当前的步骤属性
        /// </summary>
        public Control StepPage
        {
            get { return _steppage; }
            set { this.SetProperty(ref _steppage,value,"StepPage"); }
        }

        private ObservableCollection<SelecterNavItem> _pkgs = new ObservableCollection<SelecterNavItem>();
        /// <summary>
        /// 可卸载的插件列表
        /// </summary>
        public ObservableCollection<SelecterNavItem> Pkgs
        {
            get { return _pkgs; }
            set { this.SetProperty(ref _pkgs, value, "Pkgs"); }
        }
        #endregion

        #region 实例方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public RootViewModel()
        {
            IsUninstall = false;
            StepPage = new WelcomeView();
            // 去分析内部的插件情况，加载地区子菜单
            var modulepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules");
            if (Directory.Exists(modulepath)) {

                Dictionary<string, SelecterNavItem> navs = new Dictionary<string, SelecterNavItem>();
                // JSON files are gathered from every subfolder of modules, not only its top level.
                var dirs = Directory.GetFiles(modulepath, "*.json", SearchOption.AllDirectories);
                // 读取所有目录下的json文件，分析后加载到分行列表中
                foreach (var d in dirs)
                {
                    // A file that cannot be read or deserialized, or that lacks 地区信息 or one of its
                    // required nodes, throws inside this try and is skipped silently.
                    try
                    {
                        var adjson = File.ReadAllText(d, Encoding.UTF8);
                        GRegionAddIn addin = JsonConvert.DeserializeObject<GRegionAddIn>(adjson);

                        // 构造合并树形菜单
                        // 第一层，按照地区构造
                        var areanav = Pkgs.FirstOrDefault(p => p.Name == addin.地区信息.地区.名称);
                        if (null == areanav)
                        {
                            areanav = new SelecterNavItem(addin.地区信息.地区.名称, addin.地区信息.地区.显示名, null);
                            Pkgs.Add(areanav);
                        }

                        // 第二层，按照行业构造
                        var nav = areanav.Items.FirstOrDefault(p => p.Name == addin.地区信息.行业.名称);
                        if (null == nav)
                        {
                            nav = new SelecterNavItem(addin.地区信息.行业.名称, addin.地区信息.行业.显示名, areanav);
                            areanav.Items.Add(nav);
                        }

                        // 第三层，按照专业构造
                        string name = string.Format("{0}{1}", string.IsNullOrEmpty(addin.地区信息.子行业?.名称) ? "" : addin.地区信息.子行业.名称 + "_", addin.地区信息.专业.名称);
                        string displayName = string.Format("{0}{1}", string.IsNullOrEmpty(addin.地区信息.子行业?.名称) ? "" : addin.地区信息.子行业.显示名 + "_", addin.地区信息.专业.显示名);

                        var sub = nav.Items.FirstOrDefault(p => p.Name == name);
                        if (null == sub)
                        {
                            sub = new SelecterNavItem(name, displayName, nav);
                            nav.Items.Add(sub);
                        }
                        // When several files map to the same leaf, all of their paths are kept for
                        // deletion.
                        sub.Paths.Add(d);
                    }
                    catch{ }
                }
            }
            
            // With no usable module files, a single pre-checked 全部 item is added so that
            // FinishView goes straight to the full removal.
            if(Pkgs.Count == 0)
            {
                var n = new SelecterNavItem("全部", "全部", null);
                n.IsChecked = true;
                Pkgs.Add(n);
            }
        }

        /// <summary>
        /// 卸载命令
        /// </summary>
        public ICommand UninstallCommand
        {
            get
            {
                return new RelayCommand((param)=>{
                    bool b = false;
                    foreach(var p in Pkgs)
                    {
                        // Only top-level items are inspected; true or partial (null) counts as a
                        // selection.
                        if (p.IsChecked != false) b = true;
                    }
                    if (!b)
                    {
                        MessageBox.Show("没有选择内容！");
                        return;
                    }

                    // GZB checks for process DALMELIO.Tender and GTB for DALMELIO.Bidder. The type
                    // passed on must match the registry DisplayName that FinishView searches for.
                    if (SlnType == "GZB"){
                        // A running instance only shows a message and leaves StepPage unchanged.
                        if (IsRun("DALMELIO.Tender"))
                        {
                            MessageBox.Show("软件正在运行，请关闭后再卸载！");
                        }
                        else
                            StepPage = new FinishView(Pkgs, "DALMELIO.招标");
                    }
                    else if (SlnType == "GTB")
                    {
                        if (IsRun("DALMELIO.Bidder"))
                        {
                            MessageBox.Show("软件正在运行，请关闭后再卸载！");
                        }
                        else
                            StepPage = new FinishView(Pkgs, "DALMELIO.投标");
                    }
                    else
                    {
                        MessageBox.Show(string.Format("不支持的参数[{0}]！", SlnType));
                    }
                });
            }
        }
        #endregion

        #region 共通的判断函数
        private bool IsRun(string exe)
        {
            System.Diagnostics.Process[] allProcess = System.Diagnostics.Process.GetProcesses();
            for (int i = 0; i < allProcess.Length; i++)
            {
                // The comparison is case-insensitive, and ProcessName carries no .exe extension,
                // so the names are passed without one.
                if (allProcess[i].ProcessName.ToString().ToLower() == exe.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
