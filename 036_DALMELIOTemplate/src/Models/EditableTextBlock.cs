using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALMELIO.Template.Models
{
    /// <summary>
    /// 可就地编辑的文字：IsInEditMode 为真时显示输入框，否则显示文字。
    /// </summary>
    public class EditableTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(true));
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock),
            new PropertyMetadata(false, (d, e) => ((EditableTextBlock)d).Refresh()));

        private readonly TextBlock block = new TextBlock();
        private readonly TextBox box = new TextBox();

        public EditableTextBlock()
        {
            block.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            box.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Refresh();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private void Refresh()
        {
            Content = IsInEditMode ? (UIElement)box : block;
            if (IsInEditMode) box.Focus();
        }
    }
}
