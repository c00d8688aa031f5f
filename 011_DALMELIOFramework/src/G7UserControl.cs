/*
 * User control that hands its DataSource property down as the DataContext of its content, so the
 * content binds against a value set apart from the control's own DataContext, which is left as it
 * is.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Gen7.0之后的控件
    /// </summary>
    public class G7UserControl : UserControl
    {
        public G7UserControl()
        {
            this.Initialized += Geb7UserControl_Initialized;
        }

        private void Geb7UserControl_Initialized(object sender, EventArgs e)
        {
            // Only content present at initialization gets the binding; content assigned later is
            // not bound to DataSource.
            FrameworkElement fe = this.Content as FrameworkElement;
            if (fe != null)
            {
                System.Windows.Data.Binding binding = new System.Windows.Data.Binding()
                {
                    Source = this,
                    Path = new PropertyPath("DataSource")
                };
                System.Windows.Data.BindingOperations.SetBinding(fe, FrameworkElement.DataContextProperty, binding);
            }
        }

        /// <summary>
        /// Defaults to null, which the content then sees as its DataContext until a value is set.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object),
            typeof(G7UserControl), new PropertyMetadata(null));

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
    }
}
