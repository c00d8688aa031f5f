/*
 * Single-line labeled input control; its appearance is a theme style keyed by this type, and the
 * class declares the dependency properties that style binds to. Value, Required and ReadOnly bind
 * two-way by default; Label, Watermark and the widths are display options. On page load
 * LoadResourcesFromFile may replace Label through LabelFrom, and LabelTextWidth derives a narrower
 * width from LabelWidth.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 普通输入框
    /// </summary>
    public class Input : ComponentBase
    {
        static Input()
        {
            // Unlike AutoInput, Label here is a string, so only text can be assigned; it reads
            // "Label" until set.
            LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(Input), new PropertyMetadata("Label"));
            LabelFromProperty = DependencyProperty.Register("LabelFrom", typeof(string), typeof(Input), new PropertyMetadata(""));
            WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(Input), new PropertyMetadata(""));
            // Null default; two-way by default so bound sources receive changes without
            // Mode=TwoWay.
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(Input),
                new FrameworkPropertyMetadata()
                {
                    BindsTwoWayByDefault = true
                }
              );
            // Required and ReadOnly default to false and, like Value, bind two-way by default.
            RequiredProperty = DependencyProperty.Register("Required", typeof(bool), typeof(Input),
                new FrameworkPropertyMetadata()
                {
                    BindsTwoWayByDefault = true
                }
          );
            ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Input),
             new FrameworkPropertyMetadata()
             {
                 BindsTwoWayByDefault = true
             }
         );
            // LabelWidth defaults to 160, and LabelTextWidth subtracts 25 from it.
            LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(object), typeof(Input), new PropertyMetadata(160d));
            // NaN is how WPF expresses Auto for a Width, so where TextWidth is bound to a Width
            // the text area sizes itself; TextMinWidth defaults to 200.
            TextWidthProperty = DependencyProperty.Register("TextWidth", typeof(object), typeof(Input), new PropertyMetadata(double.NaN));
            TextMinWidthProperty = DependencyProperty.Register("TextMinWidth", typeof(object), typeof(Input), new PropertyMetadata(200d));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Input), new FrameworkPropertyMetadata(typeof(Input)));

        }

        public Input()
        {
            // Only elements inside the template, not this wrapper, can take keyboard focus.
            this.Focusable = false;
        }

        #region 属性

        //标签
        /// <summary>
        /// <see cref="Label"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty LabelProperty;

        /// <summary>
        /// The string cast on read holds because the property is registered as string.
        /// </summary>
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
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
        /// Does nothing when LabelFrom is empty; otherwise the callback receives LabelFrom and the
        /// current label as fallback, and its result becomes the new Label. Under Page, LabelFrom
        /// "Phone" on page type UserPage reads or seeds the key "UserPage.Phone".
        /// </summary>
        public override void LoadResourcesFromFile(System.Func<string, string, string> resources)
        {
            if (!string.IsNullOrEmpty(LabelFrom))
            {
                Label = resources(LabelFrom, Label.ToSafeString(""));
            }
        }

        /// <summary>
        /// <see cref="Watermark"/>依赖属性
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty;

        /// <summary>
        /// 水印
        /// </summary>
        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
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

        /// <summary>
        /// Computed from LabelWidth on each read and not a dependency property, so it raises no
        /// change notification. Widths over 25 lose 25 (160 gives 135); 25 or less are returned
        /// unchanged (20 gives 20). The value goes through ToSafeString and ToSafeDouble, so any
        /// LabelWidth type is read through its text form.
        /// </summary>
        public double LabelTextWidth
        {
            get
            {
                var width = GetValue(LabelWidthProperty).ToSafeString("").ToSafeDouble();
                return width > 25 ? width - 25 : width;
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

        public static readonly DependencyProperty TextMinWidthProperty;
        /// <summary>
        /// 文本输入框宽度
        /// </summary>
        public object TextMinWidth
        {
            get
            {
                return GetValue(TextMinWidthProperty);
            }
            set
            {
                SetValue(TextMinWidthProperty, value);
            }
        }
        #endregion
    }
}
