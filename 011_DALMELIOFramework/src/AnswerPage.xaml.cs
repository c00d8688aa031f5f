/*
 * Code-behind for the page shown for one selected answer; its constructor only loads the XAML
 * layout, and the answer list gives each new instance an AnswerPageModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// AnswerPage.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerPage : UserControl
    {
        public AnswerPage()
        {
            InitializeComponent();
        }
    }
}
