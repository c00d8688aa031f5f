using System.Collections;
using System.Linq;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace DALMELIO.Extension.Ixsatia.WorkPad
{
    /// <summary>
    /// 项目经理信息: lists the project managers the trading platform returned (the reply's "list").
    /// </summary>
    public class ProjecterInterfaceParas : UserControl
    {
        public ProjecterInterfaceParas(dynamic responses)
        {
            IEnumerable list = responses.list as IEnumerable;
            var grid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true, CanUserAddRows = false };
            // JSON rows become a table of their fields; other rows are shown as they are.
            if (list is JArray array)
            {
                grid.ItemsSource = array.ToObject<System.Data.DataTable>().DefaultView;
            }
            else
            {
                grid.ItemsSource = list?.Cast<object>().ToList();
            }
            Content = grid;
        }
    }
}
