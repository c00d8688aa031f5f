/*
 * View model for a file-browsing window that carries a title and a main pad built from a
 * navigation tree; both properties raise PropertyChanged only when their value changes.
 */
#pragma warning disable

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Windows.Threading;

namespace DALMELIO.Framework
{
    public class ViewerPageModel : NotifyModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string xa;
        public string Title
        {
            get => xa;
            set
            {
                var a = this;
                if (string.Equals(xa, value, StringComparison.Ordinal)) return;
                xa = value;
                a.RaisePropertyChanged("Title");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Controls.UserControl xb;
        public System.Windows.Controls.UserControl MainPad
        {
            get => xb;
            set
            {
                var a = this;
                if (Equals(xb, value)) return;
                xb = value;
                a.RaisePropertyChanged("MainPad");
            }
        }
        /// <summary>
        /// ViewLocator.AutoWireViewModel supplies the view for a NavTreeMainPageModel over the
        /// given tree, and the as-cast leaves MainPad null if that view is not a UserControl. The
        /// title defaults to 浏览文件.
        /// </summary>
        public ViewerPageModel(ObservableCollection<NavMenu> tree, string title = "浏览文件")
        {
            Title = title;
            MainPad = ViewLocator.AutoWireViewModel(new NavTreeMainPageModel(tree)) as UserControl;
        }
    }
}
