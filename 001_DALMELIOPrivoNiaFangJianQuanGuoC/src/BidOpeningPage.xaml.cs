/*
 * A page deriving from the framework Page, with its content defined in the paired XAML markup.
 */
using DALMELIO.Framework;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    public partial class BidOpeningPage : DALMELIO.Framework.Page
    {
        public BidOpeningPage()
        {
            // Loads the XAML-declared controls into this page.
            InitializeComponent();
        }
    }
}
