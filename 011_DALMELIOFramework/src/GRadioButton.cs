/*
 * Defines a radio-button component that keeps its check state and group name as notifying CLR
 * properties and exposes its selection value through dependency properties. ItemValue joins Value
 * and Content: Value wins when it is set, otherwise Content is used. Each setter skips equal
 * values and then raises PropertyChanged, so a container such as VerticalRadioGroup can listen for
 * IsChecked changes and read ItemValue. The static constructor makes WPF look up a default style
 * keyed by this type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;


namespace DALMELIO.Framework
{
    /// <summary>
    ///     <para>G7高级组合选择框</para>
    /// </summary>
    [ContentProperty("Content")]
    public class GRadioButton : ComponentBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for IsChecked and GroupName. These are plain fields, not dependency
        /// properties, so changes are announced only through PropertyChanged.
        /// </summary>
        private bool _isChecked;
        private string _groupName;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(GRadioButton), new PropertyMetadata(default(object)));

        /// <summary>
        ///     单选框是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        /// <summary>
        ///     用于将单选框绑定到分组，属性包括Show和Value，值为show分组的Value值
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName == value) return;
                _groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        /// <summary>
        ///     当Value为null时，取Content的值，否则取Value的值
        /// </summary>
        public object ItemValue => Value ?? Content;

        /// <summary>
        ///     单选框的Value值,与 <see cref="Content" /> 组成 <see cref="ItemValue" />,在属性值为 <see langword="null" />的情况下
        ///     <see cref="ItemValue" /> 的值等于 <see cref="Content" />
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set
            {
                // Assigning through this setter raises both the ItemValue and Value notices.
                // Writes that reach ValueProperty through SetValue directly, such as from a
                // binding, skip this setter and raise neither.
                if (Equals(Value, value)) return;
                SetValue(ValueProperty, value);
                RaisePropertyChanged("ItemValue");
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Hides the inherited Content with a property registered on this type whose default is the
        /// string "Content". With no Value set, ItemValue is that string. For example, Value null
        /// and Content "Yes" give ItemValue "Yes".
        /// </summary>
        public new static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(GRadioButton), new PropertyMetadata("Content"));

        /// <summary>
        ///     单选框的Content值用于显示文字，用其默认显示区域,与 <see cref="Value" /> 组成 <see cref="ItemValue" />,在属性值为.
        ///     <see langword="null" />的情况下 <see cref="ItemValue" /> 的值等于 <see cref="Content" />
        /// </summary>
        public new object Content
        {
            get { return GetValue(ContentProperty); }
            set
            {
                if (Equals(Content, value)) return;
                // ItemValue is announced before Content because ItemValue depends on this value
                // whenever Value is null.
                SetValue(ContentProperty, value);
                RaisePropertyChanged("ItemValue");
                RaisePropertyChanged("Content");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        static GRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GRadioButton),
                new FrameworkPropertyMetadata(typeof(GRadioButton)));
        }
    }
}
