/*
 * Headed container: XAML child elements go into an observable Children list, and the header is
 * plain content or shaped by an optional HeaderTemplate used by the type-keyed theme style. On
 * page load the header text can be replaced through HeaderFrom, the same way input controls
 * replace Label.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    [ContentProperty("Children")]
    public class GroupList : ComponentBase
    {
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty HeaderFromProperty;

        public static readonly DependencyProperty HeaderTemplateProperty;


        static GroupList()
        {
            // Header is typed object and reads as the string "GroupList" until set.
            HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(GroupList), new PropertyMetadata("GroupList"));
            // An empty HeaderFrom makes LoadResourcesFromFile leave Header untouched.
            HeaderFromProperty = DependencyProperty.Register("HeaderFrom", typeof(string), typeof(GroupList), new PropertyMetadata(""));
            // A null default means no custom header template is supplied.
            HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(GroupList), new PropertyMetadata(null));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupList), new FrameworkPropertyMetadata(typeof(GroupList)));

        }



        #region 属性

        /// <summary>
        /// 表头
        /// </summary>
        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }


        public string HeaderFrom
        {
            get { return (string)GetValue(HeaderFromProperty); }
            set { SetValue(HeaderFromProperty, value); }
        }

        /// <summary>
        /// Sends HeaderFrom as the key and the current header text as fallback; the returned string
        /// replaces Header, so non-text header content becomes text.
        /// </summary>
        public override void LoadResourcesFromFile(System.Func<string, string, string> resources)
        {
            if (!string.IsNullOrEmpty(HeaderFrom))
            {
                Header = resources(HeaderFrom, Header.ToSafeString(""));
            }
        }





        /// <summary>
        /// 名称模板
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }
            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Created lazily by InternalChildren and kept for the life of the control.
        /// </summary>
        ObservableCollection<System.Windows.UIElement> _uIElementCollection;

        /// <summary>Gets the collection used to generate children for the panel.</summary>
        /// <returns>The collection of child elements.</returns>
        protected internal ObservableCollection<System.Windows.UIElement> InternalChildren
        {
            get
            {
                if (_uIElementCollection == null)
                {
                    _uIElementCollection = new ObservableCollection<System.Windows.UIElement>();
                }
                return _uIElementCollection;
            }
        }

        /// <summary>
        /// Not settable; XAML content and designer serialization add items to the existing list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<System.Windows.UIElement> Children
        {
            get
            {
                return InternalChildren;
            }
        }

        public GroupList()
        {
            // The container itself never takes keyboard focus; only focusable elements inside it
            // can.
            this.Focusable = false;
        }
    }
}
