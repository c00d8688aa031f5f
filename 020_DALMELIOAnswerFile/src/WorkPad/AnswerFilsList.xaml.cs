/*
 * A user control shows the change list under a given XML node path as an editable table and
 * exports it to PDF. The nested Model lazily builds a TableView over the path's 修改变更列表 child. The
 * export button asks for a file name, reads the Item elements under 修改变更列表 of the model's node,
 * turns them into a five-column DataTable and hands it to a report controller for conversion.
 */
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System.Data;
using System.Windows.Controls;
using System.Xml;



namespace DALMELIO.AnswerFile.WorkPad
{
    /// <summary>
    /// AnswerFilsList.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerFilsList : UserControl
    {
        Model model;
        public AnswerFilsList(string _nodePath)
        {
            InitializeComponent();
            NodePath = _nodePath;
            model = new Model(_nodePath);
            this.DataContext = model;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // isloaded starts true, so the first Loaded keeps the model built in the constructor;
            // after Unloaded clears the flag, the next Loaded rebuilds the model and its table
            // from the node path.
            if (isloaded == false)
            {
                model = new Model(NodePath);
                this.DataContext = model;
                isloaded = true;
            }
        }
        bool isloaded = true;
        string NodePath;

        private void SaveToPDF(string filepath, XmlNodeList list)
        {
            DataTable table = new DataTable();
            table.TableName = "答疑对比表";
            table.Columns.Add("序号");
            table.Columns.Add("章节");
            table.Columns.Add("名称");
            table.Columns.Add("变更原内容");
            table.Columns.Add("变更后内容");
            int count = 0;
            // Each Item needs 章节, 名称, 变更原内容 and 变更后内容 children carrying a Value attribute; the row
            // number is the 1-based position, e.g. the third Item gets 3.
            foreach (XmlNode node in list)
            {
                var row = table.NewRow();
                row["序号"] = count + 1;
                row["章节"] = node.SelectSingleNode("章节/@Value").Value;
                row["名称"] = node.SelectSingleNode("名称/@Value").Value;
                row["变更原内容"] = node.SelectSingleNode("变更原内容/@Value").Value;
                row["变更后内容"] = node.SelectSingleNode("变更后内容/@Value").Value;
                table.Rows.Add(row);
                count++;
            }
            DALMELIO.Core.Reports2.ReportController instance = new DALMELIO.Core.Reports2.ReportController();
            instance.ConvertToPDF(filepath, table);
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isloaded = false;
        }

        private void button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (model != null)
            {
                SaveFileDialog openFileDialog = new SaveFileDialog();
                openFileDialog.Filter = "pdf|*.pdf";
                var path = openFileDialog.InitialDirectory + openFileDialog.FileName + ".pdf";
                bool? result = openFileDialog.ShowDialog();
                // Export runs only when the dialog returned true and the list holds at least one
                // Item; otherwise nothing is written.
                if (result.HasValue && result.Value)
                {
                    var list = model.Node.SelectNodes("修改变更列表/Item");
                    if (list != null && list.Count > 0)
                    {
                        SaveToPDF(openFileDialog.FileName, list);
                    }
                }
            }
        }

        public class Model : DataModel
        {
            string NodePath;
            TableView _view;
            /// <summary>
            /// Created on first read and reused, so every later read returns the same table
            /// control.
            /// </summary>
            public TableView View
            {
                get
                {
                    if (_view == null)
                    {
                        _view = new TableView(NodePath + "/修改变更列表");
                    }
                    return _view;
                }
                set
                {
                    SetProperty(ref _view, value);
                }
            }
            public Model(string path)
            : base(path)
            {
                NodePath = path;
            }
        }
    }
}
