/*
 * Defines a templated control that shows a label beside a string value. Value binds two-way by
 * default. Its look comes from a default style keyed to the Block type. The three width properties
 * are stored as object, with double defaults of 160 for LabelWidth and 300 for TextWidth and
 * TextMinWidth. LoadResourcesFromFile can replace Label with text returned for the LabelFrom key.
 * LabelTextWidth works out a narrower width from LabelWidth.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DALMELIO.Framework {
    public class Block : ComponentBase {

        /// <summary>
        /// The text "Label" is shown until Label is set, bound, or replaced through LabelFrom.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(Block), new PropertyMetadata("Label"));


        /// <summary>
        /// While this is empty, LoadResourcesFromFile leaves Label unchanged.
        /// </summary>
        public static readonly DependencyProperty LabelFromProperty =
            DependencyProperty.Register("LabelFrom", typeof(string), typeof(Block), new PropertyMetadata(""));


        /// <summary>
        /// Because BindsTwoWayByDefault is set, a binding on Value written in XAML passes edits
        /// back to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(Block), new FrameworkPropertyMetadata() {
                BindsTwoWayByDefault = true
            });

        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register("LabelWidth", typeof(object), typeof(Block), new PropertyMetadata(160.0));



        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register("TextWidth", typeof(object), typeof(Block), new PropertyMetadata(300.0));


        public static readonly DependencyProperty TextMinWidthProperty =
            DependencyProperty.Register("TextMinWidth", typeof(object), typeof(Block), new PropertyMetadata(300.0));



        public Block() {
            // The Block itself takes no keyboard focus.
            this.Focusable = false;
        }

        static Block() {
            // Without this override the control would look up its base type's default style
            // instead of one keyed to Block.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Block), new FrameworkPropertyMetadata(typeof(Block)));
        }

        public string Label {
            get {
                return (string)this.GetValue(LabelProperty);
            }
            set {
                this.SetValue(LabelProperty, value);
            }
        }


        public string LabelFrom {
            get {
                return (string)this.GetValue(LabelFromProperty);
            }
            set {
                this.SetValue(LabelFromProperty, value);
            }
        }

        /// <summary>
        /// The delegate gets the LabelFrom key and the current Label text. Nothing happens when
        /// Label is data-bound, because setting a local value would replace that binding.
        /// </summary>
        public override void LoadResourcesFromFile(Func<string, string, string> resources) {
            if (!string.IsNullOrEmpty(this.LabelFrom) && !BindingOperations.IsDataBound(this, LabelProperty))
                this.Label = resources(this.LabelFrom, this.Label.ToSafeString());
        }

        public string Value {
            get {
                return (string)this.GetValue(ValueProperty);
            }
            set {
                this.SetValue(ValueProperty, value);
            }
        }

        public object LabelWidth {
            get { return this.GetValue(LabelWidthProperty); }
            set { this.SetValue(LabelWidthProperty, value); }
        }
        public double LabelTextWidth {
            get {
                // LabelWidth is turned into text and then parsed as a double. For example, 160
                // gives 135, while a value of 25 or less, such as 20, is returned unchanged.
                double value = (this.GetValue(LabelWidthProperty).ToSafeString()).ToSafeDouble();
                return value > 25 ? (value - 25) : value;//textblock margin 10+10   +5
            }

        }

        public object TextWidth {
            get { return this.GetValue(TextWidthProperty); }
            set { this.SetValue(TextWidthProperty, value); }
        }
        public object TextMinWidth {
            get { return this.GetValue(TextMinWidthProperty); }
            set { this.SetValue(TextMinWidthProperty, value); }
        }
    }
}
