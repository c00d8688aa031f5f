/*
 * Hosts the evaluation-method settings page and its view model, Model. The page binds a Model
 * built from the current navigation entry's XPath and read-only flag. Model turns each child of
 * the node's Controls extension into a GroupListControl, exposes the method name for display, and
 * offers two commands. Export wraps the bound node's parent in a new 评标办法 root and saves it as
 * XML. Import reads such a file, swaps the matching 评标办法 child of GNode() for the imported
 * element, saves the solution and reloads the workbench.
 */
using DALMELIO.Core;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;

namespace DALMELIO.Evaluation.WorkPad
{
    /// <summary>
    /// EvaluationSetting.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationSetting : UserControl
    {
        private Model model;

        public EvaluationSetting()
        {
            InitializeComponent();
            var currentNav = GEB7ServiceManager.WorkBenchService.CurrentNav;
            // The page is handed over as a WeakReference, so the model's link to it does not by
            // itself keep the page alive.
            model = new Model(currentNav.XPath, currentNav.ReadOnly, new WeakReference(this));
            this.DataContext = model;
        }
    }


    /// <summary>
    /// View model for the settings page, built on DataModel, which supplies Node, XPath,
    /// SetProperty and the typed value getters used below.
    /// </summary>
    public class Model : DataModel
    {
        private ObservableCollection<UserControl> _ctrs = new ObservableCollection<UserControl>();
        private WeakReference parent;
        private string bidEvaluation;
        public Model(string path, bool readOnly, WeakReference parent)
            : base(path)
        {
            this.parent = parent;
            // The base constructor has already run at this point, so Node and XPath are available
            // to InitCtrs.
            InitCtrs(readOnly);
        }

