/*
 * Builds a three-level region, industry and profession tree from the entries in
 * ServiceManager.DicRegions and lets the user pick one entry to create a new solution file from.
 * The view only sets its data context to NewTenderSolutionModel. Selection then flows through
 * property notifications: choosing a Region fills Industrys and picks its first industry, choosing
 * an Industry swaps its icon and fills Professions, and choosing a Profession sets the private
 * SelectedRegion that gates saving. Saving asks for a file name and shows a waiting page, then
 * creates and initialises the solution in a GTasker task, restoring the previous page if that
 * fails.
 */
using DALMELIO.Framework;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace DALMELIO.Tender
{
    public partial class NewTenderSolution : UserControl
    {
        public NewTenderSolutionModel Model
        {
            get;
            set;
        }

        /// <summary>
        /// OnlyNew is passed to the model, where it decides whether the close command quits the
        /// application or returns to the start page.
        /// </summary>
        public NewTenderSolution(bool OnlyNew = false)
        {
            InitializeComponent();
            Model = new NewTenderSolutionModel(OnlyNew);
            this.DataContext = Model;
        }
    }

    /// <summary>
    /// One node of the selection tree; the same type serves as region, industry and profession, and
    /// only profession nodes get a Tag.
    /// </summary>
    public class Node : NotifyModel
    {
        /// <summary>
        /// Defaults to true; when the tree is built, a child is enabled only if its parent is
        /// enabled and its own 启用 flag is set.
        /// </summary>
        private bool enable = true;
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                if (enable == value)
                    return;
                enable = value;
                RaisePropertyChanged(nameof(Enable));
            }
        }

        string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        #region chirld
        private ObservableCollection<Node> chirld = new ObservableCollection<Node>();
        /// <summary>
        /// Replacing the collection also raises HasChirld, since that value is derived from the
        /// count; adding items to the existing collection raises neither notification.
        /// </summary>
        public ObservableCollection<Node> Chirld
        {
            get
            {
                return chirld;
            }
            set
            {
                if (object.Equals(chirld, value))
                    return;
                chirld = value;
                RaisePropertyChanged(nameof(HasChirld));
                RaisePropertyChanged(nameof(Chirld));
            }
        }

        public bool HasChirld
        {
            get
            {
                return Chirld.Count > 0;
            }
        }
        #endregion

        string uri;
        /// <summary>
        /// The icon currently shown: the model sets it to UriSelected when this industry is chosen
        /// and back to UriNormal when another one replaces it.
        /// </summary>
        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                if (string.Equals(uri, value, StringComparison.Ordinal))
                    return;
                uri = value;
                RaisePropertyChanged(nameof(Uri));
            }
        }

        string uriSelected;
        public string UriSelected
        {
            get
            {
                return uriSelected;
            }
            set
            {
                if (string.Equals(uriSelected, value, StringComparison.Ordinal))
                    return;
                uriSelected = value;
                RaisePropertyChanged(nameof(UriSelected));
            }
        }

        string uriNormal;
        public string UriNormal
        {
            get
            {
                return uriNormal;
            }
            set
            {
                if (string.Equals(uriNormal, value, StringComparison.Ordinal))
                    return;
                uriNormal = value;
                RaisePropertyChanged(nameof(UriNormal));
            }
        }

        #region Tag
        /// <summary>
        /// The region entry a new solution is created from; PrepareRegions sets it only on
        /// profession nodes.
        /// </summary>
        GRegion tag;
        public GRegion Tag
        {
            get
            {
                return tag;
            }
            set
            {
                if (object.Equals(tag, value))
                    return;
                tag = value;
                RaisePropertyChanged(nameof(Tag));
            }
        }
        #endregion
    }

    public class NodeValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                return false;
            }
            // Compares the string form of the value with that of the parameter array's first
            // element, so value "A" with parameter {"A"} gives true and {"B"} gives false.
            return value.ToString().Equals(((object[])parameter)[0].ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only true maps back, to the parameter's first element as a string; false gives null.
            var i = (bool)value;
            if (i)
            {
                return ((object[])parameter)[0].ToString();
            }
            else
                return null;
        }
    }

    public class NewTenderSolutionModel : NotifyModel
    {
        #region SaveCommand
        RelayCommand saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return saveCommand;
            }
            set
            {
                if (object.Equals(saveCommand, value))
                    return;
                saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }
        #endregion

        #region CloseCommand
        RelayCommand closeCommand;
        public RelayCommand CloseCommand
        {
            get
            {
                return closeCommand;
            }
            set
            {
                if (object.Equals(closeCommand, value))
                    return;
                closeCommand = value;
                RaisePropertyChanged(nameof(CloseCommand));
            }
        }
        #endregion

        /// <summary>
        /// Backing field for Region, the chosen top-level node.
        /// </summary>
        Node region;

        #region Regions
        private ObservableCollection<Node> regions = new ObservableCollection<Node>();
        public ObservableCollection<Node> Regions
        {
            get
            {
                return regions;
            }
            set
            {
                if (object.Equals(regions, value))
                    return;
                regions = value;
                RaisePropertyChanged(nameof(Regions));
            }
        }

        public Node Region
        {
            get
            {
                return region;
            }
            set
            {
                if (object.Equals(region, value))
                {
                    return;
                }
                region = value;
                RaisePropertyChanged(nameof(Region));
            }
        }

        /// <summary>
        /// PrepareRegions sets this to false when only one region was loaded.
        /// </summary>
        private bool regionVisible = true;
        public bool RegionVisible
        {
            get
            {
                return regionVisible;
            }
            set
            {
                if (regionVisible == value)
                    return;
                regionVisible = value;
                RaisePropertyChanged(nameof(RegionVisible));
            }
        }
        #endregion

        #region Industry
        string industry;
        public string Industry
        {
            get
            {
                return industry;
            }
            set
            {
                if (string.Equals(industry, value, StringComparison.Ordinal))
                    return;

                // Before the new name is stored, the node in Industrys matching the current name
                // has its icon reset to the normal one; a null value still resets that icon but
                // keeps the stored name.
                Node lastNode = Industrys.FirstOrDefault(x => x.Name.Equals(industry));
                if (lastNode != null)
                {
                    lastNode.Uri = lastNode.UriNormal;
                }
                if (value != null)
                {
                    industry = value;
                    RaisePropertyChanged(nameof(Industry));
                }
            }
        }
        #endregion

        #region Industrys
        ObservableCollection<Node> industrys;
        public ObservableCollection<Node> Industrys
        {
            get
            {
                return industrys;
            }
            set
            {
                if (object.Equals(industrys, value))
                    return;
                industrys = value;
                RaisePropertyChanged(nameof(Industrys));
            }
        }
        #endregion

        #region Profession
        string profession;
        public string Profession
        {
            get
            {
                return profession;
            }
            set
            {
                if (string.Equals(profession, value, StringComparison.Ordinal))
                    return;
                profession = value;
                RaisePropertyChanged(nameof(Profession));
            }
        }
        #endregion

        #region Professions
        ObservableCollection<Node> professions;
        public ObservableCollection<Node> Professions
        {
            get
            {
                return professions;
            }
            set
            {
                if (object.Equals(professions, value))
                    return;
                professions = value;
                RaisePropertyChanged(nameof(Professions));
            }
        }
        #endregion
        #region Regions

        #region SelectedRegion
        GRegion selectedRegion;
        /// <summary>
        /// Holds the region entry of the chosen enabled profession, or null; SaveEnabled is derived
        /// from it, so its setter raises both notifications.
        /// </summary>
        GRegion SelectedRegion
        {
            get
            {
                return selectedRegion;
            }
            set
            {
                if (object.Equals(selectedRegion, value))
                    return;
                selectedRegion = value;
                RaisePropertyChanged(nameof(SaveEnabled));
                RaisePropertyChanged(nameof(SelectedRegion));
            }
        }
        #endregion

        public bool SaveEnabled
        {
            get
            {
                return SelectedRegion != null;
            }
        }

        #endregion


        #region ProjectName
        string projectName;
        public string ProjectName
        {
            get
            {
                return projectName;
            }
            set
            {
                if (string.Equals(projectName, value, StringComparison.Ordinal))
                    return;
                projectName = value;
                RaisePropertyChanged(nameof(ProjectName));
            }
        }
        #endregion

        /// <summary>
        /// The commands are created before PrepareRegions, which fills the tree and sets Region, so
        /// the whole selection cascade runs inside the constructor and its exception for an empty
        /// tree surfaces here.
        /// </summary>
        public NewTenderSolutionModel(bool OnlyNew = false)
        {
            SaveCommand = new RelayCommand(SaveHandler);
            CloseCommand = OnlyNew ? new RelayCommand(ExitHandler) : new RelayCommand(CloseHandler);

            PrepareRegions();
        }

        /// <summary>
        /// Each level's change refills the next level's list and selects its first item, which
        /// raises that level's own change and continues the chain down to SelectedRegion.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Region"))
            {
                Node region = Regions.FirstOrDefault(x => x.Name.Equals(Region.Name));
                if (region != null)
                {
                    Industrys = region.Chirld;
                    // Clearing to an empty name first forces a change even when the new first
                    // industry shares the previous name, so Professions is still refilled from the
                    // new region.
                    Industry = "";
                    if (Industrys.Count > 0)
                    {
                        Industry = Industrys[0].Name;
                    }
                }
            }

            if (e.PropertyName.Equals("Industry"))
            {
                Node node = Industrys.FirstOrDefault(x => x.Name.Equals(Industry));
                if (node != null)
                {
                    Professions = node.Chirld;
                    // Cleared for the same reason as Industry above; the chosen industry also
                    // switches to its selected icon here.
                    Profession = "";
                    node.Uri = node.UriSelected;

                    if (Professions.Count > 0)
                    {
                        Profession = Professions[0].Name;
                    }
                }

            }
            if (e.PropertyName.Equals("Profession"))
            {
                // Cleared first, so a missing or disabled profession leaves SaveEnabled false.
                SelectedRegion = null;
                Node node = Professions.FirstOrDefault(x => x.Name.Equals(Profession));
                if (node != null && node.Enable)
                {
                    SelectedRegion = node.Tag;
                }
            }
        }

        /// <summary>
        /// Groups the entries by the 显示名 of 地区, 行业 and 专业 in sorted order, then selects the first
        /// region.
        /// </summary>
        public void PrepareRegions()
        {
            // Each 顺序 is offset by 10000 so the string keys sort in numeric order for values 0 to
            // 89999, e.g. 3, 1, 2, 5 gives "10003.10001.10002.10005"; a null 子行业 leaves its
            // segment empty, as in "10003.10001..10005".
            var regions = ServiceManager.DicRegions.Values.OrderBy(p =>
            {
                return string.Format("{0}.{1}.{2}.{3}", p.地区.顺序 + 10000, p.行业.顺序 + 10000, p.子行业?.顺序 + 10000, p.专业.顺序 + 10000);
            }).ToList();

            foreach (var aregion in regions)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("{0}.{1}.{2}.{3}:{4}", aregion.地区.顺序, aregion.行业.顺序, aregion.子行业?.顺序, aregion.专业.顺序, aregion.专业标识));
                // Entries with a null or empty 模块 are left out of the tree.
                if (string.IsNullOrEmpty(aregion.模块))
                {
                }
                else
                {
                    // Nodes are matched by 显示名, so entries sharing a name merge into one node and
                    // the first entry seen sets its Enable.
                    Node i = Regions.FirstOrDefault(p => p.Name == aregion.地区.显示名);
                    if (i == null)
                    {
                        i = new Node();
                        i.Name = aregion.地区.显示名;
                        i.Enable = aregion.地区.启用;
                        Regions.Add(i);
                    }

                    Node industry = i.Chirld.FirstOrDefault(p => p.Name == aregion.行业.显示名);
                    if (industry == null)
                    {
                        industry = new Node();
                        industry.Name = aregion.行业.显示名;
                        industry.Enable = i.Enable && aregion.行业.启用;
                        // With 图标 "/img/a.png" the icons are "/Images/regions/selected/a.png" and
                        // "/img/a.png"; with no 图标 and name "X" they are
                        // "/Images/regions/selected/X.png" and "/Images/regions/X.png".
                        industry.UriSelected = !string.IsNullOrEmpty(aregion.行业.图标) ? string.Format(@"/Images/regions/selected/{0}", Path.GetFileName(aregion.行业.图标)) : string.Format(@"/Images/regions/selected/{0}.png", industry.Name);
                        industry.UriNormal = !string.IsNullOrEmpty(aregion.行业.图标) ? aregion.行业.图标 : string.Format(@"/Images/regions/{0}.png", industry.Name);
                        industry.Uri = !string.IsNullOrEmpty(aregion.行业.图标) ? aregion.行业.图标 : string.Format(@"/Images/regions/{0}.png", industry.Name);
                        i.Chirld.Add(industry);
                    }

                    Node profession = industry.Chirld.FirstOrDefault(p => p.Name == aregion.专业.显示名);
                    if (profession == null)
                    {
                        profession = new Node();
                        profession.Name = aregion.专业.显示名;
                        profession.Enable = industry.Enable && aregion.专业.启用;
                        industry.Chirld.Add(profession);
                        // Only the first entry for a given profession name under an industry
                        // becomes its Tag; later entries with that name are not used.
                        profession.Tag = aregion;
                    }
                }

            }

            // No usable entry at all is fatal, while a single region makes the region selector
            // pointless, so it is hidden.
            if (Regions.Count <= 0)
            {
                throw new ApplicationException("未能加载模板，请重新安装！");
            }
            else if (Regions.Count == 1)
            {
                RegionVisible = false;
            }
            // Selecting the first region starts the cascade that fills Industrys and Professions
            // and may set SelectedRegion.
            Region = Regions[0];
        }

        private void SaveHandler(object sender)
        {
            try
            {
                // SaveEnabled should already prevent this, but the command re-checks before
                // opening the dialog.
                if (SelectedRegion == null)
                {
                    GMessageHelper.ShowWarningInfo("未选中地区专业，不能新建");
                    return;
                }
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "GEB7工程|*.GZB7";
                // ProjectName is offered as the default file name, and the filter limits the
                // choice to the GZB7 extension.
                dlg.FileName = ProjectName;
                dlg.ValidateNames = true;
                var r = dlg.ShowDialog();
                if (r == true)
                {
                    // A file that ServiceManager reports as open in a process is not overwritten.
                    if (ServiceManager.SearchOpenedProcess(dlg.FileName) != null)
                    {
                        GMessageHelper.ShowWarningInfo("工程已经打开，不能覆盖");
                        return;
                    }

                    // The current page is kept so it can be put back if creation fails.
                    var last = ServiceManager.MainWindowModel.MainPad;
                    ServiceManager.MainWindowModel.MainPad = new InitWaitingPage();
                    // The work runs inside GTasker.Run behind the waiting page; its errors are
                    // handled in its own catch, not by the outer one.
                    GTasker.Run(() =>
                    {
                        try
                        {
                            var slnMan = ServiceManager.SlnService;
                            // CreateSln writes the file for the chosen entry; InitSln then loads
                            // it, after which the title and main page switch to the workbench.
                            slnMan.CurrentSln.CreateSln(dlg.FileName, SelectedRegion);
                            try
                            {
                                slnMan.CurrentSln.InitSln(dlg.FileName, null);
                                ServiceManager.MainWindowModel.Title = string.Format("{0}      {1}", ServiceManager.Region.软件标题, dlg.FileName);
                                ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                                ServiceManager.GuxLogFrameworkAction(FnSort.新建成功);
                            }
                            catch
                            {
                                // When initialisation fails after creation, the new file is
                                // deleted before the error is rethrown to the catch below.
                                GFileHelper.FileDelete(dlg.FileName);
                                throw;
                            }
                        }
                        catch (Exception err)
                        {
                            // Restores the page that was shown before the waiting page, then logs
                            // and shows the error.
                            ServiceManager.MainWindowModel.MainPad = last;
                            ServiceManager.LogAndShow(err);
                            return;
                        }

                    }, true);
                }
            }
            catch (Exception e)
            {
                // Catches errors from the dialog and the checks made before the task starts.
                ServiceManager.LogAndShow(e);
            }
        }

        private void CloseHandler(object sender)
        {
            try
            {
                // Used when OnlyNew is false: returns to the start page.
                ServiceManager.MainWindowModel.MainPad = new StartUp();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        private void ExitHandler(object sender)
        {
            try
            {
                // Used when OnlyNew is true: quits the application.
                ServiceManager.QuitWithoutDelay();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
