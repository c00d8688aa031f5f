/*
 * Empty base type for items placed in ComplexInputGroup.Children.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class ComplexInputItem : ComponentBase
    {
    }

    
}
