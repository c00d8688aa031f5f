/*
 * WPF control that creates a SignaturePdf on first LoadFile and forwards signing calls to it.
 * Close, Save and PrintFile use Browser directly, so an earlier LoadFile or GetSealCount must have
 * created it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DALMELIO.Framework
{
    /// <summary>
    /// SignBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class SignBrowser : UserControl
    {
        public SignaturePdf Browser { get; set; }
        public SignBrowser()
        {
            InitializeComponent();
        }
        private void InitBrowser()
        {
            if (this.Browser == null)
            {
                this.Browser = new SignaturePdf();

                
            }
            this.DataContext = this;

        }

        public void LoadFile(string file, bool readOnly = true)
        {
            InitBrowser();
            this.Browser.OpenFile(file, readOnly);
        }
        public int GetSealCount(string file)
        {
            // Only when no SignaturePdf exists yet does this open the file, read-only by default;
            // later calls count seals in the file already open, whatever file is passed.
            if (this.Browser == null)
            {
                LoadFile(file);
            }
            return this.Browser.GetSealCount();
        }

        public void Close()
        {
            this.Browser.Close();
        }

        public void Save()
        {
            this.Browser.Save();
        }
        public void PrintFile(string file)
        {
            this.Browser.Print();

        }
    }
}
