using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework.Models
{
    /// <summary>
    /// frmConfirm with a "save the project" check box beside its buttons (GMessageHelper.QuestionWithSave);
    /// IsDoSave holds the box.
    /// </summary>
    public class frmConfirmWithSave : frmConfirm
    {
        readonly CheckBox chk_Save = new CheckBox { Content = "保存工程", Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        public frmConfirmWithSave(string msg, bool dosave) : base(msg)
        {
            chk_Save.IsChecked = dosave;
            Grid.SetRow(chk_Save, 1);
            ((Grid)Content).Children.Add(chk_Save);
        }

        public bool IsDoSave
        {
            get { return chk_Save.IsChecked == true; }
        }
    }
}
