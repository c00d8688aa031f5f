/*
 * Builds the progress page. The constructor fills three text blocks from an XML file that sits
 * beside the executing assembly, then binds the view to a ProgressModel over the shared root view
 * model. The XML is read after InitializeComponent because the named text blocks only exist from
 * that point.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.WixBA.PageView
{
    /// <summary>
    /// ProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressView : UserControl
    {
        public ProgressView(RootViewModel root)
        {
            this.InitializeComponent();
            this.IntiInfo();

            this.DataContext = new ViewModel.ProgressModel(root);
        }

        public string GetBinaryPath()
        {
            string strFilePath = Assembly.GetExecutingAssembly().CodeBase;

            int nPos = "file:///".Length;
            int nEndPos = strFilePath.LastIndexOf('/');
            string strBianryPath = strFilePath.Substring(nPos, nEndPos - nPos);

            return strBianryPath;
        }

        private void IntiInfo()
        {
            Assembly objAssembly = Assembly.GetExecutingAssembly();

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Path.Combine(this.GetBinaryPath(), "DALMELIO.WixBA.InterfaceShowInfo.xml"));

            // Only the root's direct children with a matching name are used, and a later duplicate
            // overwrites an earlier one.
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                if (node.Name == "Name")
                {
                    Name.Text = (node as XmlElement).GetAttribute("Value");
                }
                if (node.Name == "Desc")
                {
                    Type.Text = (node as XmlElement).GetAttribute("Value");
                }
                if (node.Name == "DetailedType")
                {
                    DetailedType.Text = (node as XmlElement).GetAttribute("Value");
                }
            }
        }

    }
}
