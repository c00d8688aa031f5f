using System.Drawing;
using System.Windows.Forms;

namespace DALMELIO.Framework.Models
{
    /// <summary>
    /// Half-transparent full-screen backdrop owning a WinForms dialog (GMessageHelper.ShowDialogWithProcessBg).
    /// </summary>
    public class frmServiceBg : Form
    {
        public frmServiceBg()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // Covers only the primary screen, so other monitors are not dimmed.
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.Black;
            Opacity = 0.3;
            TopMost = false;
        }
    }
}
