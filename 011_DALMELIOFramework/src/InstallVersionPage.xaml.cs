/*
 * Code-behind for a dialog window that closes only through its OK or Cancel button. Each button
 * sets DialogResult to true or false and then closes. The Closing handler refuses any close while
 * DialogResult is still null, such as one from the title bar. Errors in these handlers go to
 * ServiceManager.LogAndShow.
 */
#pragma warning disable

using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DALMELIO.Framework
{
	public partial class InstallVersionPage : Window
	{
		public InstallVersionPage()
		{
			this.InitializeComponent();
		}

            private void btn_OK_Click(object sender, RoutedEventArgs e)
            {
                try
                {
                    this.DialogResult = true;
                    this.Close();
                }
                catch (Exception exc)
                {
                    ServiceManager.LogAndShow(exc);
                }
            }

            private void btn_Cancel_Click(object sender, RoutedEventArgs e)
            {
                try
                {
                    this.DialogResult = false;
                    this.Close();
                }
                catch (Exception exc)
                {
                    ServiceManager.LogAndShow(exc);
                }
            }

            private void Window_Closing(object sender, CancelEventArgs e)
            {
                try
                {
                    // A null DialogResult means neither button ran, so the close is cancelled and
                    // the window stays open.
                    if (this.DialogResult == null)
                        e.Cancel = true;
                }
                catch (Exception exc)
                {
                    ServiceManager.LogAndShow(exc);
                }
            }

           }
}
