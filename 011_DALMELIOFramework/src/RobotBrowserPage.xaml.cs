/*
 * Code-behind for a MetroWindow that only loads its XAML-defined content.
 */
namespace DALMELIO.Framework
{
    using System.CodeDom.Compiler;
    using MahApps.Metro.Controls;
    using System.Windows.Markup;
    using System.Windows;
    using CefSharp;

    public partial class RobotBrowser : MetroWindow
    {


        public RobotBrowser()
        {
            this.InitializeComponent();
        }
    }
}
