/*
 * Builds a two-level list of regional versions for display. The constructor reads every entry of
 * ServiceManager.DicRegions and sorts them. It then groups them under one parent RegionItem per
 * region/industry/sub-industry title and adds one child per entry, showing its specialty name and
 * current version. SumErrorCount always reports zero because the page has nothing to validate.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class InstallVersionPageModel : WpfPageModel
    {
        private ObservableCollection<RegionItem> _安装列表;

        public ObservableCollection<RegionItem> 安装列表
        {
            get { return _安装列表; }
            set
            {
                if (Equals(_安装列表, value))
                    return;
                _安装列表 = value;
                RaisePropertyChanged("安装列表");
            }
        }

        public InstallVersionPageModel()
        {
            安装列表 = new ObservableCollection<RegionItem>();
            // Each order is offset by 10000 so that small numbers become fixed-width text and sort
            // correctly as strings, e.g. order 2 gives "10002" and order 10 gives "10010", keeping
            // 2 before 10. A null sub-industry formats as an empty segment, e.g.
            // "10001.10003..10002".
            var regions = ServiceManager.DicRegions.Values.OrderBy(p => string.Format("{0}.{1}.{2}.{3}", p.地区.顺序+10000, p.行业.顺序+10000, p.子行业?.顺序+10000,p.专业.顺序+10000)).ToList();
            foreach (var region in regions)
            {
                string title = string.Format("{0}.{1}", region.地区.显示名, region.行业.显示名);
                // The sub-industry part is added only when it exists and has a display name, so
                // entries without one share the shorter region.industry title.
                if (region.子行业 != null && !string.IsNullOrEmpty(region.子行业.显示名))
                    title += string.Format(".{0}", region.子行业.显示名);
                // The composed title is the grouping key: the parent is created on its first
                // occurrence and reused by later entries with the same title. The lookup is
                // repeated after adding so it always finds that parent.
                var select = 安装列表.FirstOrDefault(p => p.Title == title);
                if (select == null)
                {
                    安装列表.Add(new RegionItem() { Title = title, Items = new ObservableCollection<RegionItem>() });
                }
                安装列表.FirstOrDefault(p => p.Title == title).Items.Add(new RegionItem() { Title = string.Format("{0} {1}", region.专业.显示名, region.当前版本) });
            }
        }

        public override int SumErrorCount()
        {
            return 0;
        }
    }

    /// <summary>
    /// Tree node for the page: Title is the label and Items holds children. The constructor gives
    /// Items only to parent nodes and leaves it null on leaf entries; Name is never set there.
    /// </summary>
    public class RegionItem : NotifyModel
    {
        private string _Name;
        private string _Title;
        private ObservableCollection<RegionItem> _Items;

        public string Name
        {
            get { return _Name; }
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                    return;
                _Name = value;
                RaisePropertyChanged("Name");
            }
        }


        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal))
                    return;
                _Title = value;
                RaisePropertyChanged("Title");
            }
        }

        public ObservableCollection<RegionItem> Items
        {
            get { return _Items; }
            set
            {
                if (Equals(_Items, value))
                    return;
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }
    }
}
