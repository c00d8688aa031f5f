/*
 * Hosts a list backed by a CommonListModel built from the parent path plus the node's template
 * path. The model also gets the border type and a weak reference back to this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Controls
{
	/// <summary>
	/// ListControl.xaml 的交互逻辑
	/// </summary>
	public partial class ListControl : UserControl
	{
		private CommonListModel model;

		public ListControl(string path, XmlNode control, string borderType, bool readOnly = false)
		{
			InitializeComponent();
			string templateName = string.Empty;
			if (control.Attributes["Path"] != null)
				templateName = control.GetValue("Path");
			else
				templateName = control.GetValue("Template");
			// A missing border type becomes "None" before it reaches the model.
			if (string.IsNullOrEmpty(borderType))
				borderType = "None";
			model = new CommonListModel(path + "/" + templateName, control, readOnly, borderType, new System.WeakReference(this));
			this.DataContext = model;
		}
	}
}
