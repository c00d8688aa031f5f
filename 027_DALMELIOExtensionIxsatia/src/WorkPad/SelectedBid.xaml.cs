/*
 * Lets the user pick one bid package from the solution's tender data and copy it into the bid's
 * basic information. The constructor reads Data.xml, fills Model.ListData with one ResultInfo per
 * Item, and decides whether 标段组编号 is visible. Checking a radio button records the selection and
 * whether joint bidding is allowed. Confirming writes the selection and the joint-bid flag into
 * data models and may switch to a cached pad. Cancelling restores the pad handed to the
 * constructor.
 */
namespace DALMELIO.Extension.Ixsatia.WorkPad {
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    using DALMELIO.Core;
    using DALMELIO.Core.Controls.MessageBox;
    using DALMELIO.Core.Util;
    using DALMELIO.Core.ViewModels;

    public partial class SelectedBid : UserControl {
        public class Model : ViewModel {
            /// <summary>
            /// Defaults to true, so 标段组编号 stays visible until the constructor has read 是否采用标段组.
            /// </summary>
            private bool _标段组编号_Visible = true;

            /// <summary>
            /// A plain auto-property with no change notification. The constructor assigns it once,
            /// before DataContext is set, so bindings see the filled collection.
            /// </summary>
            public ObservableCollection<ResultInfo> ListData { get; set; }

            public bool 标段组编号_Visible {
                get { return _标段组编号_Visible; }
                set {
                    this.SetProperty(ref this._标段组编号_Visible, value, "标段组编号_Visible");
                }
            }

            /// <summary>
            /// Stays false until a package whose 是否接受联合体 is exactly "是" is checked.
            /// </summary>
            private bool _canUseUniteTB;

            public bool CanUseUniteTB {
                get { return _canUseUniteTB; }
                set { this.SetProperty(ref this._canUseUniteTB, value, "CanUseUniteTB"); }
            }
        }

        /// <summary>
        /// One row per Item element in Data.xml. Every field keeps the raw string read from the
        /// XML, and 是否接受联合体 is later compared with "是".
        /// </summary>
        public class ResultInfo {
            public string 标包名称 { get; set; }
            public string 标包编码 { get; set; }
            public string 标段主要内容 { get; set; }
            public string 最高投标限价限价 { get; set; }
            public string 暂列金额 { get; set; }
            public string 备注 { get; set; }
            
            public string 是否接受联合体 { get; set; }
        }


        /// <summary>
        /// Null until a radio button is checked. Button_Click uses this to refuse confirming
        /// without a selection.
        /// </summary>
        private ResultInfo curSelectedInfo = null;
        /// <summary>
        /// The pad that was active before this one, kept only so Cancel can restore it.
        /// </summary>
        private object oldWorkPad = null;

        public Model model {
            get;
            set;
        }

        public SelectedBid(object oldPad) {
            model = new Model();

            oldWorkPad = oldPad;
            // For example, a WordDir of D:\Sln gives D:\Sln\招标书\GEFile\Data.xml. If Load throws
            // here, the constructor does not catch it.
            string dataPath = Path.Combine(DALMELIO.Core.GEB7ServiceManager.SlnService.CurrentSln.WordDir, "招标书", "GEFile", "Data.xml");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(dataPath);

            var xmlEle = xmlDoc.SelectSingleNode("/DALMELIO/基本信息/项目情况") as XmlElement;
            var v = xmlEle.GetValue("是否采用标段组");
            // Only the exact text "是" shows 标段组编号; any other value hides it.
            model.标段组编号_Visible = v == "是" ? true : false;

            XmlNode xmldocRoot = xmlDoc.SelectSingleNode("/DALMELIO/基本信息/标包信息/标包信息");
            model.ListData = new ObservableCollection<ResultInfo>();
            // Each Item child becomes one ResultInfo, in document order. With no Item children,
            // the list stays empty.
            foreach (XmlElement item in xmldocRoot.SelectNodes("Item")) {
                ResultInfo info = new ResultInfo();
                info.标包编码 = item.GetValue("标包编码");
                info.标包名称 = item.GetValue("标包名称");
                info.标段主要内容 = item.GetValue("标段主要内容");
                info.最高投标限价限价 = item.GetValue("最高投标限价限价");
                info.暂列金额 = item.GetValue("暂列金额");
                info.备注 = item.GetValue("备注");
                info.是否接受联合体 = item.GetValue("是否接受联合体");
                model.ListData.Add(info);
            }

            // DataContext is set before InitializeComponent, so XAML bindings find the filled
            // model as soon as the controls are built.
            DataContext = model;

            this.InitializeComponent();
        }

        private void RadioButtonchecked_Checked(object sender, RoutedEventArgs e) {
            // The selection is read from ParaInfos rather than from the sender, so it is whichever
            // row the list reports as selected when the event fires.
            curSelectedInfo = ParaInfos.SelectedValue as ResultInfo;

            if (model != null) {
                model.CanUseUniteTB = curSelectedInfo.是否接受联合体 == "是";
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            if (curSelectedInfo != null) {
                try {
                    DataModel dm = new DataModel("投标基本信息/标包信息/标包信息");

                    // Only the first Item under the bid's 标包信息 node receives the chosen package's
                    // values.
                    var datamodelitem = new DataModel(dm.Node.SelectSingleNode("Item"));

                    datamodelitem.SetValue("标包编码", curSelectedInfo.标包编码);
                    datamodelitem.SetValue("标包名称", curSelectedInfo.标包名称);
                    datamodelitem.SetValue("标段主要内容", curSelectedInfo.标段主要内容);
                    datamodelitem.SetValue("最高投标限价限价", curSelectedInfo.最高投标限价限价);
                    datamodelitem.SetValue("暂列金额", curSelectedInfo.暂列金额);
                    datamodelitem.SetValue("备注", curSelectedInfo.备注);
                    datamodelitem.SetValue("是否接受联合体", curSelectedInfo.是否接受联合体);
                    // && binds before ?:, so the text is "True" only when the package allows joint
                    // bids and the checkbox is checked. For example, allowed but unchecked gives
                    // "False".
                    var testCheck = model.CanUseUniteTB && UseUniteTB.IsChecked.ToSafeBoolean() ? Boolean.TrueString : Boolean.FalseString;

                    (new DataModel("示范文本/投标/商务标"))?.SetValue("是否接受联合体投标", testCheck);
                    (new DataModel("示范文本/投标/投标文件"))?.SetValue("是否接受联合体投标", testCheck);

                    // The pad switch happens only if that key is already cached. Otherwise the
                    // values are still written, but the active pad stays as it is.
                    if (DALMELIO.Core.GEB7ServiceManager.WorkBenchService.Cache.ContainsKey("/DALMELIO.BaseInfo;component/UI/WorkPad/BaseInfo2.xaml?GUID=")) {
                        DALMELIO.Core.GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = DALMELIO.Core.GEB7ServiceManager.WorkBenchService.Cache["/DALMELIO.BaseInfo;component/UI/WorkPad/BaseInfo2.xaml?GUID="];
                    }
                }
                catch (Exception ex) {
                    // Failures are only logged: the user sees no message, and the pad is not
                    // switched if the error came before the switch.
                    DALMELIO.Core.GEB7Logger.Error("切换标段信息", ex);
                }
            }
            else {
                // Shown when confirming before any radio button has been checked.
                MessageInfo.ShowWarningInfo("请先选择标段");
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e) {
            // Restores the pad captured in the constructor, which is null if null was passed in.
            DALMELIO.Core.GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = oldWorkPad;
        }
    }
}
