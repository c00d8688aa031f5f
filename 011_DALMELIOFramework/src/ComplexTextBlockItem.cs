/*
 * Text item for ComplexInputGroup: XAML child content goes into its Content property, styled by a
 * theme entry keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    [ContentProperty("Content")]
    public class ComplexTextBlockItem : ComplexInputItem
    {
        static ComplexTextBlockItem()
        {
            // Content is typed object and defaults to the string "Content" until set.
            ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ComplexTextBlockItem), new PropertyMetadata("Content"));

            // Without this override the inherited ComponentBase style key would apply.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComplexTextBlockItem), new FrameworkPropertyMetadata(typeof(ComplexTextBlockItem)));
        }

        #region 属性

        //标签
        /// <summary>
        /// <see cref="Content"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ContentProperty;

        public object Content
        {
            get
            {
                return GetValue(ContentProperty);
            }
            set
            {
                SetValue(ContentProperty, value);
            }
        }
        #endregion
    }
}
