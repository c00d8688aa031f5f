/*
 * Lets the user pick one row of a list in a grid. SelectItem follows the row of the first selected
 * cell. OK or the title bar keeps it and Cancel clears it, and the caller reads it after the
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public partial class frmSingleSelect : Window
    {
        /// <summary>
        /// 选择项
        /// </summary>
        public object SelectItem { get; set; }

        public frmSingleSelect(System.Collections.IEnumerable list)
        {
            InitializeComponent();
            dtlist.ItemsSource = list;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectItem = null;
            Close();
        }

        private void Dtlist_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                // When the selection becomes empty, [0] throws; the error is shown and SelectItem
                // keeps its last value.
                SelectItem = dtlist.SelectedCells[0].Item;
            }
            catch(System.Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
        }
    }
}
