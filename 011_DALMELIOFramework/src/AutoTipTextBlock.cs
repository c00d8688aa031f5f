/*
 * Text block that trims overflowing text with an ellipsis and shows the full text as a tooltip
 * only when trimming really hides part of it. The constructor binds ToolTip to its own Text
 * through TextWrappingConverter. OnToolTipOpening then measures the text with the current font and
 * cancels the tip, by marking the event handled, when the text fits the control's actual width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DALMELIO.Framework
{
    public class AutoTipTextBlock : TextBlock
    {
        public AutoTipTextBlock()
        {
            this.TextTrimming = TextTrimming.CharacterEllipsis;
            BindingOperations.SetBinding(this, ToolTipProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("Text"),
                Converter = new TextWrappingConverter()
            });
        }

        protected override void OnToolTipOpening(System.Windows.Controls.ToolTipEventArgs e)
        {
            if (this.TextTrimming != TextTrimming.None)
            {
                e.Handled = !IsTextTrimmed();
            }
        }

        private bool IsTextTrimmed()
        {
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            var formattedText = new FormattedText(Text,
                System.Globalization.CultureInfo.CurrentCulture,
                this.FlowDirection,
                typeface, FontSize, Foreground);
            return formattedText.Width > this.ActualWidth;
        }
    }
}
