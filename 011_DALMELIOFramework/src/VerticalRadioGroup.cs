/*
 * Implements a radio-button group control that keeps its string Value and the check state of its
 * GRadioButton children in step. Checking a child copies that child's ItemValue, as a string, into
 * Value. A change of Value then checks each child whose ItemValue equals the new value and
 * unchecks the rest. The children's shared GroupName comes from Group, or from Label while Group
 * is empty, and Label can be replaced from a resource lookup keyed by LabelFrom.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DependencyObject = System.Windows.DependencyObject;

namespace DALMELIO.Framework {
    /// <summary>
    ///     <para>G7高级组合选择框组 - 横向布局</para>
    /// </summary>
    [ContentProperty("Children")]
    [TemplatePart(Name = "grdRoot2", Type = typeof(Grid))]
    public class VerticalRadioGroup : ComponentBase {
        /// <summary>
        /// Label position, defaulting to Center. It drives TopLabelVisible and CenterLabelVisible
        /// and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty = DependencyProperty.Register(
            nameof(LabelVerticalAlignment), typeof(VerticalGroupLabelVerticalAlignment),
            typeof(VerticalRadioGroup), new FrameworkPropertyMetadata(VerticalGroupLabelVerticalAlignment.Center) {BindsTwoWayByDefault = true});

        public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register(
            nameof(LabelWidth), typeof(object), typeof(VerticalRadioGroup), new PropertyMetadata(160d));

        /// <summary>
        /// Group defaults to an empty string, which lets OnLabelChanged push Label into the
        /// children's GroupName.
        /// </summary>
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            nameof(Group), typeof(object), typeof(VerticalRadioGroup), new PropertyMetadata("", OnGroupChanged));

        /// <summary>
        ///     第一行的标题文字，用于显示该组单选框的说明文字
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(object), typeof(VerticalRadioGroup), new PropertyMetadata("Lable", OnLabelChanged));

        public static readonly DependencyProperty LabelFromProperty = DependencyProperty.Register(
            nameof(LabelFrom), typeof(string), typeof(VerticalRadioGroup), new PropertyMetadata(""));

        /// <summary>
        ///     单选框文本Id 
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(string), typeof(VerticalRadioGroup), new FrameworkPropertyMetadata {PropertyChangedCallback = OnValueChanged, BindsTwoWayByDefault = true});

        public static readonly DependencyProperty RequiredProperty = DependencyProperty.Register(
            nameof(Required), typeof(bool), typeof(VerticalRadioGroup),
            new FrameworkPropertyMetadata {BindsTwoWayByDefault = true});

        public VerticalRadioGroup() {
            Focusable = false;
        }

        /// <summary>
        /// Only the children present when initialization runs are subscribed. Buttons added to
        /// Children later are not watched, so checking them does not update Value.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            foreach (var item in Children) {
                item.PropertyChanged += Item_PropertyChanged;
            }
        }

        /// <summary>
        ///     模板载入
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // The grdRoot2 grid becomes the validation adorner site, so error decoration is drawn
            // around that grid instead of the whole control.
            var checkbox = (Grid) GetTemplateChild("grdRoot2");
            Validation.SetValidationAdornerSite(this, checkbox);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var radiobtn = sender as GRadioButton;
            // Only a change to checked updates Value. Unchecked events, including those raised
            // when OnValueChanged clears the other buttons, are ignored, which stops the two
            // handlers from looping. For example, checking a button with Content "B" and no Value
            // sets Value to "B".
            if (e.PropertyName == "IsChecked")
                if (radiobtn.IsChecked)
                    Value = radiobtn.ItemValue.ToSafeString();
        }

        /// <summary>
        ///     G7组合选择框标题文字块1 v
        /// </summary>
        public Visibility TopLabelVisible =>
            string.IsNullOrEmpty(Label.ToSafeString()) || LabelVerticalAlignment != VerticalGroupLabelVerticalAlignment.Top
                ? Visibility.Collapsed
                : Visibility.Visible;

        /// <summary>
        ///     G7组合选择框标题文字块2 v
        /// </summary>
        public Visibility CenterLabelVisible =>
            string.IsNullOrEmpty(Label.ToSafeString()) || LabelVerticalAlignment != VerticalGroupLabelVerticalAlignment.Center
                ? Visibility.Collapsed
                : Visibility.Visible;

        /// <summary>
        ///     标题文字出现位置 
        /// </summary>
        public VerticalGroupLabelVerticalAlignment LabelVerticalAlignment {
            // Changing this raises no notice for TopLabelVisible or CenterLabelVisible, which are
            // computed on each read. For example, Label "Sex" with Center makes only
            // CenterLabelVisible Visible, and an empty Label collapses both.
            get { return (VerticalGroupLabelVerticalAlignment) GetValue(LabelVerticalAlignmentProperty); }
            set { SetValue(LabelVerticalAlignmentProperty, value); }
        }

        /// <summary>
        ///     标题的宽度
        /// </summary>
        public object LabelWidth {
            get { return GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        private static void OnGroupChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var c = sender as VerticalRadioGroup;
            // Label is the fallback only when the converted new group value is null. Only children
            // already in the collection are renamed; buttons added later keep their own GroupName.
            foreach (var r in c.Children) r.GroupName = e.NewValue.ToSafeString() ?? c.Label.ToSafeString();
        }

        /// <summary>
        ///     设置单选框的Show - Value 如果为空值 则用Label替代
        /// </summary>
        public object Group {
            get { return GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        private static void OnLabelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var c = sender as VerticalRadioGroup;
            // A non-empty Group takes priority, so a Label change renames the children only while
            // Group is empty.
            if (!string.IsNullOrEmpty(c.Group.ToSafeString()))
                return;
            foreach (var r in c.Children) r.GroupName = e.NewValue.ToSafeString();
        }

        /// <summary>
        ///     单选框的标题文字
        /// </summary>
        public object Label {
            get { return GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        ///     标题来源表引用
        ///     <para>支持数据表：m_conversion</para>
        /// </summary>
        public string LabelFrom {
            get { return (string) GetValue(LabelFromProperty); }
            set { SetValue(LabelFromProperty, value); }
        }

        public override void LoadResourcesFromFile(Func<string, string, string> resources) {
            // The lookup receives the LabelFrom key and the current label text. Its result
            // replaces Label, which in turn runs OnLabelChanged.
            if (!string.IsNullOrEmpty(LabelFrom)) Label = resources(LabelFrom, Label.ToSafeString());
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var c = d as VerticalRadioGroup;
            // Each child is set by comparing its ItemValue with the new string, so only matching
            // buttons end up checked and all others are unchecked. For example, Value "B" checks
            // the button whose ItemValue is "B".
            foreach (var r in c.Children)
                r.IsChecked = r.ItemValue.Equals(e.NewValue);
        }

        /// <summary>
        ///     绑定的实体字段名
        /// </summary>
        public string Value {
            get { return (string) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool Required {
            get { return (bool) GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        private ObservableCollection<GRadioButton> _uIElementCollection;

        protected internal ObservableCollection<GRadioButton> InternalChildren {
            get {
                // The collection is created on first access and the same instance is returned
                // afterward, so Children and InternalChildren always share it.
                if (_uIElementCollection == null) {
                    _uIElementCollection = new ObservableCollection<GRadioButton>();
                }

                return _uIElementCollection;
            }
        }

        /// <summary>
        /// Content serialization writes the buttons inside the collection rather than replacing the
        /// collection. With ContentProperty("Children"), buttons nested in XAML are added here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<GRadioButton> Children {
            get { return InternalChildren; }
        }

        static VerticalRadioGroup() {
            // Makes WPF look up the default style keyed by VerticalRadioGroup, whose template is
            // expected to supply the grdRoot2 part declared on the class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalRadioGroup),
                new FrameworkPropertyMetadata(typeof(VerticalRadioGroup)));
        }
    }
}
