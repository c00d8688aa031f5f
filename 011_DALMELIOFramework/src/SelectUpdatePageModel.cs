/*
 * Backs the package selection dialog that CheckUpdateOnce shows. It keeps every found package in
 * 全部更新列表 but lists only region packages in 更新列表, and keeps 是否已选更新 in step with the user's ticks.
 * Setters raise a change notice only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DALMELIO.Framework
{
    public class SelectUpdatePageModel : WpfPageModel
    {
        private bool _是否可选更新 = true;
        /// <summary>
        /// 是否可以选择要更新的内容
        /// </summary>
        public bool 可选更新
        {
            get { return _是否可选更新; }
            set { if (_是否可选更新 == value)return; _是否可选更新 = value; RaisePropertyChanged("可选更新"); }
        }
        private bool _是否已选更新 = false;
        public bool 是否已选更新
        {
            get { return _是否已选更新; }
            set { if (_是否已选更新 == value)return; _是否已选更新 = value; RaisePropertyChanged("是否已选更新"); }
        }
        private ObservableCollection<PackageItem> _更新列表 = new ObservableCollection<PackageItem>();
        /// <summary>
        /// 可供选择的更新包列表
        /// </summary>
        public ObservableCollection<PackageItem> 更新列表
        {
            get { return _更新列表; }
            // The collection types use reference equality, so a different instance with the same
            // items still raises the notice.
            set { if (Equals(_更新列表, value))return; _更新列表 = value; RaisePropertyChanged("更新列表"); }
        }
        private List<PackageItem> _全部更新列表;
        /// <summary>
        /// 全部更新包列表
        /// </summary>
        public List<PackageItem> 全部更新列表
        {
            get { return _全部更新列表; }
            set { if (Equals(_全部更新列表, value))return; _全部更新列表 = value; RaisePropertyChanged("全部更新列表"); }
        }
        public SelectUpdatePageModel(List<PackageItem> pkgs)
        {
            全部更新列表 = pkgs;
            更新列表.AddRange(pkgs.Where(p => !p.是否框架包));
            // True only when no listed package is marked as not optional; an empty list also gives
            // true.
            可选更新 = 更新列表.Count(p => !p.是否可选) == 0;
            // An empty list, or one with nothing ticked, gives false.
            是否已选更新 = 更新列表.Count(p => p.选择状态) > 0;
            // Any property change on a listed item recomputes 是否已选更新 through the handler below.
            更新列表.RegistPropertyChanged(PackageItem_PropertyChanged);
        }

        void PackageItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            是否已选更新 = 更新列表.Count(p => p.选择状态) > 0;
        }
        public void EnableReadyInstall()
        {

        }
        public override int SumErrorCount()
        {
            return 0;
        }
    }
}
