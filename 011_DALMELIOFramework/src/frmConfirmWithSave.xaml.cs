using System.Windows;

namespace DALMELIO.Framework.Models
{
    /// <summary>
    /// Confirmation with a "save the project" check box (GMessageHelper.QuestionWithSave); IsDoSave holds the box.
    /// </summary>
    public partial class frmConfirmWithSave : Window
    {
        public frmConfirmWithSave(string msg, bool dosave)
        {
            InitializeComponent();
            txt_Msg.Text = msg;
            chk_Save.IsChecked = dosave;
        }

        public bool IsDoSave
        {
            get { return chk_Save.IsChecked == true; }
        }

        private bool Result = false;

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.DialogResult = Result;
        }
    }
}
