/*
 * Wraps a viewer main page taken from the service locator and forwards title, version, tool pads,
 * work pad and popped-up pad to that page's view model. Opening a file picks the first viewer
 * region module that accepts the path, sets it as the current solution's module, asks it for a
 * page model, wires that to a view shown as the work pad, and records the path as recent. If no
 * module accepts the path or the chosen one returns no model, the path is removed from the recent
 * list and an exception is thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class ViewerWorkBench
    {
        private ViewerMainPage _page;

        /// <summary>
        /// Becomes true on the first read of Page and stays true; ViewModel reads Page, so using
        /// any forwarding property also sets it.
        /// </summary>
        public bool IsInit { get; private set; }
        public ViewerMainPage Page
        {
            get
            {
                IsInit = true;
                return _page;
            }
        }
        private ViewerMainPageModel ViewModel
        {
            get
            {
                // Null when the DataContext is not a ViewerMainPageModel, in which case every
                // forwarding property throws.
                return Page.DataContext as ViewerMainPageModel;
            }
        }
        public ViewerWorkBench()
        {
            _page = CommonServiceLocator.ServiceLocator.Current.GetInstance<ViewerMainPage>();
        }

        public string MainTitle
        {
            get
            {
                return ViewModel.VersionInfo;
            }
            set
            {
                ViewModel.VersionInfo = value;
            }
        }
        public string MainVers
        {
            get
            {
                return ViewModel.Version;
            }
            set
            {
                ViewModel.Version = value;
            }
        }
        public ObservableCollection<NavTool> ToolPads
        {
            get { return ViewModel.ToolPads; }
            set { ViewModel.ToolPads = value; }
        }
        public UserControl WorkPad
        {
            get { return ViewModel.WorkPad; }
            set { ViewModel.WorkPad = value; }
        }
        public UserControl PoppedUpPad
        {
            get { return ViewModel.PoppedUpPad; }
            set { ViewModel.PoppedUpPad = value; }
        }

        public void TryOpenFile(string filepath)
        {
            GViewerRegion regionModule = null;
            // FindAll keeps module order, so when several modules accept the path the earliest one
            // wins.
            var cs = ServiceManager.SlnService.Modules.FindAll(p => p is GViewerRegion);
            foreach (GViewerRegion item in cs)
            {
                if (item != null && item.AcceptSln(filepath))
                {
                    regionModule = item;
                    break;
                }
            }
            if (regionModule == null)
            {
                RecentlyLogHelper.Viewer.RemoveRecently(filepath);
                throw new Exception($"文件已损坏或不支持，无法查看！");
            }
            // Set before AcceptAndOpen, so the module stays assigned even if opening then fails.
            ServiceManager.SlnService.CurrentSln.Module = regionModule;
            var viewmodel = regionModule.AcceptAndOpen(filepath);
            if (viewmodel == null)
            {
                RecentlyLogHelper.Viewer.RemoveRecently(filepath);
                throw new Exception($"文件已损坏或不支持，无法查看！");
            }
            WorkPad = ViewLocator.AutoWireViewModel(viewmodel) as UserControl;
            // Recorded only once the view is in place, so a failed open never adds the path.
            RecentlyLogHelper.Viewer.AddRecently(filepath);
        }
    }
}
