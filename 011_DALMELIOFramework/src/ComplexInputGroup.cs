/*
 * Container control whose XAML child content is collected into an observable list of
 * ComplexInputItem objects; its style comes from a theme entry keyed by this type.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 复合输入框
    /// </summary>
    [ContentProperty("Children")]
    public class ComplexInputGroup : ComponentBase
    {
        /// <summary>
        /// Created on the first read of InternalChildren and reused afterwards, so Children never
        /// returns null.
        /// </summary>
        ObservableCollection<ComplexInputItem> _uIElementCollection;

        static ComplexInputGroup()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComplexInputGroup), new FrameworkPropertyMetadata(typeof(ComplexInputGroup)));
        }

        /// <summary>Gets the collection used to generate children for the panel.</summary>
        /// <returns>The collection of child elements.</returns>
        protected internal ObservableCollection<ComplexInputItem> InternalChildren
        {
            get
            {
                if (_uIElementCollection == null)
                {
                    _uIElementCollection = new ObservableCollection<ComplexInputItem>();
                }
                return _uIElementCollection;
            }
        }

        /// <summary>
        /// Read-only property; XAML and designer serialization fill the existing collection in
        /// place instead of assigning a new one.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<ComplexInputItem> Children
        {
            get
            {
                return InternalChildren;
            }
        }

    }
}
