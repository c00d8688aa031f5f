using System.Drawing;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// 选择证书类型: CA lock, phone certificate or the shared mutual-recognition CA.
    /// </summary>
    public class frmSelect : Form
    {
        /// <summary>
        /// CA锁 starts checked, and radio buttons in one container exclude each other, so exactly
        /// one kind is always selected.
        /// </summary>
        private readonly RadioButton rbLock = new RadioButton { Text = "CA锁", Checked = true, AutoSize = true, Location = new Point(20, 20) };
        private readonly RadioButton rbPhone = new RadioButton { Text = "手机移动证书", AutoSize = true, Location = new Point(20, 50) };
        private readonly RadioButton rbShared = new RadioButton { Text = "全国共享互认CA", AutoSize = true, Location = new Point(20, 80) };

        public frmSelect()
        {
            Text = "选择证书类型";
            ClientSize = new Size(260, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            // Setting DialogResult on a button closes the dialog with that result. AcceptButton
            // and CancelButton map Enter and Esc to them.
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(60, 120) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(150, 120) };
            Controls.AddRange(new Control[] { rbLock, rbPhone, rbShared, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 选择的证书类型
        /// </summary>
        public SelectCA.CA方式类型 CAType
        {
            get
            {
                if (rbPhone.Checked) return SelectCA.CA方式类型.手机移动证书;
                if (rbShared.Checked) return SelectCA.CA方式类型.全国共享互认CA;
                // CA锁 is also the fallback when neither other button is checked.
                return SelectCA.CA方式类型.CA锁;
            }
        }
    }
}
