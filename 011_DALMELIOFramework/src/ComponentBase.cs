/*
 * Base control for the framework's inputs: a no-op resource hook that Page calls on load, a
 * HasErrors flag, a ResourceLocator, and IDataErrorInfo members that forward to the DataContext.
 * The indexer maps one of this control's bound dependency properties to its binding path and asks
 * the DataContext for that path's error.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class ComponentBase: Control, IDataErrorInfo
    {
        static ComponentBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentBase), new FrameworkPropertyMetadata(typeof(ComponentBase)));
        }
        /// <summary>
        /// Does nothing here; subclasses with a *From key override it to replace their text through
        /// the supplied (key, fallback) function.
        /// </summary>
        public virtual void LoadResourcesFromFile(Func<string,string,string> resources)
        {

        }

        public static readonly DependencyProperty HasErrorsProperty =
          DependencyProperty.Register("HasErrors", typeof(bool),
          typeof(ComponentBase), new PropertyMetadata(false));

        public bool HasErrors
        {
            get
            {
                return (bool)GetValue(HasErrorsProperty);
            }
            set
            {
                SetValue(HasErrorsProperty, value);
            }
        }

        /// <summary>
        /// Example: Value bound with Path UserName; a query for "Value" finds the bound Value
        /// property and returns DataContext["UserName"]. Returns null when the DataContext lacks
        /// IDataErrorInfo or no bound property has that name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string val = null;
                var elemn = this.DataContext as IDataErrorInfo;
                if (elemn != null)
                {
                    // PropertyFilterOptions.All includes unset properties too, so every dependency
                    // property of the control is visited.
                    foreach (System.ComponentModel.PropertyDescriptor item in System.ComponentModel.TypeDescriptor.GetProperties(this, new Attribute[] {
                        new System.ComponentModel.PropertyFilterAttribute(System.ComponentModel.PropertyFilterOptions.All) } ))
                    {
                        var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(item);

                        if (dpd != null)
                        {
                            var bExp = this.GetBindingExpression(dpd.DependencyProperty);
                            if (bExp != null)
                            {
                                if (dpd.DependencyProperty.Name.Equals(columnName))
                                {
                                    if (bExp?.ParentBinding != null)
                                    {
                                        string propName = bExp.ParentBinding.Path.Path;
                                        val = elemn[propName];
                                    }

                                    // The first bound property with that name ends the search,
                                    // whether or not its binding supplied a path.
                                    break;
                                }
                            }
                        }
                    }
                }

                return val;
            }
        }

        /// <summary>
        /// Passes through the DataContext's object-level error, or null.
        /// </summary>
        public string Error
        {
            get
            {
                string val = null;
                var elemn = this.DataContext as IDataErrorInfo;
                if (elemn != null)
                {
                    val = elemn.Error;
                   
                }

                return val;
            }

        }

        /// <summary>
        /// Each instance gets its own locator tied to Application.Current as it is at construction.
        /// </summary>
        private ResourceLocator _resourceLocator = new ResourceLocator();
        protected ResourceLocator ResourceLocator { get => _resourceLocator; set => _resourceLocator = value; }
    }
}
