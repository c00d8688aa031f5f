/*
 * Defines a templated search control with a watermark, a two-way text value, a two-way read-only
 * flag, a text width and a search command, all as dependency properties. The default style keyed
 * to SearchBox supplies its look. SearchBoxWidth converts between TextWidth and a combined width
 * that is 60 larger.
 */
using System.Windows;
using System.Windows.Input;

namespace DALMELIO.Framework {
    public class SearchBox : ComponentBase {

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(string), typeof(SearchBox), new PropertyMetadata(""));


        /// <summary>
        /// This binds two-way by default, so typed text flows back to a bound source without
        /// Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(string), typeof(SearchBox), new FrameworkPropertyMetadata() {
              BindsTwoWayByDefault = true
          });


        /// <summary>
        /// ReadOnly also binds two-way by default, and its default is false.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(SearchBox), new FrameworkPropertyMetadata() {
                BindsTwoWayByDefault = true
            });

        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register("TextWidth", typeof(object), typeof(SearchBox), new PropertyMetadata(200.0));

        public static readonly DependencyProperty SearchCommandProperty =
          DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(SearchBox), new PropertyMetadata(null));

        public SearchBox() {
            // The SearchBox itself takes no keyboard focus.
            this.Focusable = false;
        }

        static SearchBox() {
            // Without this override the control would use its base type's default style instead of
            // one keyed to SearchBox.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        public string Watermark {
            get {
                return (string)this.GetValue(WatermarkProperty);
            }
            set {
                this.SetValue(WatermarkProperty, value);
            }
        }

        public string Value {
            get {
                return (string)this.GetValue(ValueProperty);
            }
            set {
                this.SetValue(ValueProperty, value);
            }
        }
        public bool ReadOnly {
            get {
                return (bool)this.GetValue(ReadOnlyProperty);
            }
            set {
                this.SetValue(ReadOnlyProperty, value);
            }
        }

        public object TextWidth {
            get { return this.GetValue(TextWidthProperty); }
            set { this.SetValue(TextWidthProperty, value); }
        }

        //搜索框和按钮是一个整体，调整宽度时希望调整搜索框拖放的==TextWidth + 按钮宽度

        public double SearchBoxWidth {
            get {
                // With the invariant culture, a string width such as "200.5" parses the same under
                // any locale. The default 200 yields 260.
                double value = System.Convert.ToDouble(this.GetValue(TextWidthProperty), System.Globalization.CultureInfo.InvariantCulture);
                return value + 60;
            }
            set {
                // The setter stores a double. Setting 260 stores 200 in TextWidth, and the getter
                // then returns 260 again.
                this.SetValue(TextWidthProperty, value - 60);
            }
        }


        /// <summary>
        /// There is no default command, so this is null until it is set or bound.
        /// </summary>
        public ICommand SearchCommand {
            get {
                return (ICommand)this.GetValue(SearchCommandProperty);
            }
            set {
                this.SetValue(SearchCommandProperty, value);
            }
        }

    }


}