        /// <summary>
        /// 初始化界面类型列表。
        /// </summary>
        private void InitCtrs(bool readOnly)
        {
            //为了创建工程快速
            if (Node.GetExtensionNode("Controls") == null)
            {
                // With no Controls extension, Ctrs stays the empty collection created with the
                // field, so bindings see an empty list rather than null.
                return;
            }

            // The list is filled first and then assigned once through the Ctrs setter, instead of
            // being filled in place.
            ObservableCollection<UserControl> list = new ObservableCollection<UserControl>();

            foreach (XmlNode node in Node.GetExtensionNode("Controls").ChildNodes)
            {
                // Each child node gets one GroupListControl, in document order, built from the
                // model's XPath, that node and the read-only flag.
                var c = new GroupListControl(XPath, node, readOnly);
                list.Add(c);
            }
            Ctrs = list;
        }
        /// <summary>
        /// 界面类型码
        /// </summary>
        public ObservableCollection<UserControl> Ctrs
        {
            set
            {
                SetProperty(ref _ctrs, value);
            }
            get
            {
                return _ctrs;
            }
        }
        /// <summary>
        /// 评标办法显示的值
        /// </summary>
        public string BidEvaluation
        {
            set
            {
                SetProperty(ref bidEvaluation, value);
            }
            get
            {
                // The getter re-reads the value on every call while Visible is true and overwrites
                // the field, so a value set through the setter is replaced on the next read. When
                // not visible, it returns an empty string and leaves the field as it was.
                if(Visible)
                {
                    bidEvaluation = new DataModel("基本信息/项目情况").GetValueAsString("评标办法");
                    return bidEvaluation;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool Visible
        {
            get
            {
                // A new solution never shows the value; otherwise the node's IsImportorExportSet
                // value decides.
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.New)
                {
                    return false;
                }
                return GetValueAsBoolean("IsImportorExportSet");
            }
        }

        #region 导出评标办法

        public RelayCommand SaveCommand
        {
            // Each read of the property creates a new RelayCommand wired to SaveHander.
            get { return new RelayCommand(new RelayCommand.Action(SaveHander)); }
        }

        /// <summary>
        /// 导出评标办法
        /// </summary>
        /// <param name="sender"></param>
        public void SaveHander(object sender)
        {
            bool isSuccess = false;
            try
            {
                SaveFileDialog saveFileDlg = new SaveFileDialog();
                saveFileDlg.Filter = @"评标办法文件(*.xml;)|*.xml;";
                if (saveFileDlg.ShowDialog() == true)
                {
                    XmlDocument doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("评标办法");
                    // The root's content is a copy of the whole parent element of the bound node,
                    // so the file holds 评标办法 wrapping that element and all of its children.
                    root.InnerXml = this.Node.ParentNode.OuterXml;
                    doc.AppendChild(root);
                    doc.Save(saveFileDlg.FileName);
                    isSuccess = true;
                }
            }
            catch (Exception)
            {
                // An exception from the dialog, from building the XML or from saving ends here
                // with only the failure message. A cancelled dialog leaves isSuccess false, so no
                // message is shown.
                MessageInfo.ShowFailInfo("保存失败！");
                return;
            }
            if (isSuccess)
            {
                // The calling thread blocks for one second before the success message appears.
                Thread.Sleep(1000);
                MessageInfo.ShowSuccessInfo("保存成功！");
            }

        }
        #endregion

        #region 导入评标办法

        public RelayCommand ImportCommand
        {
            get { return new RelayCommand(new RelayCommand.Action(ImportHander)); }
        }
        /// <summary>
        /// 导入评标办法
        /// </summary>
        /// <param name="sender"></param>
        public void ImportHander(object sender)
        {
            bool isSuccess = false;
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = @"评标办法文件(*.xml;)|*.xml;";
                string templatepath = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(),
                GEB7ServiceManager.SlnService.CurrentSln.Industry, @"评标办法模板");
                // The dialog starts in the industry's 评标办法模板 folder under the region template only
                // if that folder exists; otherwise the dialog's own default applies.
                if (Directory.Exists(templatepath))
                {
                    fileDialog.InitialDirectory = templatepath;
                }
                if (fileDialog.ShowDialog() == true)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileDialog.FileName);
                    XmlNode node = this.Node.ParentNode;
                    // Only the first 评标办法 element directly under a 评标办法 root is imported, which is
                    // the layout an export produces when the exported parent is itself named 评标办法.
                    XmlNode importNode = doc.SelectSingleNode("评标办法/评标办法");
                    //保存GUID
                    string oldGUID = string.Empty;
                    //保存当前评标办法节点
                    XmlNode oldGUIDNode = null;
                    //克隆节点
                    XmlNode cloneNode = this.Node.OwnerDocument.ImportNode(importNode, true);
                    // When the parent carries a GUID, the 评标办法 child of GNode() with that GUID is
                    // the one replaced. The imported copy takes over its GUID, Name and Code, so
                    // the replacement keeps the current identity.
                    if (node.Attributes["GUID"] != null)
                    {
                        oldGUID = node.GetValue("GUID");
                    }                   
                    if (!string.IsNullOrEmpty(oldGUID))
                    {
                        //获取当前评标办法节点
                        oldGUIDNode = this.GNode().SelectSingleNode("评标办法[@GUID='" + oldGUID + "']");
                        ((XmlElement)cloneNode).SetAttribute("GUID", oldGUID);
                        ((XmlElement)cloneNode).SetAttribute("Name", oldGUIDNode.GetValue("Name"));
                        ((XmlElement)cloneNode).SetAttribute("Code", oldGUIDNode.GetValue("Code"));
                    }
                    else
                    {
                        // Without a GUID, the first 评标办法 child of GNode() is replaced.
                        oldGUIDNode = this.GNode().SelectSingleNode("评标办法");
                    }
                    //克隆节点替换评标办法
                    this.GNode().ReplaceChild(cloneNode, oldGUIDNode);
                    //保存更改后的数据
                    GEB7ServiceManager.SlnService.CurrentSln.SaveData();
                    //重新应用模板
                    GEB7ServiceManager.WorkBenchService.Load();
                    // The data is saved before Load is called, so the change is written before the
                    // workbench is reloaded.
                    isSuccess = true;
                }
            }
            catch (Exception)
            {
                // A failure at any step, including saving or reloading, shows this message, but a
                // replacement already made in the document is not undone.
                MessageInfo.ShowFailInfo("载入失败！");
                return;
            }
            if (isSuccess)
            {
                MessageInfo.ShowSuccessInfo("载入成功！");
            }

        }

        #endregion
    }
}
