/*
 * Builds a CommonListModel from the parent path joined by "/" to the node's template path and
 * makes it the DataContext, passing no border type and no control reference.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Controls
{
	/// <summary>
	/// GroupListControl.xaml 的交互逻辑
	/// </summary>
	public partial class GroupListControl : UserControl
	{
		private CommonListModel model;

		public GroupListControl(string path, XmlNode control, bool readOnly = false)
		{
			InitializeComponent();
			string templateName = string.Empty;
			// Only the presence of a Path attribute is checked, so even an empty Path overrides
			// Template.
			if (control.Attributes["Path"] != null)
				templateName = control.GetValue("Path");
			else
				templateName = control.GetValue("Template");
			model = new CommonListModel(path + "/" + templateName, control, readOnly, "", null);
			this.DataContext = model;
		}
	}
}
