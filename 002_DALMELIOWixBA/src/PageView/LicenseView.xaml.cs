/*
 * Shows the license page. On construction it loads license.rtf from the application's base
 * directory into the rich text box, then binds the view to a LicenseModel built from the shared
 * root view model.
 */
using System;
using System.Windows.Controls;
using System.IO;
using System.Windows.Documents;
using System.Windows;
namespace DALMELIO.WixBA.PageView
{
    /// <summary>
    /// LicenseView.xaml 的交互逻辑
    /// </summary>
    public partial class LicenseView : UserControl
    {
        public LicenseView(RootViewModel root)
        {
            InitializeComponent();
            string strRtfFile = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "license.rtf");
            LoadTFR(this.myRichtextbox, strRtfFile);
            this.DataContext = new ViewModel.LicenseModel(root);
        }

        private void LoadTFR(RichTextBox rtb, string rtfFileName)
        {
            // The range spans the whole document, so Load replaces any existing content with the
            // RTF instead of inserting into it.
            TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

            // The file is opened read-only; a missing file leaves the text box empty.
            if (File.Exists(rtfFileName))
            {
                using (FileStream fs = new FileStream(rtfFileName, FileMode.Open, FileAccess.Read))
                {
                    textRange.Load(fs, DataFormats.Rtf);
                }
            }

        }

    }
}
