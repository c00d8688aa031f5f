/*
 * Builds a WPF user control where the user ticks entries in a filter tree, and the ticked leaves
 * drive a set of extraction detail views. A private view model reads its configuration node. It
 * builds the tree from SQLite tables listed under "过滤表结构", then creates one SelectDetail per "抽取表"
 * entry under "抽取表结构". Each checkbox click gathers the ticked leaves again and passes them to
 * every detail. Creating the control also sets a stored conversion flag to "False".
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;
using DALMELIO.Core;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// Selecter.xaml 的交互逻辑
    /// </summary>
    public partial class Selecter : UserControl
    {
        private Model model;
        public Selecter()
        {
            // The model is created before InitializeComponent and the DataContext assignment, so
            // bindings see filled collections.
            model = new Model("清单抽取");
            InitializeComponent();
            this.DataContext = model;
            // Passes the current tick states of the tree to every detail once at startup.
            model.UpdateDetail();
            ChangeSignatureFlag();
        }
        /// <summary>
        /// 处理签章
        /// </summary>
        private void ChangeSignatureFlag()
        {
            var SignatureFlag = new DataModel("签章/文件是否已转换");
            // Only a true value is changed. A false value is left as it is.
            if (SignatureFlag.GetValueAsBoolean("Value"))
            {
                SignatureFlag.SetValue("Value", "False");
            }
        }
        private class Model : DataModel
        {
            public Model(string path) : base(path)
            {
                // The tree is built first because InitDetail reads its ticked leaves.
                InitNavs();
                InitDetail(base.Node.SelectSingleNode("抽取表结构"));

            }
            #region 过滤节点
            private ObservableCollection<SelecterNavItem> _navs = new ObservableCollection<SelecterNavItem>();
            public ObservableCollection<SelecterNavItem> Navs
            {
                get { return _navs; }
                set { SetProperty(ref _navs, value); }
            }

            private void InitNavs()
            {
                var filternodes = Node.SelectSingleNode("过滤表结构");
                InitNavs(filternodes, null, null);
            }
            /// <summary>
            /// Each "过滤表" child names a table in "表名", read with parent record p. Each row becomes
            /// an item labelled by the field named in "数据字段". Only rows without a parent go into
            /// Navs.
            /// </summary>
            private void InitNavs(XmlNode node, SelecterNavItem parent, IDataSource p)
            {
                var nodes = node.SelectNodes("过滤表");
                // The database path is the current solution's WordDir combined with this node's
                // "数据" value. InitDetail builds the same path.
                var conStr = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, GetValue("数据").ToSafeString());
                foreach (XmlNode element in nodes)
                {
                    IListDataSource ds = new DBConnHelper(conStr, new List<IParameter>(), "SQLITE").CreateListDataSource(element.GetValue("表名"), p);
                    for (int i = 0; i < ds.Count; i++)
                    {
                        SelecterNavItem item = new SelecterNavItem(ds[i].GetValue("{$" + element.GetValue("数据字段") + "}"), parent, ds[i]);
                        if (parent == null) Navs.Add(item);
                        // Descends into the "过滤表" entries nested in this element, using the
                        // current row as parent record.
                        InitNavs(element, item, ds[i]);

                        // If the row allows recursion for this table, the same level is built
                        // again under this row.
                        if (ds[i].CanRecursive(element.GetValue("表名")))
                        {
                            InitNavs(node, item, ds[i]);
                        }

                    }
                }
            }
            #endregion
            #region 呈现数据 详细页面
            private ObservableCollection<SelectDetail> selectDetails = new ObservableCollection<SelectDetail>();
            public ObservableCollection<SelectDetail> SelectDetails
            {
                get { return selectDetails; }
                set { SetProperty(ref selectDetails, value); }
            }
            public void UpdateDetail()
            {
                ObservableCollection<SelecterNavItem> nodes = new ObservableCollection<SelecterNavItem>();
                GetRealNavItem(Navs, ref nodes);
                foreach (var item in SelectDetails)
                {
                    item.Update(nodes);
                }
            }
            /// <summary>
            /// Collects only leaves whose IsChecked is exactly true. A false or null state is
            /// skipped. A checked item that has children adds nothing itself, only its ticked
            /// leaves.
            /// </summary>
            private void GetRealNavItem(ObservableCollection<SelecterNavItem> navs, ref ObservableCollection<SelecterNavItem> result)
            {
                foreach (var item in navs)
                {
                    if (item.Items.Count > 0)
                    {
                        GetRealNavItem(item.Items, ref result);
                    }
                    else
                    {
                        if (item.IsChecked == true)
                        {
                            result.Add(item);
                        }
                    }

                }
            }
            private void InitDetail(XmlNode node)
            {
                XmlNodeList nodes = node.SelectNodes("抽取表");
                var conStr = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, GetValue("数据").ToSafeString());
                ObservableCollection<SelecterNavItem> nodes2 = new ObservableCollection<SelecterNavItem>();
                // Detail views receive the leaves ticked at construction time. Later changes
                // arrive through UpdateDetail.
                GetRealNavItem(Navs, ref nodes2);
                foreach (XmlNode element in nodes)
                {
                    SelectDetails.Add(new SelectDetail(element, conStr, nodes2));
                }
            }
            public class SelectDetail : ViewModel
            {
                private SelectDetailer content;
                private string header = string.Empty;
                public SelectDetail(XmlNode config, string connect, ObservableCollection<SelecterNavItem> realNavs)
                {
                    Header = config.GetValue("显示名称");
                    Content = new SelectDetailer(config, connect, realNavs);
                }
                public string Header
                {
                    get { return header; }
                    set { SetProperty(ref header, value); }
                }

                public SelectDetailer Content
                {
                    get { return content; }
                    set { SetProperty(ref content, value); }
                }
                /// <summary>
                /// Forwards the new leaf set to the wrapped SelectDetailer.
                /// </summary>
                public void Update(ObservableCollection<SelecterNavItem> RealNavs)
                {
                    content.Update(RealNavs);
                }
            }


            #endregion
        }

        /// <summary>
        /// Any checkbox click rebuilds the whole leaf set from the tree, not only the changed item.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            model.UpdateDetail();
        }
    }
}
