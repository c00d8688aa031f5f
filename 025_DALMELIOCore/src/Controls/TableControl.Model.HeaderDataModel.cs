/*
 * Wraps one child of a table's Controls/Header definition as a column header. Header shows the
 * node's Text value when that attribute exists and the element name otherwise; for example, <单价
 * Text="Price"/> shows Price and <单价/> shows 单价.
 */
using System.Xml;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Controls
{
    public partial class TableControl
    {
        public partial class Model
        {
            //描述 列头数据对象
            public class HeaderDataModel : DataModel
            {
                public HeaderDataModel(XmlNode node) : base(node) { }
                public string Header
                {
                    get
                    {
                        string headerText = string.Empty;
                        if ((this._node as XmlElement).HasAttribute("Text"))
                        {
                            headerText = GetValueAsString("Text", "Header");
                        }
                        else
                        {
                            headerText = this.NodeName;
                        }
                        return headerText;
                    }
                }
            }
        }
    }
}
