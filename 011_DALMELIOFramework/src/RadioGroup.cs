/*
 * Groups radio buttons under a label and keeps a string Value in step with the checked child, in
 * both directions. Children fills from XAML content; at OnInitialized each child's PropertyChanged
 * is hooked so a newly checked child writes its ItemValue into Value, while OnValueChanged checks
 * every child whose ItemValue equals Value and unchecks the rest. Each child's GroupName follows
 * Group, or follows Label while Group is empty. The template's grdRoot Grid hosts the validation
 * adorner.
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
    [TemplatePart(Name = "grdRoot", Type = typeof(Grid))]
    public class RadioGroup : ComponentBase
    {
        static RadioGroup()
        {
            // Label changes call OnLabelChanged, which can also rename the children's radio group.
            LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(RadioGroup), new PropertyMetadata("Lable", OnLabelChanged));
            LabelFromProperty = DependencyProperty.Register("LabelFrom", typeof(string), typeof(RadioGroup), new PropertyMetadata(""));
            LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(object), typeof(RadioGroup), new PropertyMetadata(160d));
            // Group changes call OnGroupChanged, which pushes the group name to every child.
            GroupProperty = DependencyProperty.Register("Group", typeof(object), typeof(RadioGroup), new PropertyMetadata("", OnGroupChanged));
            // Value binds two-way by default, and its change callback rechecks the children.
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(RadioGroup), new FrameworkPropertyMetadata() { PropertyChangedCallback = OnValueChanged, BindsTwoWayByDefault = true });
            RequiredProperty = DependencyProperty.Register("Required", typeof(bool), typeof(RadioGroup), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioGroup), new FrameworkPropertyMetadata(typeof(RadioGroup)));
        }

        public RadioGroup()
        {
            // The group itself never takes keyboard focus; only elements inside it can.
            this.Focusable = false;
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Only children present when initialization completes are hooked; items added to
            // Children later are not watched.
            foreach (var item in Children)
            {
                item.PropertyChanged += Item_PropertyChanged;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast expects a Grid named grdRoot in the template; the validation adorner is
            // then drawn around that Grid rather than the whole control.
            Grid toolTipTarget = (Grid)this.GetTemplateChild("grdRoot");
            Validation.SetValidationAdornerSite(this, toolTipTarget);
        }

        /// <summary>
        /// 属性改变
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to checked writes Value; unchecking is ignored because the newly
            // checked sibling reports its own value. Checking a child whose ItemValue is 2 sets
            // Value to "2".
            var item = sender as RadioButton;
            if (e.PropertyName == "IsChecked" && item.IsChecked)
            {
                Value = item.ItemValue.ToSafeString("");
            }
        }

        private static void OnLabelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var group = sender as RadioGroup;
            // An explicit Group takes precedence; the label serves as group name only while Group
            // is empty.
            if (!string.IsNullOrEmpty(group.Group.ToSafeString("")))
            {
                return;
            }
            // Only children already in Children at the time of the change are renamed.
            foreach (RadioButton item in group.Children)
            {
                item.GroupName = e.NewValue.ToSafeString("");
            }

        }

        #region 属性
        //标签
        /// <summary>
        /// <see cref="Label"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty LabelProperty;

        public object Label
        {
            get
            {
                return GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        public static readonly DependencyProperty LabelFromProperty;
        public string LabelFrom
        {
            get { return (string)GetValue(LabelFromProperty); }
            set { SetValue(LabelFromProperty, value); }
        }

        public override void LoadResourcesFromFile(System.Func<string, string, string> resources)
        {
            if (!string.IsNullOrEmpty(LabelFrom))
            {
                // Setting Label here fires OnLabelChanged, so the loaded text also becomes the
                // children's GroupName when Group is empty.
                Label = resources(LabelFrom, Label.ToSafeString(""));
            }
        }

        /// <summary>
        /// Computed on each read, with no change notification: Collapsed when the label converts to
        /// empty text, otherwise Visible.
        /// </summary>
        public Visibility LabelVisible
        {
            get
            {
                return string.IsNullOrEmpty(Label.ToSafeString("")) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// <see cref="LabelWidth"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty;
        /// <summary>
        /// 标签宽度
        /// </summary>
        public object LabelWidth
        {
            get
            {
                return GetValue(LabelWidthProperty);
            }
            set
            {
                SetValue(LabelWidthProperty, value);
            }
        }

        //组名
        /// <summary>
        /// <see cref="Group"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty GroupProperty;

        public object Group
        {
            get
            {
                return GetValue(GroupProperty);
            }
            set
            {
                SetValue(GroupProperty, value);
            }
        }
        private static void OnGroupChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var group = sender as RadioGroup;
            foreach (RadioButton item in group.Children)
            {
                // The label text is used only if converting the new group value yields null.
                item.GroupName = e.NewValue.ToSafeString("") ?? group.Label.ToSafeString("");
            }

        }

        //值
        /// <summary>
        /// <see cref="Value"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var group = d as RadioGroup;
            foreach (RadioButton item in group.Children)
            {
                // Every child is set, not only the match: with ItemValues A and B, Value "B"
                // leaves A unchecked and B checked, and a Value matching none unchecks all.
                item.IsChecked = item.ItemValue.Equals(e.NewValue);
            }
        }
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



        //是否必填
        /// <summary>
        /// <see cref="Required"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty RequiredProperty;

        public bool Required
        {
            get
            {
                return (bool)GetValue(RequiredProperty);
            }
            set
            {
                SetValue(RequiredProperty, value);
            }
        }

        /// <summary>
        /// Created lazily on the first read of InternalChildren and reused for the control's
        /// lifetime.
        /// </summary>
        ObservableCollection<RadioButton> _uIElementCollection;

        /// <summary>Gets the collection used to generate children for the panel.</summary>
        /// <returns>The collection of child elements.</returns>
        protected internal ObservableCollection<RadioButton> InternalChildren
        {
            get
            {
                if (_uIElementCollection == null)
                {
                    _uIElementCollection = new ObservableCollection<RadioButton>();
                }
                return _uIElementCollection;
            }
        }

        /// <summary>
        /// XAML child RadioButtons are added to this existing list through ContentProperty; the
        /// list itself cannot be replaced.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<RadioButton> Children
        {
            get
            {
                return InternalChildren;
            }
        }

        #endregion
    }
}
