/*
 * Code-behind for a user control whose constructor only loads the XAML layout and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// AnswerNotePage.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerNotePage : UserControl
    {

        public AnswerNotePage()
        {
            InitializeComponent();
        }
    }
}
