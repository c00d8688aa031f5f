/*
 * Shows an HTML form page in a CefSharp WPF browser and keeps that page's data.json in step with
 * an XML-backed DataModel. Load stores the model, file path and GUID, runs SynchronousData to
 * rewrite data.json from the XML, registers a "jsObj" bridge object once, and then navigates the
 * browser. SynchronousData walks the JSON "items" array, matches each entry to an XML node by
 * name, and fills its value (and for "Tables" entries also its items) either from model values or
 * from table nodes that the private builders turn into JSON text. ReLoad repeats that sync before
 * reloading the page, and the other public members run JavaScript in the page or write values back
 * to the model.
 */
extern alias fw;
using CefSharp;
using CefSharp.Wpf;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml;

using MenuHandler = fw::DALMELIO.Framework.MenuHandler;
namespace DALMELIO.Html
{
    public partial class ChromiumHtml : UserControl
    {
        /// <summary>
        /// Windows character message code, passed to SendKeyEvent so that typed characters reach
        /// the Chromium host as character events.
        /// </summary>
        private const int WM_CHAR = 0x0102;
        private DataModel _Model = null;
        private string _FilePath = string.Empty;
        /// <summary>
        /// Parsed data.json, held as a dynamic JObject so items, name and value can be read as
        /// members; SynchronousData sets it on each run.
        /// </summary>
        private dynamic _Datajson = null;
        /// <summary>
        /// Substituted for the marker character "縣" in the Path, TitleNamePath and IsQualified
        /// attributes read during the sync.
        /// </summary>
        private string _GUID = string.Empty;
        public ChromiumHtml()
        {
            this.InitializeComponent();
            Browser.MenuHandler = new MenuHandler();
            // Each character of WPF text input is forwarded to the browser host one at a time. For
            // example, input "ab" sends two WM_CHAR events. The event is then marked handled, so
            // WPF does not process the same text again.
            Browser.PreviewTextInput += (o, e) =>
            {
                var text = e.Text;
                foreach (var c in text)
                {
                    Browser.GetBrowser().GetHost().SendKeyEvent(WM_CHAR, c, 0);
                }
                e.Handled = true;
            };
        }
        /// <summary>
        /// Set only after a Load reaches the end of its try block. Later Loads skip registration,
        /// so the bridge keeps the SynchroDataEvent that was built with the first model passed in.
        /// </summary>
        private bool RegisterJsObject = false;//不要重复加载。
        /// <summary>
        /// Returns false if any step throws. In that case RegisterJsObject stays false, so the next
        /// call tries to register again.
        /// </summary>
        public bool Load(string fileName, DataModel mode = null, string GUID = null)
        {
            bool ret = false;
            try
            {
                _Model = mode;
                _FilePath = fileName;
                this._GUID = GUID;
                // The sync runs before Address is assigned, so the page reads a data.json that was
                // just rewritten from the model.
                SynchronousData();
                if (RegisterJsObject == false)
                {
                    Browser.RegisterJsObject("jsObj", new SynchroDataEvent(mode));
                }
                Browser.Address = fileName;
                ret = true;
                RegisterJsObject = true;
            }
            catch (Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 同步数据
        /// 把xml数据，同步到data.JSON中。
        /// </summary>
        public void SynchronousData()
        {
            // Nothing is read or written unless there is a model whose node has at least one child
            // and a file path is set.
            if (_Model != null && _Model.Node.ChildNodes.Count > 0 && !string.IsNullOrEmpty(_FilePath))
            {
                // First candidate is a data folder beside the parent of the HTML file's directory.
                // For example, C:\site\pages\data.html gives C:\site\data\data.json.
                string _JsondataFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this._FilePath).Substring(0, System.IO.Path.GetDirectoryName(this._FilePath).LastIndexOf("\\")), "data", "data.json");//解决StartPageToolStripMenuItem_Click打开此页面时路径不正确的问题
                // Fallback is a data folder inside the HTML file's own directory, e.g.
                // C:\site\pages\data\data.json.
                if (!System.IO.File.Exists(_JsondataFilePath))
                {
                    //说明此文件不是加载在StartPageToolStripMenuItem_Click中的data.html
                    _JsondataFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this._FilePath), "data", "data.json");
                }
                // If neither candidate exists, the method returns without writing anything.
                if (System.IO.File.Exists(_JsondataFilePath))
                {
                    var jsondata = System.IO.File.ReadAllText(_JsondataFilePath);
                    _Datajson = JsonConvert.DeserializeObject<JObject>(jsondata);//Jsondata  是  data.josn的对象
                    //forms对象
                    foreach (var formsitem in _Datajson.items)
                    {
                        //验证是否能和xml中的node关联
                        if (formsitem.name != null)
                        {
                            // The item's name is used as an XPath relative to the model's node.
                            // Items with no name or no matching node keep their current JSON
                            // content.
                            XmlNode itemNode = (_Model.Node as XmlNode).SelectSingleNode(formsitem.name.Value);
                            if (itemNode != null)
                            {
                                // An exception while filling one item is swallowed. That item
                                // keeps whatever was assigned before the failure, and the loop
                                // moves on to the next item.
                                try
                                {
                                    if (itemNode.Attributes["Path"] != null)
                                    {
                                        //设置 Path 后  可以自动获取数据【还能根据Filter过滤数据】
                                        var path = string.Empty;
                                        // InitPath substitutes the GUID and may append a Filter
                                        // predicate. It returns an empty string if reading the
                                        // attributes fails.
                                        path = InitPath(itemNode);//获取数据路径

                                        // Type "Table": the path addresses one node whose Item
                                        // rows become the value array. The value is only replaced
                                        // when that node has a Controls extension.
                                        if (itemNode.Attributes["Type"] != null && itemNode.GetSafeAttributeValue("Type").Equals("Table"))
                                        {
                                            //这是单个 是Table【指定路径下的node】
                                            var sourceNode = new DataModel(path).Node;
                                            if (sourceNode != null)
                                            {
                                                if ((sourceNode.GetExtensionNode("Controls") != null))
                                                {
                                                    // The builder emits single-quoted JSON-like text,
                                                    // which JArray.Parse accepts. If the builder returns
                                                    // an empty string, Parse throws and the catch leaves
                                                    // this item unchanged.
                                                    formsitem.value = JArray.Parse(InitTBodeDataByNode(sourceNode));
                                                }
                                            }
                                        }
                                        else if (itemNode.Attributes["Type"] != null && itemNode.GetSafeAttributeValue("Type").Equals("Tables"))
                                        {
                                            //这是多个 是Tables【节点名称为Path指定的这些节点 【search】  并绑定到wtable中  集合
                                            //  path示例 Html서식\Json화면\Input_Data\Search\Item[@상품=[金额范围]] 
                                            var sonitemName = itemNode.GetSafeAttributeValue("SonItemsName");
                                            // Type "Tables": the children named by SonItemsName
                                            // under the path node are selected. Each child becomes
                                            // one object, keyed by its own title, in both value
                                            // and items.
                                            var itemNodes = (new DataModel(path).Node as XmlNode).SelectNodes(sonitemName);//获取结构数据
                                            var TitleNamePath = string.Empty;
                                            var IsQualifiedPath = string.Empty;
                                            if (itemNode.Attributes["TitleNamePath"] != null)
                                            {
                                                // The marker is replaced with the page GUID here.
                                                // getItemNameByPathAndGUID later replaces a
                                                // different marker with each child's GUID.
                                                TitleNamePath = itemNode.GetSafeAttributeValue("TitleNamePath").Replace("縣", this._GUID);
                                            }
                                            if (itemNode.Attributes["IsQualified"] != null)
                                            {
                                                IsQualifiedPath = itemNode.GetSafeAttributeValue("IsQualified").Replace("縣", this._GUID);
                                            }
                                            // Rows and column definitions are built from the same
                                            // node list. Each title key therefore appears in both
                                            // arrays in the same order.
                                            formsitem.value = JArray.Parse(InitTBodeDataByNodes(itemNodes, TitleNamePath, IsQualifiedPath));//赋值value
                                            formsitem.items = JArray.Parse(IniteTHeadDataByNodes(itemNodes, TitleNamePath, IsQualifiedPath));//赋值items
                                        }
                                        else
                                        {

                                            //说明 需要直接赋值 Value  和 items
                                            string value = formsitem.value.Value;
                                            // Paths starting with "iif" are passed to Calucate
                                            // first, and its result is used as the path to read.
                                            string datapath = path;
                                            if (path.StartsWith("iif"))
                                            {
                                                datapath = this._Model.Calucate(path);
                                            }
                                            var ValueByXmlPath = (this._Model.GetValue(datapath)).ToSafeString();
                                            // Only when the trimmed values differ is the JSON
                                            // updated and the matching Control's Validated
                                            // attribute set. It becomes "True" for a non-empty
                                            // value and "False" for an empty one.
                                            if (!value.Trim().Equals(ValueByXmlPath.Trim()))
                                            {
                                                formsitem.value.Value = ValueByXmlPath;
                                                ChangeControlValidated(formsitem.name.Value, (_Model.Node as XmlNode).ChildNodes, (!(string.IsNullOrEmpty(ValueByXmlPath))).ToString());
                                            }


                                        }
                                    }
                                    else
                                    {
                                        // Items without a Path whose JSON value is an array get
                                        // the model text parsed as a JArray. An empty model value
                                        // leaves the array as it was, and continue skips the
                                        // scalar comparison below.
                                        if (formsitem.value.GetType().Name.Equals("JArray"))//如果其本身是JArray那么 直接给Json复制
                                        {
                                            string stJson = _Model.GetValue(formsitem.name.Value);
                                            if (!string.IsNullOrEmpty(stJson))
                                            {
                                                JArray myJsonData = JsonConvert.DeserializeObject<JArray>(stJson);
                                                formsitem.value = myJsonData;
                                            }
                                            continue;
                                        }
                                        // Scalar items follow the same compare-then-update rule as
                                        // the Path branch, but the model is read directly by the
                                        // item's name.
                                        string originalValue = formsitem.value.Value;
                                        string modelvalue = _Model.GetValue(formsitem.name.Value);
                                        if (!originalValue.Trim().Equals(modelvalue.Trim()))
                                        {
                                            formsitem.value.Value = modelvalue;
                                            ChangeControlValidated(formsitem.name.Value, (_Model.Node as XmlNode).ChildNodes, (!(string.IsNullOrEmpty(modelvalue))).ToString());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                    }
                    // The whole object is written back even when nothing changed, reformatted by
                    // ConvertJsonString.
                    string s = JsonConvert.SerializeObject(_Datajson);//保存修改的对象
                    s = ConvertJsonString(s);
                    System.IO.File.WriteAllText(_JsondataFilePath, s);
                }
            }
        }

        /// <summary>
        /// Edit sets the page's view_mode to edit and calls the page's validate(), while Viewer
        /// sets preview. Any other state leaves js empty and still passes it to ExecuteJavaScript.
        /// The result is false only if that call throws.
        /// </summary>
        public bool ChangeViewerState(ViewerState state)
        {
            bool ret = false;
            string js = string.Empty;
            try
            {
                switch (state)
                {
                    case ViewerState.Edit:
                        js = "g_data.view_mode='edit';validate();";
                        break;
                    case ViewerState.Viewer:
                        js = "g_data.view_mode='preview'";
                        break;
                }
                HtmlHelper2.ExecuteJavaScript(js, Browser);
                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        public bool GoTo(object dest)
        {
            // The destination's string form becomes the location hash. For example, dest "sec2"
            // runs window.location.hash ='sec2';.
            return HtmlHelper2.ExecuteJavaScript(string.Format("window.location.hash ='{0}';", dest.ToString()), Browser);
        }

        public bool Print()
        {
            return true;
        }

        public bool ReLoad()
        {
            // data.json is rewritten from the current model first, so the reloaded page picks up
            // model changes.
            this.SynchronousData();
            return HtmlHelper2.ExecuteJavaScript("window.location.reload();", Browser);
        }

        public bool Save()
        {
            return true;
        }
        /// <summary>
        /// 另存为PDF
        /// </summary>
        /// <param name="dest"></param>
        /// <returns></returns>
        public bool SaveAs(string dest)
        {
            // Converts the HTML file at _FilePath and returns the helper's result.
            return HtmlHelper.ChangeHtml2PDF(this._FilePath, dest);
        }
        /// <summary>
        /// 获得初始化jqgird列的json
        /// </summary>
        /// <param name="itemNodes"></param>
        /// <returns></returns>
        private string IniteTHeadDataByNodes(XmlNodeList itemNodes, string TitleNamePath, string IsQualifiedPath)
        {
            // Builds an array with one object per child node. Each key is the title found through
            // TitleNamePath with that child's GUID, and each value is its column array. Any
            // exception yields an empty string, which makes the caller's JArray.Parse throw.
            var result = string.Empty;
            try
            {
                StringBuilder jsonstr = new StringBuilder();
                var itemName = string.Empty;
                var IsQualified = false;
                jsonstr.Append("[");
                foreach (XmlNode itemNode in itemNodes)
                {
                    itemName = getItemNameByPathAndGUID(TitleNamePath, itemNode.GetValue("GUID"));
                    // The qualification flag is looked up the same way as the title. When it is
                    // true, the score column is left out of that child's columns.
                    IsQualified = getItemNameByPathAndGUID(IsQualifiedPath, itemNode.GetValue("GUID")).ToBoolean();
                    jsonstr.Append(@"{
                                                   '" + itemName + "':");
                    jsonstr.Append(IniteTHeadDataByNode(itemNode, IsQualified));
                    jsonstr.Append("},");
                }
                // The trailing comma is trimmed before closing. For example,
                // "[{'A':[..]},{'B':[..]}," becomes "[{'A':[..]},{'B':[..]}]", and an empty node
                // list gives "[]".
                result = jsonstr.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// 获得初始化jqgird行的json
        /// </summary>
        /// <param name="itemNodes"></param>
        /// <returns></returns>
        private string InitTBodeDataByNodes(XmlNodeList itemNodes, string TitleNamePath, string IsQualified)
        {
            var result = string.Empty;
            try
            {
                StringBuilder jsonstr = new StringBuilder();

                var itemName = string.Empty;
                jsonstr.Append("[");
                foreach (XmlNode itemNode in itemNodes)
                {
                    // Uses the same title lookup as the header builder, so row objects and column
                    // objects share keys.
                    itemName = getItemNameByPathAndGUID(TitleNamePath, itemNode.GetValue("GUID"));
                    jsonstr.Append(@"{
                                                   '" + itemName + "':");
                    jsonstr.Append(InitTBodeDataByNode(itemNode));
                    jsonstr.Append("},");
                }
                result = jsonstr.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception)
            {
                result = string.Empty;
            }

            return result;
        }
        /// <summary>
        /// The marker "寶" in Path is replaced with guid, and the Value of the addressed node is
        /// returned. Any failure returns an empty string, which then becomes an empty key in the
        /// JSON.
        /// </summary>
        private string getItemNameByPathAndGUID(string Path, string guid)
        {
            string result = string.Empty;
            try
            {
                result = (new DataModel(Path.Replace("寶", guid)).GetValue("Value")).ToString();
            }
            catch (Exception ex)
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// 获得初始化jqgird列的json
        /// </summary>
        /// <param name="tableNode"></param>
        /// <returns></returns>
        private string IniteTHeadDataByNode(XmlNode tableNode, bool IsQualified)
        {
            var result = string.Empty;
            try
            {
                // Each child of Controls/Header is one column. Width is multiplied by 10, so Width
                // 12 gives '120'. A non-numeric Width throws, and the whole result becomes empty.
                var headerNode = tableNode.GetExtensionNode("Controls").SelectSingleNode("Header") as XmlNode;
                StringBuilder jsonstr = new StringBuilder();
                jsonstr.Append(@"[");
                foreach (XmlNode controlNode in headerNode)
                {
                    //如果需要验证 那么不需要输出分值这一列
                    if (IsQualified && (controlNode.Name == "分值")) continue;
                    jsonstr.Append(@"{
                        'prop': '" + controlNode.Name +
                                    @"',
                        'label': '" + controlNode.Name +
                                    @"',
                        'min -width': '" + int.Parse(controlNode.GetValue("Width")) * 10 +
                                    @"'
                    },");
                }
                // The trailing comma after the last column object is removed before the closing
                // bracket.
                result = jsonstr.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception ex)
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// 获得初始化jqgird行的json
        /// </summary>
        /// <param name="itemNode"></param>
        /// <returns></returns>
        private string InitTBodeDataByNode(XmlNode tableNode)
        {
            var result = string.Empty;
            try
            {
                // The header's child nodes fix both the keys and their order in every row.
                var headerNode = tableNode.GetExtensionNode("Controls").SelectSingleNode("Header") as XmlNode;
                StringBuilder jsonstr = new StringBuilder();
                if (headerNode != null)
                {
                    // Item children become rows. When there are none, rows are built from the
                    // children of Controls/Default instead.
                    if (tableNode.SelectNodes("Item").Count > 0)
                    {
                        jsonstr.AppendLine("[");
                        for (int i = 0; i < tableNode.SelectNodes("Item").Count; i++)
                        {
                            var sb = new StringBuilder();
                            sb.Append("{");
                            var n = tableNode.SelectNodes("Item")[i] as XmlElement;//动态增加的节点  手工用<Extension>把增加的项包起来
                            if ((n.Name == "Extension")) continue;
                            for (int j = 0; j < headerNode.ChildNodes.Count; j++)
                            {
                                var controlNode = headerNode.ChildNodes[j];
                                string rowValue = string.Empty;
                                // When a cell node has IsChangeValueToYesorNo set to true, its
                                // boolean value is shown as 是 for true and 否 for false. Otherwise
                                // the raw text is used. A row missing a header column's node
                                // throws here, and the whole result becomes empty.
                                if ((n.SelectSingleNode(controlNode.Name).Attributes["IsChangeValueToYesorNo"] != null && n.SelectSingleNode(controlNode.Name).GetValueAsBoolean("IsChangeValueToYesorNo")))
                                {
                                    rowValue = n.GetValue(controlNode.Name).ToBoolean() ? "是" : "否";
                                }
                                else
                                {
                                    rowValue = n.GetValue(controlNode.Name);
                                }
                                sb.Append("'");
                                sb.Append(controlNode.Name);
                                sb.Append("'");
                                sb.Append(":");
                                sb.Append("'");
                                // Backslashes are doubled first, then single quotes escaped, so
                                // the value stays inside its single-quoted string. For example,
                                // it's becomes it\'s.
                                sb.Append((rowValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'"));
                                sb.Append("'");
                                if (j < headerNode.ChildNodes.Count - 1)
                                {
                                    sb.Append(",");
                                }
                            }
                            sb.AppendLine("}");
                            // A comma follows every row except the last. Three rows give
                            // "{..}\n,{..}\n,{..}\n".
                            if (i < tableNode.SelectNodes("Item").Count - 1)
                            {
                                sb.Append(",");
                            }
                            jsonstr.Append(sb.ToString());
                        }
                        jsonstr.Append("]");
                        result = jsonstr.ToString();
                    }
                    else
                    {
                        // A missing Default node throws, and the catch returns an empty string.
                        var defaultNodeChildNode = tableNode.GetExtensionNode("Controls").SelectSingleNode("Default").ChildNodes;
                        StringBuilder defaultJsonStr = new StringBuilder();

                        // defaultJsonStr is cleared at the start of each pass, so it holds one row.
                        jsonstr.Append("[");
                        for (int i = 0; i < defaultNodeChildNode.Count; i++)
                        {
                            defaultJsonStr.Clear();
                            defaultJsonStr.AppendLine("{");
                            var n = defaultNodeChildNode[i] as XmlElement;

                            for (int j = 0; j < headerNode.ChildNodes.Count; j++)
                            {
                                var controlNode = headerNode.ChildNodes[j];
                                string rowValue = string.Empty;
                                rowValue = n.GetValue(controlNode.Name);


                                defaultJsonStr.Append("'" + controlNode.Name + "':");
                                // Escaping matches the Item branch, so default rows parse the same
                                // way.
                                defaultJsonStr.Append("'" + (rowValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                                if (j < headerNode.ChildNodes.Count - 1)
                                {
                                    defaultJsonStr.Append(",");
                                }

                            }
                            defaultJsonStr.AppendLine("}");
                            // The separating comma is added to the row buffer before that buffer
                            // is copied into jsonstr.
                            if (i < defaultNodeChildNode.Count - 1)
                            {
                                defaultJsonStr.Append(",");
                            }
                            jsonstr.Append(defaultJsonStr.ToSafeString());
                        }
                        jsonstr.Append("]");

                        result = jsonstr.ToSafeString();
                    }
                }


            }
            catch (Exception ex)
            {

                result = string.Empty;
            }

            // When the header node is null, the result stays empty.
            return result;
        }

        /// <summary>
        /// 初始化Path
        /// 【如果需要查询筛选数据  那么Path的最后一个节点的Filter会被赋值】
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string InitPath(XmlNode node)
        {
            var path = string.Empty;
            try
            {
                // For example, Path "A/縣/B" with GUID g gives "A/g/B". With no GUID, or no marker
                // in the path, it is left as written.
                path = node.GetSafeAttributeValue("Path");
                if (!string.IsNullOrEmpty(this._GUID) && path.Contains("縣"))
                {
                    path = path.Replace("縣", this._GUID);
                }
                if (node.Attributes["Filter"] != null)
                {
                    // The value of the node addressed by the Filter attribute is appended as a
                    // predicate. A filter value x turns "A/g/B" into "A/g/B[@Filter='x']".
                    var filstr = (new DataModel(node.GetSafeAttributeValue("Filter"))).GetValueAsString("Value");
                    path = path + "[@Filter='" + filstr + "']";
                }
            }
            catch (Exception ex)
            {
                path = string.Empty;
            }
            return path;
        }
        /// <summary>
        /// 修改控件验证  主要用于履历书
        /// </summary>
        /// <param name="ControlName"></param>
        /// <param name="nodes"></param>
        /// <param name="IsValidated"></param>
        private void ChangeControlValidated(string ControlName, XmlNodeList nodes, string IsValidated)
        {
            // Recursive walk: nodes that have children are descended into, and only childless
            // elements named Control whose ControlName matches are changed.
            foreach (XmlNode node in nodes)
            {
                if (node.HasChildNodes)
                {
                    ChangeControlValidated(ControlName, node.ChildNodes, IsValidated);
                }
                else if (node.Name == "Control" && (node as XmlElement).GetAttribute("ControlName") == ControlName)
                {
                    (node as XmlElement).SetAttribute("Validated", IsValidated);
                    // After setting Validated, ErrorCount is reset to 0 on the Control's parent
                    // and then on the whole model. A failure on the model is ignored.
                    new DataModel(node.ParentNode).SetValue("ErrorCount", 0, true);
                    try
                    {

                        _Model.SetValue("ErrorCount", 0, true);
                    }
                    catch (Exception)
                    {

                    }

                }
            }
        }

        /// <summary>
        /// Round-trips the text through JsonSerializer to re-indent it with four spaces. If
        /// deserializing gives null, for example for the text "null", the input is returned
        /// unchanged.
        /// </summary>
        private string ConvertJsonString(string str)
        {
            //格式化json字符串
            JsonSerializer serializer = new JsonSerializer();
            TextReader tr = new StringReader(str);
            JsonTextReader jtr = new JsonTextReader(tr);
            object obj = serializer.Deserialize(jtr);
            if (obj != null)
            {
                StringWriter textWriter = new StringWriter();
                JsonTextWriter jsonWriter = new JsonTextWriter(textWriter)
                {
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    Indentation = 4,
                    IndentChar = ' '
                };
                serializer.Serialize(jsonWriter, obj);
                return textWriter.ToString();
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// 保存数据至文档
        /// </summary>
        public void SaveData(string xpath, string value)
        {
            // Writes to the model only after Load has supplied one. Before that, the call does
            // nothing.
            if (_Model != null)
                _Model.SetValue(xpath, value, false);
        }
    }
}
