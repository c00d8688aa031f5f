/*
 * Defines a templated container that shows a header above a set of UI elements declared as its
 * XAML content. Children is the content property, so elements written inside the tag go into an
 * ObservableCollection. That collection is created on first access. The header defaults to the
 * text "ItemList" and can be drawn with HeaderTemplate. When HeaderFrom holds a key,
 * LoadResourcesFromFile replaces Header with the text the delegate returns.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace DALMELIO.Framework {
    [ContentProperty("Children")]
    public class ItemList : ComponentBase {

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(ItemList), new PropertyMetadata("ItemList"));


        public static readonly DependencyProperty HeaderFromProperty =
            DependencyProperty.Register("HeaderFrom", typeof(string), typeof(ItemList), new PropertyMetadata(""));


        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate", typeof(DataTemplate), typeof(ItemList), new PropertyMetadata(null));


        public ItemList() {
            this.Focusable = false;
        }

        static ItemList() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemList), new FrameworkPropertyMetadata(typeof(ItemList)));
        }

        public object Header {
            get {
                return this.GetValue(HeaderProperty);
            }
            set {
                this.SetValue(HeaderProperty, value);
            }
        }
        public string HeaderFrom {
            get {
                return (string)this.GetValue(HeaderFromProperty);
            }
            set {
                this.SetValue(HeaderFromProperty, value);
            }
        }

        /// <summary>
        /// Header is set whenever HeaderFrom is non-empty, and no binding check is made here,
        /// unlike in Block. The current header, converted to text, is the delegate's second
        /// argument.
        /// </summary>
        public override void LoadResourcesFromFile(Func<string, string, string> resources) {
            if (!string.IsNullOrEmpty(this.HeaderFrom))
                this.Header = resources(this.HeaderFrom, this.Header.ToSafeString());
        }

        public DataTemplate HeaderTemplate {
            get {
                return (DataTemplate)this.GetValue(HeaderTemplateProperty);
            }
            set {
                this.SetValue(HeaderTemplateProperty, value);
            }
        }



        /// <summary>
        /// This stays null until InternalChildren is first read, and then one collection is kept
        /// for the life of the control.
        /// </summary>
        ObservableCollection<UIElement> _uIElementCollection;
        protected internal ObservableCollection<UIElement> InternalChildren {
            get {
                if (_uIElementCollection == null) {
                    _uIElementCollection = new ObservableCollection<UIElement>();
                }
                return _uIElementCollection;
            }
        }



        /// <summary>
        /// The Content setting makes designer serializers write out the collection's items rather
        /// than replacing the collection object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<UIElement> Children {
            get {
                return InternalChildren;
            }
        }
    }
}
