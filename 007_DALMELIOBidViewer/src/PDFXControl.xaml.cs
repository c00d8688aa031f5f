/*
 * User control that shows the PDF view owned by a PdfModel, which is also its DataContext.
 * Opening, printing, exporting and closing are all forwarded to that view.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BidViewer
{
    /// <summary>
    /// PDFXControl.xaml 的交互逻辑
    /// </summary>
    public partial class PDFXControl : UserControl
    {
        public PdfModel Model;

        public PDFXControl()
        {
            this.InitializeComponent();

            Model = new PdfModel();
            this.DataContext = Model;
            // The model constructor creates the view, so the view exists before it is placed in
            // host.
            this.host.Child = Model.View;
        }

        public UserControl OpenFile(string path, bool isReadOnly, bool isShowBookMark)
        {
            Model.View.OpenFile(path);
            // Returns the control itself, so a caller can open the file and place the control in
            // one step.
            return this;
        }

        internal void Print()
        {
            Model.View.Print();
        }

        internal void ExportDocument()
        {
            Model.View.Export();
        }

        internal void Close()
        {
            try
            {
                // Close errors are written to the console and do not propagate to the caller.
                Model.View.CloseDocument();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
