/*
 * Framework RadioButton: behaves as GRadioButton, but uses the theme style keyed by this type and
 * takes XAML content as Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    [ContentProperty("Content")]
    public class RadioButton : GRadioButton
    {
        static RadioButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
        }
    }
}
