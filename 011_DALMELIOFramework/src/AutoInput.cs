/*
 * Labeled text-input control whose look comes from a theme style keyed by its type; the class
 * itself only declares the dependency properties that the style binds to. Value, Required and
 * ReadOnly bind two-way by default, while Label, LabelWidth and TextWidth are display settings.
 * When a hosting Page loads, LoadResourcesFromFile may swap Label for a text looked up through
 * LabelFrom.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 长文本输入框
    /// </summary>
    public class AutoInput : ComponentBase
    {
        /// <summary>
        /// Registers every property before any instance exists and points DefaultStyleKey at this
        /// type, so WPF picks the AutoInput style rather than the inherited ComponentBase one.
        /// </summary>
        static AutoInput()
        {
            // Label is typed object, so it can hold text or any other content; until set it reads
            // as the default string "Label".
            LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(AutoInput), new PropertyMetadata("Label"));
            LabelFromProperty = DependencyProperty.Register("LabelFrom", typeof(string), typeof(AutoInput), new PropertyMetadata(""));
            // FrameworkPropertyMetadata() gives Value a null default; BindsTwoWayByDefault makes a
            // plain binding write changes back to its source without Mode=TwoWay.
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(AutoInput),
                new FrameworkPropertyMetadata()
                {
                    BindsTwoWayByDefault = true
                }
            );
            // Required and ReadOnly default to false and also bind two-way by default.
            RequiredProperty = DependencyProperty.Register("Required", typeof(bool), typeof(AutoInput),
                new FrameworkPropertyMetadata()
                {
                    BindsTwoWayByDefault = true
                }
              );
            ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(AutoInput),
             new FrameworkPropertyMetadata()
             {
                 BindsTwoWayByDefault = true
             }
           );
            // Widths are typed object with boxed double defaults (160 and 300), so any value is
            // accepted here and its meaning is left to whatever binds to it.
            LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(object), typeof(AutoInput), new PropertyMetadata(160d));
            TextWidthProperty = DependencyProperty.Register("TextWidth", typeof(object), typeof(AutoInput), new PropertyMetadata(300d));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoInput), new FrameworkPropertyMetadata(typeof(AutoInput)));

        }

        public AutoInput()
        {
            // The wrapper never takes keyboard focus itself; only elements inside its template
            // can.
            this.Focusable = false;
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

        /// <summary>
        /// 标签资源来源
        /// </summary>
        public static readonly DependencyProperty LabelFromProperty;

        public string LabelFrom
        {
            get { return (string)GetValue(LabelFromProperty); }
            set { SetValue(LabelFromProperty, value); }
        }

        /// <summary>
        /// Replaces Label only when LabelFrom is set: the callback gets LabelFrom as key and the
        /// current label text as fallback. With Page's reader, Label "Name" and LabelFrom "User" on
        /// page type EditPage look up "EditPage.User", storing "Name" there on first use.
        /// </summary>
        public override void LoadResourcesFromFile(System.Func<string, string, string> resources)
        {
            if (!string.IsNullOrEmpty(LabelFrom))
            {
                Label = resources(LabelFrom, Label.ToSafeString(""));
            }
        }


        /// <summary>
        /// <see cref="Value"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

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
        /// <see cref="Required"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty RequiredProperty;

        /// <summary>
        /// 是否必填
        /// </summary>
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
        /// <see cref="ReadOnly"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty;
        /// <summary>
        /// 只读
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


        public static readonly DependencyProperty TextWidthProperty;

        /// <summary>
        /// 文本输入框宽度
        /// </summary>
        public object TextWidth
        {
            get
            {
                return GetValue(TextWidthProperty);
            }
            set
            {
                SetValue(TextWidthProperty, value);
            }
        }


        #endregion
    }
}
