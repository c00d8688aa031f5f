/*
 * Plain window with only its designer-built content.
 */
using System.Windows;

namespace DALMELIO.Framework
{
    public partial class frmBackground : Window
    {
        public frmBackground()
        {
            InitializeComponent();
           
        }
    }
}
