/*
 * Editable text item for ComplexInputGroup that only declares bindable properties for its theme
 * style: a string Value, a ReadOnly flag and a TextAlignment. All three bind two-way by default,
 * so XAML bindings write back without an explicit Mode.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class ComplexTextBoxItem: ComplexInputItem
    {
        static ComplexTextBoxItem()
        {
            // Default is null, since FrameworkPropertyMetadata() sets no default value.
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(ComplexTextBoxItem),
                new FrameworkPropertyMetadata()
                {
                    BindsTwoWayByDefault = true
                }
              );
            ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(ComplexTextBoxItem), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true
            }
              );
            // Default is Center rather than the enum's first value, Left; because it binds
            // two-way, a bound source property also receives alignment changes.
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(ComplexTextBoxItem), new FrameworkPropertyMetadata(TextAlignment.Center)
            {
                BindsTwoWayByDefault = true
            }
              );

            // Points WPF at the style keyed by this type instead of the inherited ComponentBase
            // key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComplexTextBoxItem), new FrameworkPropertyMetadata(typeof(ComplexTextBoxItem)));
        }

        #region 属性

        /// <summary>
        /// <see cref="Value"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// <see cref="ReadOnly"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty;

        /// <summary>
        /// <see cref="TextAlignment"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty;

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Reads as false until set, since the registration gives no explicit default.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return (bool)GetValue(ReadOnlyProperty);
            }
            set
            {
                SetValue(ReadOnlyProperty, value);
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }
        #endregion


    }
}
