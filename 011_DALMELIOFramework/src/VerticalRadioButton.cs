/*
 * Extends GRadioButton with a LinkText dependency property that defaults to an empty string. The
 * subclass gets its own default style key, so a separate template from the base button's is looked
 * up.
 */
using System.Windows;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    /// <summary>
    ///     <para>G7高级组合选择框 - 横向布局</para>
    /// </summary>
    [ContentProperty("Content")]
    public class VerticalRadioButton : GRadioButton
    {
        public static readonly DependencyProperty LinkTextProperty = DependencyProperty.Register(
            nameof(LinkText),
            typeof(object), typeof(VerticalRadioButton), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     单选框右侧的链接文字
        /// </summary>
        public object LinkText
        {
            get { return GetValue(LinkTextProperty); }
            set
            {
                // As with the base properties, only this setter raises the LinkText notice; values
                // written through SetValue directly skip it.
                if (Equals(LinkText, value)) return;
                SetValue(LinkTextProperty, value);
                RaisePropertyChanged("LinkText");
            }
        }

        static VerticalRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalRadioButton),
                new FrameworkPropertyMetadata(typeof(VerticalRadioButton)));
        }
    }
}
