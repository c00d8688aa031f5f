/*
 * Hosts a Chromium browser inside a WinForms user control and keeps an HTML page's data/data.json
 * in step with an XML data model. LoadFile stores the model, file path and GUID shared by every
 * other member, runs SynchronousData, registers the jsObj bridge once, and then navigates.
 * SynchronousData walks the items array of data.json, fills each item's value from the model node
 * of the same name, updates Validated flags on matching Control nodes, and rewrites the file as
 * indented JSON. Table and list values are built as single-quoted JSON text by the Init helpers
 * and parsed back with JArray.Parse. LoadFile must run first, because ReLoad, SaveAs and GoTo rely
 * on the stored path and model.
 */
extern alias fw;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using DALMELIO.Core;
using DALMELIO.Core.Documents;
using DALMELIO.Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DALMELIO.Core.Util;

using MenuHandler = fw::DALMELIO.Framework.MenuHandler;
using LifeSpanHandler = fw::DALMELIO.Framework.LifeSpanHandler;
namespace DALMELIO.Html.Controls
{
    /// <summary>
    /// CefSharp Browser
    /// </summary>
    public partial class Browser : UserControl
    {
        /// <summary>
        /// Created in the constructor and docked into the content panel of toolStripContainer; each
        /// navigation, script call and title update goes through this instance.
        /// </summary>
        private ChromiumWebBrowser browser;

        /// <summary>
        /// Set by LoadFile. It is the base for GoTo fragments, for the PDF source in SaveAs and for
        /// locating data.json; while it is empty, SynchronousData does nothing.
        /// </summary>
        private string _FilePath = String.Empty;

        /// <summary>
        /// Set by LoadFile. It replaces the 縣 placeholder in the Path, Filter, TitleNamePath and
        /// IsQualified settings read during synchronisation.
        /// </summary>
        private string _GUID = String.Empty;

        /// <summary>
        /// The model whose Node children describe the page's items by name. While it is null,
        /// SynchronousData and SaveData do nothing.
        /// </summary>
        private DataModel _Model = null;

        /// <summary>
        /// Holds the last parsed contents of data.json, which are re-read and overwritten on each
        /// SynchronousData call.
        /// </summary>
        JObject _Datajson;
        /// <summary>
        /// Set to true after the first LoadFile, so jsObj is registered only once for this browser.
        /// Later calls keep the SynchroDataEvent built from the first call's model.
        /// </summary>
        bool RegisterJsObject = false;

        public Browser()
        {
            InitializeComponent();

            // Must run before the MenuHandler assignment below, because the browser field is null
            // until CreateBrowser assigns it.
            CreateBrowser();

            this.Load += OnLoad;

            browser.MenuHandler = new MenuHandler();
        }

        void OnLoad(object sender, EventArgs e)
        {
        }

        void CreateBrowser()
        {
            // Starts with an empty address; real content is only loaded by LoadFile, GoTo or
            // ReLoad.
            browser = new ChromiumWebBrowser("")
            {
                Dock = DockStyle.Fill
            };
            // LifeSpanHandler and MenuHandler come from the assembly behind the fw extern alias,
            // through the using aliases at the top.
            browser.LifeSpanHandler = new LifeSpanHandler();
            toolStripContainer.ContentPanel.Controls.Add(browser);


            browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            browser.ConsoleMessage += OnBrowserConsoleMessage;
            browser.StatusMessage += OnBrowserStatusMessage;
            browser.TitleChanged += OnBrowserTitleChanged;
            browser.AddressChanged += OnBrowserAddressChanged;
        }

        void OnBrowserConsoleMessage(object sender, ConsoleMessageEventArgs args)
        {
        }

        void OnBrowserStatusMessage(object sender, StatusMessageEventArgs args)
        {
        }

        void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs args)
        {
        }

        void OnBrowserTitleChanged(object sender, TitleChangedEventArgs args)
        {
            // CefSharp raises TitleChanged off the UI thread, so the assignment is marshalled
            // before the control's Text is touched.
            this.InvokeOnUiThreadIfRequired(() =>{this.Text = args.Title;});
        }

        void OnBrowserAddressChanged(object sender, AddressChangedEventArgs args)
        {
        }

        /// <summary>
        /// Returns true once navigation has been requested. Any exception is logged and gives
        /// false. With fileName "C:\doc\html\index.html" and bookmark "sec2", the address loaded is
        /// "C:\doc\html\index.html#sec2".
        /// </summary>
        public bool LoadFile(string fileName, DataModel mode = null,string GUID=null,string bookmark = "")
        { 
            bool b = false;
            try
            {

                _Model = mode;
                _FilePath = fileName;
                this._GUID = GUID;
                // Runs before navigation, so the page reads an up-to-date data.json when it loads.
                SynchronousData();

                // The bridge object is registered before Load is called, so the page being loaded
                // can reach jsObj.
                if (!RegisterJsObject)
                {
                    browser.RegisterJsObject("jsObj", new SynchroDataEvent(mode));
                }
                
                b = true;
                RegisterJsObject = true;
                if (!string.IsNullOrEmpty(bookmark))
                {
                    browser.Load(fileName + "#" + bookmark);
                }
                else
                {
                    browser.Load(fileName);
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("Html_LoadFile:" + ex.Message);
                b = false;
            }
            return b;
        }

        /// <summary>
        /// Pushes the view mode into the page's g_data object. Edit also calls the page's
        /// validate(). Any state other than Edit or Readonly sends an empty script. Exceptions are
        /// swallowed and give false.
        /// </summary>
        public bool ChangeViewerState(ViewerState state)
        {
            bool b = false;
            string script = string.Empty;
            try
            {
                switch (state)
                {
                    case ViewerState.Edit:
                        script = "g_data.view_mode='edit';validate();";
                        break;
                    case ViewerState.Readonly:
                        script = "g_data.view_mode='preview'";
                        break;
                }
                HtmlHelper.ExecuteJavaScript(script, browser);
                b = true;
            }
            catch (Exception ex)
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// Navigates to the stored file again with dest as the fragment, and returns true in every
        /// case that does not throw. A null dest throws at ToString.
        /// </summary>
        public bool GoTo(object dest)
        {
            browser.Load(_FilePath + "#" + dest.ToString());
            return true;
        }

        /// <summary>
        /// Writes fresh model values into data.json first, so the page reload below picks them up.
        /// </summary>
        public bool ReLoad()
        {
            SynchronousData();
            return HtmlHelper.ExecuteJavaScriptforReload("window.location.reload();", browser);
        }

        /// <summary>
        /// Nothing is written here. Model values reach data.json only through SynchronousData, and
        /// they reach the model through SaveData.
        /// </summary>
        public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Refreshes data.json, then converts the stored HTML file to a PDF at dest. Exceptions are
        /// not caught here, but the finally block still closes the HTML document through
        /// DocumentHelper.
        /// </summary>
        public bool SaveAs(string dest)
        {
            try
            {
                SynchronousData();
                return HtmlHelper.ChangeHtml2PDF(this._FilePath, dest);
            }
            finally
            {
                DocumentHelper.CloseFile(this._FilePath, DocType.Html);
            }

        }

        /// <summary>
        /// Syncs only when a model with child nodes and a file path are present. The data file is
        /// looked up in the parent of the HTML file's folder first, and in the HTML folder second.
        /// If neither holds data/data.json, nothing happens.
        /// </summary>
        public void SynchronousData()
        {
            if (_Model != null && _Model.Node != null && _Model.Node.ChildNodes.Count > 0 && !String.IsNullOrEmpty(_FilePath))
            {
                // For _FilePath "C:\doc\html\index.html", the directory is "C:\doc\html". Cutting
                // it at the last backslash gives "C:\doc", so the first candidate is
                // "C:\doc\data\data.json".
                string filepath = Path.Combine(Path.GetDirectoryName(this._FilePath).Substring(0, Path.GetDirectoryName(this._FilePath).LastIndexOf("\\")), "data", "data.json");
                if (!File.Exists(filepath))
                {
                    // The fallback is "C:\doc\html\data\data.json" in the same example.
                    filepath = Path.Combine(Path.GetDirectoryName(this._FilePath), "data", "data.json");
                }
                if (File.Exists(filepath))
                {
                    string json = File.ReadAllText(filepath);
                    _Datajson = JsonConvert.DeserializeObject<JObject>(json);
                    String mode = _Datajson["mode"].ToSafeString();
                    // The rewritten file always carries mode "edit", whatever mode it held before.
                    _Datajson["mode"] = "edit";
                    // Items without a name are left untouched. An item's name is also used as an
                    // XPath relative to the model node to find its configuration node.
                    foreach (JToken item in _Datajson["items"])
                    {
                        if (item["name"] != null)
                        {
                            XmlNode ParentNode = _Model.Node;

                            XmlNode currentnode = _Model.Node.SelectSingleNode(item["name"].ToSafeString());

                            if (currentnode != null)
                            {
                                try
                                {
                                    // Items whose configuration has Path or ValuePath take their
                                    // value from elsewhere in the data, through the XPath built by
                                    // InitPath. All other items take their value from the model
                                    // node of the same name.
                                    if (currentnode.Attributes["Path"] != null || currentnode.Attributes["ValuePath"] != null)
                                    {
                                        string xpath = string.Empty;
                                        xpath = InitPath(currentnode);
                                        if (currentnode.Attributes["Type"] != null && currentnode.GetSafeAttributeValue("Type").Equals("Values"))
                                        {
                                            // If IniteValuesByNodes fails it returns an empty
                                            // string. JArray.Parse then throws, and the catch
                                            // below skips this item, leaving its old value.
                                            item["value"] = JArray.Parse(IniteValuesByNodes(currentnode));

                                        }
                                        else if (currentnode.Attributes["Type"] != null && currentnode.GetSafeAttributeValue("Type").Equals("Table"))
                                        {
                                            // Table takes the single table node at the resolved
                                            // path and emits its rows. If the path finds no node,
                                            // the item keeps its previous value.
                                            XmlNode tablenode = new DataModel(@xpath).Node;
                                            if (tablenode != null)
                                            {
                                                item["value"] = JArray.Parse(InitTBodeDataByNode(tablenode));
                                            }
                                        }
                                        else if (currentnode.Attributes["Type"] != null && currentnode.GetSafeAttributeValue("Type").Equals("Tables"))
                                        { 
                                            XmlNode tablenode = new DataModel(@xpath).Node;
                                            if (tablenode != null)
                                            {
                                            //如果VISIBLE标记为false，清空item和value;
                                                if (tablenode.Attributes["Visible"] != null && new DataModel(@tablenode.GetXPath()).GetValueAsBoolean("Visible") == false)
                                                { 
                                                    item["value"] = JArray.Parse("[]");
                                                    item["items"] = JArray.Parse("[]");
                                                    continue;
                                                }
                                                // SonItemsName names the child table nodes, which
                                                // are selected relative to the resolved table node.
                                                string itemnodename = currentnode.GetSafeAttributeValue("SonItemsName");
                                                XmlNodeList itemlist = tablenode.SelectNodes(itemnodename);
                                                string TitleNamePath = string.Empty;
                                                string IsQualified = string.Empty;
                                                if (currentnode.Attributes["TitleNamePath"] != null)
                                                {
                                                    // 縣 is replaced with _GUID here. A 寶 placeholder
                                                    // left in the path is filled per table with that
                                                    // table's GUID by getItemNameByPathAndGUID.
                                                    TitleNamePath = new DataModel(currentnode).GetValue("TitleNamePath").ToSafeString().Replace("縣", this._GUID);
                                                }
                                                if (currentnode.Attributes["IsQualified"] != null)
                                                {
                                                     IsQualified = new DataModel(currentnode).GetValue("IsQualified").ToSafeString().Replace("縣", this._GUID);
                                                }
                                                // value gets one row array per visible table, and
                                                // items gets one header array per visible table.
                                                // Both helpers apply the same Visible filter and the
                                                // same naming, so their keys line up.
                                                item["value"] = JArray.Parse(InitTBodeDataByNodes(itemlist, TitleNamePath, IsQualified));
                                                item["items"] = JArray.Parse(IniteTHeadDataByNodes(itemlist, TitleNamePath, IsQualified));
                                            }
                                        }
                                        else
                                        {
                                            string old = item["value"].ToSafeString();
                                            string newpath = xpath;
                                            // A path that starts with iif is an expression. It is
                                            // evaluated by the model's Calucate, and the result is
                                            // used as the path to read.
                                            if (xpath.StartsWith("iif"))
                                            {
                                                newpath = _Model.Calucate(xpath);
                                            }
                                            string newstr = new DataModel(null).GetValue(newpath).ToSafeString();
                                            DataModel targetModel = new DataModel(ParentNode.GetXPath() + "/" + item["name"].ToSafeString());
                                            // CheckIsValidated holds comma-separated pairs of the
                                            // form control=value. With "B=1,C=2" and newstr "1": B
                                            // matches, so B is marked False if its model value is
                                            // blank. C does not match, so C is marked True.
                                            if (targetModel.Node.Attributes["CheckIsValidated"] != null)
                                            {
                                                string[] items = targetModel.GetValueAsString("CheckIsValidated").Split(',');
                                                foreach (string item1 in items)
                                                {
                                                    string[] values = item1.Split('=');
                                                    if (newstr.Equals(values[1]))
                                                    {
                                                        if (string.IsNullOrEmpty(_Model.GetValueAsString(values[0]).Trim())) 
                                                        {
                                                            ChangeControlValidated(values[0], _Model.Node.ChildNodes, "False", newstr); 
                                                        }                                                        
                                                    }
                                                    else
                                                    {
                                                        ChangeControlValidated(values[0], _Model.Node.ChildNodes, "True", newstr); 
                                                    }
                                                }
                                        }
                                        // The item is updated only when the trimmed text differs.
                                        // Its own Control is then marked False when the new value
                                        // is empty and True otherwise, before the Pattern and
                                        // Function checks in ChangeControlValidated.
                                        if (!old.Trim().Equals(newstr.Trim())) 
                                            {
                                                item["value"] = newstr;
                                                ChangeControlValidated(item["name"].ToSafeString(), _Model.Node.ChildNodes, (string.IsNullOrEmpty(item["value"].ToSafeString())) == true ? "False" : "True", newstr);
                                            }
                                        }
                                        
                                    }
                                    else if (item["value"].GetType().Name == "JArray")
                                    {
                                        if (currentnode.Attributes["Type"] != null && currentnode.GetSafeAttributeValue("Type").Equals("Checkbox"))
                                        { 
                                            string jsonstr = _Model.GetValue(item["name"].ToSafeString()).ToSafeString();

                                            if (!string.IsNullOrEmpty(jsonstr))
                                            {
                                                item["value"] = JArray.Parse(jsonstr);
                                            }
                                        }
                                        else
                                        { 

                                        string jsonstr = _Model.GetValue(item["name"].ToSafeString()).ToSafeString();

                                        if (!string.IsNullOrEmpty(jsonstr))
                                        {
                                            JArray jsonarray = JsonConvert.DeserializeObject<JArray>(jsonstr);
                                            item["value"] = jsonarray;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        string old = item["value"].ToSafeString();
                                        // Plain items read the model value of the same name and
                                        // apply the same CheckIsValidated pass and change test as
                                        // path-driven items above.
                                        string newstr = _Model.GetValue(item["name"].ToSafeString()).ToSafeString();
                                        DataModel targetModel = new DataModel(ParentNode.GetXPath() + "/" + item["name"].ToSafeString());
                                    if (targetModel.Node.Attributes["CheckIsValidated"] != null)
                                    {
                                        string[] items = targetModel.GetValueAsString("CheckIsValidated").Split(',');
                                        foreach (string item1 in items)
                                        {
                                            string[] values = item1.Split('=');
                                            if (newstr.Equals(values[1]))
                                            {
                                                    if (string.IsNullOrEmpty(_Model.GetValueAsString(values[0]).Trim()))
                                                    {
                                                        ChangeControlValidated(values[0], _Model.Node.ChildNodes, "False", newstr); 
                                                    }
                                                    
                                                }
                                            else
                                            {

                                                ChangeControlValidated(values[0], _Model.Node.ChildNodes, "True", newstr);
                                            }
                                        }
                                    }
                                    if (!old.Trim().Equals(newstr.Trim()))
                                        {
                                        item["value"] = newstr;
                                        ChangeControlValidated(item["name"].ToSafeString(), _Model.Node.ChildNodes, (string.IsNullOrEmpty(_Model.GetValue(item["name"].ToSafeString()).ToSafeString())) == true ? "False" : "True", newstr);
                                    }
                                        
                                    }

                                }
                                catch (System.Exception ex)
                                {
                                    // Any failure while handling one item skips only that item.
                                    // Updates already made to other items remain and are still
                                    // written out below.
                                    continue;

                                }
                            }
                        }
                    }
                    // Serialises the whole object, reformats it with four-space indentation, and
                    // overwrites the file found above.
                    string json2 = JsonConvert.SerializeObject(_Datajson);
                    json2 = ConvertJsonString(json2);
                    System.IO.File.WriteAllText(filepath, json2);
                }
            }
        }

        /// <summary>
        /// Evaluates a path=value test against node. An empty expression is true. For "Status=1",
        /// the result is true only when the value at Status, relative to node, equals "1" exactly.
        /// The right side is not trimmed, and text after a second = is ignored. An expression with
        /// no = throws.
        /// </summary>
        public bool EvalExpression(XmlNode node,string exp)
        {
            if (string.IsNullOrEmpty(exp))
            {
                return true;
            }
            string[] exps = exp.Split(new string[]{"="},StringSplitOptions.None);
          
            string xpath = exps[0].Trim();
            new DataModel(node.GetXPath()).GetValue(xpath).ToString();
            if (new DataModel(node.GetXPath()).GetValue(xpath).ToString()== (exps[1].ToString()))
            {
                return true;
            }
            return false;
                
        }
        private string InitPath(XmlNode node)
        {
            string xpath =string.Empty;
            try
            {
                xpath = node.GetSafeAttributeValue("Path"); 
                if (!string.IsNullOrEmpty(this._GUID) && xpath.Contains("縣"))
                {
                            xpath = xpath.Replace("縣", this._GUID);
                }
                if (node.Attributes["Filter"] != null)
                {
                    string filter = node.GetSafeAttributeValue("Filter");

                    if (!string.IsNullOrEmpty(this._GUID) && filter.Contains("縣"))
                    {
                                filter = filter.Replace("縣", this._GUID);
                    }
                    string filtervalue = new DataModel(filter).GetValueAsString("Value");
                    xpath = xpath + "[@Filter='" + filtervalue + "']";
                }

            }
            catch (Exception ex)
            {
                xpath = String.Empty;
            }
        
            return xpath;
        }
        /// <summary>
        /// Builds a single-quoted JSON array of one-pair objects from nodes selected by LoopPath
        /// from the DALMELIO root. Each pair is keyed by the node's KeyPath value and holds its
        /// ValuePath value. Two visible nodes give "[{'K1':'V1'},{'K2':'V2'}]". Any exception
        /// returns an empty string.
        /// </summary>
        private string IniteValuesByNodes(XmlNode nodeOfConfig)
        {
            string result = string.Empty;
            StringBuilder strBuilder = new StringBuilder();
            XmlNodeList itemNodes = new DataModel("DALMELIO").GNode().SelectNodes(nodeOfConfig.GetValue("LoopPath"));
            XmlNode DataPathNode = null;
            if (nodeOfConfig.Attributes["DataPath"] != null)
            {
                DataPathNode = new DataModel("DALMELIO").GNode().SelectSingleNode(nodeOfConfig.GetValue("DataPath"));
            }
            string VisibleExpr = nodeOfConfig.Attributes["VisibleEXpr"] == null ? "" : nodeOfConfig.GetValue("VisibleEXpr");
            bool isnull = true;
            try
            {
                strBuilder.Append("[");
                for (int i = 0; i < itemNodes.Count; i++ )
                {
                    // When DataPath is set, the visibility test runs against that one node for
                    // every loop node, so all entries are kept or none are. Without DataPath, each
                    // loop node is tested on its own.
                    if (EvalExpression(DataPathNode==null? itemNodes[i]:DataPathNode, VisibleExpr))
                    {
                        isnull = false;
                        strBuilder.Append("{");
                        strBuilder.Append("'" + itemNodes[i].GetValue(nodeOfConfig.GetValue("KeyPath")) + "':'" + itemNodes[i].GetValue(nodeOfConfig.GetValue("ValuePath")) + "'");
                    
                        strBuilder.Append("},");
                    }
                }
                // The trailing comma left by the last object is trimmed before the closing bracket
                // is added.
                result = strBuilder.ToSafeString().TrimEnd(",",StringComparison.Ordinal) + "]";
                if (isnull) 
                {
                    result = "[]";
                }

            }
            catch (Exception ex)
            {
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// Builds an array of one-key objects that maps each visible table's display name to its
        /// column header array. The name comes from the 名称 attribute, or else from TitleNamePath
        /// looked up with the table's GUID. Any exception returns an empty string.
        /// </summary>
        private string IniteTHeadDataByNodes(XmlNodeList itemNodes,String TitleNamePath,string IsQualifiedPath)
        {
            string result = string.Empty;
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                String name = String.Empty;
                bool IsQualified = false;
                strBuilder.Append("[");
                foreach (var item in itemNodes)
                {
                    if (((XmlNode)item).Attributes["Visible"] == null || new DataModel(((XmlNode)item).GetXPath()).GetValueAsBoolean("Visible") == true)
                    {
                            if (((XmlNode)item).Attributes["名称"] != null)
                        {
                            name = ((XmlNode)item).GetValue("名称");
                        }
                        else
                        {
                        name = getItemNameByPathAndGUID(TitleNamePath,((XmlNode)item).GetValue("GUID"));
                        }
                            if (string.IsNullOrEmpty(IsQualifiedPath))
                            {
                                IsQualified = false;
                            }
                            else
                            {
                                // With an IsQualified path, each table's flag is looked up with
                                // its own GUID. True makes IniteTHeadDataByNode drop the 分值
                                // column.
                                IsQualified = getItemNameByPathAndGUID(IsQualifiedPath, ((XmlNode)item).GetValue("GUID")).ToBoolean(); 
                            }
                        strBuilder.Append("{'"+name +"':");
                        strBuilder.Append(IniteTHeadDataByNode((XmlNode)item,IsQualified));
                        strBuilder.Append("},");
                    }
                    
                }
                result = strBuilder.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception ex)
            {
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// Uses the same visibility and naming rules as IniteTHeadDataByNodes, but maps each
        /// visible table's name to its row array from InitTBodeDataByNode.
        /// </summary>
        private string InitTBodeDataByNodes(XmlNodeList itemNodes, String TitleNamePath, string IsQualified)
        {
            string result = string.Empty;
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                StringBuilder strtemp = new StringBuilder();
                String name = String.Empty;
                strBuilder.Append("[");
                foreach (var item in itemNodes)
                {
                    if (((XmlNode)item).Attributes["Visible"] == null || new DataModel(((XmlNode)item).GetXPath()).GetValueAsBoolean("Visible") == true)
                    {
                            if (((XmlNode)item).Attributes["名称"] != null)
                        {
                            name = ((XmlNode)item).GetValue("名称");
                        }
                        else
                        {
                        name = getItemNameByPathAndGUID(TitleNamePath, ((XmlNode)item).GetValue("GUID"));
                        }
                        strBuilder.Append("{'" + name + "':");
                        strBuilder.Append(InitTBodeDataByNode((XmlNode)item));
                        strBuilder.Append("},");
                    }
                }
                result = strBuilder.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception ex)
            {
                result = String.Empty;
            }
            return result;
        }
        /// <summary>
        /// Replaces the 寶 placeholder in Path with guid and reads the Value of the node found
        /// there. For example, "T/寶" with guid "g1" becomes "T/g1". Any failure gives an empty
        /// string, which then serves as the name or flag.
        /// </summary>
        private string getItemNameByPathAndGUID(string Path, string guid)
        {
            string result = string.Empty; ;
            try
            {
                result = new DataModel(Path.Replace("寶", guid)).GetValue("Value").ToString();
            }
            catch (Exception ex)
            { 
                result = string.Empty;
            }
            return result;
        }
      

        /// <summary>
        /// Emits one column object per child of the table's Controls/Header node, with prop and
        /// label set to the child's name and min-width set to ten times its Width. A Width of "12"
        /// gives '120'. A non-numeric Width makes int.Parse throw, which empties the whole result.
        /// </summary>
        private string IniteTHeadDataByNode(XmlNode tableNode,bool IsQualified)
        {
            string result = string.Empty;
            try
            {
                
                 string guid = tableNode.GetSafeAttributeValue("GUID");

                XmlNode tableHeader = tableNode.GetExtensionNode("Controls").SelectSingleNode("Header");
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("[");
                foreach (XmlNode headerItem in tableHeader)
                {
                    if(IsQualified&&headerItem.Name=="分值")
                    {
                        continue;
                    }
                    // IsVisible_Expr has 縣 replaced with this table's own GUID rather than _GUID,
                    // and it is evaluated by the model's Calucate. A result that is false or not a
                    // boolean hides the column.
                    if (!headerItem.GetSafeAttributeValue("IsVisible_Expr").ToString().IsNullOrEmpty())
                    {
                        if (this._Model.Calucate(headerItem.GetSafeAttributeValue("IsVisible_Expr").Replace("縣", guid)).ToSafeBoolean(false) == false)
                        {
                            continue;
                        }
                    }
                    strBuilder.Append("{\r\n" +
                     "                        'prop': '" + headerItem.Name + "',\r\n" +
                     "                        'label': '" + headerItem.Name + "',\r\n" +
                     "                        'min-width': '" + int.Parse(headerItem.GetValue("Width")) * 10 + "'\r\n" +
                     "                    },");
                }
                result = strBuilder.ToSafeString().TrimEnd(",", StringComparison.Ordinal) + "]";
            }
            catch (Exception ex)
            {
                result = String.Empty;
            }
            return result;
        }
        /// <summary>
        /// A table without a Controls extension yields its raw Value attribute. With Controls but
        /// no Header, the result is an empty string. Otherwise the result is an array of row
        /// objects built by InitRowDataFromItem, and a table with no Item rows gives an empty
        /// array.
        /// </summary>
        private string InitTBodeDataByNode(XmlNode tableNode)
        {
            string result = string.Empty;
            try
            {
                if (tableNode.GetExtensionNode("Controls") != null)
                {
                    XmlNode tableHeader = tableNode.GetExtensionNode("Controls").SelectSingleNode("Header");
                    StringBuilder strBuilder = new StringBuilder();
                    if (tableHeader != null)
                    {
                        int tempItemCount;
                        if (tableNode.SelectNodes("Item").Count > 0)
                        {
                            tempItemCount = tableNode.SelectNodes("Item").Count;
                        }
                        else
                        {
                            tempItemCount = tableNode.GetExtensionNode("Controls").SelectSingleNode("Default").ChildNodes.Count;
                        }

                        strBuilder.AppendLine("[");
                        if (tableNode.SelectNodes("Item").Count > 0)
                        {
                            int rowNum = 0;
                            for (int i = 0; i < tableNode.SelectNodes("Item").Count; i++)
                            {
                                bool IsAddDouHao = false;
                                if (i < tableNode.SelectNodes("Item").Count - 1)
                                {
                                    IsAddDouHao = true;
                                }

                                XmlElement item = tableNode.SelectNodes("Item")[i] as XmlElement;
                                var itemModel = new DataModel(item);
                                // A row with no Visible value is shown. The running row number
                                // counts only shown top-level rows, so the numbering stays
                                // consecutive when rows are hidden.
                                if (string.IsNullOrEmpty(itemModel.GetValueAsString("Visible")) || itemModel.GetValueAsBoolean("Visible") == true)
                                {
                                    // A comma follows the row when more rows follow or when it has
                                    // child rows, because those children are appended right after
                                    // it.
                                    string tempItem = InitRowDataFromItem(item, tableHeader, tableNode, IsAddDouHao || (!IsAddDouHao && item.SelectNodes("Item").Count > 0), ++rowNum);
                                    strBuilder.Append(tempItem);
                                    // Child rows are also emitted as separate rows, with row
                                    // number -1, after their parent's own object. The parent
                                    // object already nests them under Items.
                                    foreach (XmlElement sonItem in item.SelectNodes("Item"))
                                    {
                                        tempItem = InitRowDataFromItem(sonItem, tableHeader, tableNode, (sonItem != item.LastChild) || (item != tableNode.LastChild), -1);
                                        strBuilder.Append(tempItem);
                                    }
                                }
                            }

                        }
                        strBuilder.Append("]");
                        result = strBuilder.ToSafeString();
                    }
                    return result;
                }
                else
                {
                    result = tableNode.GetValue("Value");
                }
                    
            }
            catch (Exception ex)
            {
                result = String.Empty;
            }
            return result;
        }
        /// <summary>
        /// Writes one row object. When the header's IsInitNO is true, it starts with a 序号 key set
        /// to rowNum. Then it writes one key per header column, a -Style key for each changed cell,
        /// and an Items array of child rows after the last column. A comma follows the object when
        /// IsAddDouHao is true.
        /// </summary>
        private string InitRowDataFromItem(XmlElement item, XmlNode tableHeader, XmlNode tableNode, bool IsAddDouHao, int rowNum)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("{");
            if (tableHeader.Attributes["IsInitNO"] != null && tableHeader.GetValueAsBoolean("IsInitNO"))
            {
                strBuilder.Append("'");
                strBuilder.Append("序号");
                strBuilder.Append("':'");
                strBuilder.Append(rowNum.ToSafeString());
                strBuilder.Append("'");
                strBuilder.Append(",");
            }
            for (int i = 0; i < tableHeader.ChildNodes.Count; i++)
            {
                XmlNode tableheader = tableHeader.ChildNodes[i];

                String showValue = tableHeader.ChildNodes[i].GetValue("ShowValue");
                string showValue2 = String.Empty;
                // With IsGetValueFromAttribute set to "True" on the table, the column's ShowValue
                // becomes the key and the item's value for the column name becomes the value.
                // Otherwise the column name itself is the key.
                if (tableNode.Attributes["IsGetValueFromAttribute"] != null && tableNode.GetValue("IsGetValueFromAttribute") == "True")
                {
                    showValue2 = item.GetValue(tableheader.Name);

                    strBuilder.Append("'");
                    strBuilder.Append(showValue);
                    strBuilder.Append("':'");
                    strBuilder.Append(EscapeQuotedValue(showValue2));
                    strBuilder.Append("'");
                }
                else
                {
                    // A cell flagged with IsChangeValueToYesorNo shows 是 when its value converts
                    // to true and 否 otherwise.
                    if (item.SelectSingleNode(tableheader.Name).Attributes["IsChangeValueToYesorNo"] != null && item.SelectSingleNode(tableheader.Name).GetValueAsBoolean("IsChangeValueToYesorNo"))
                    {

                        showValue2 = item.GetValue(tableheader.Name).ToBoolean() ? "是" : "否";
                    }
                    else
                    {
                        showValue2 = item.GetValue(tableheader.Name);
                    }
                    strBuilder.Append("'");
                    strBuilder.Append(tableheader.Name);
                    strBuilder.Append("':'");
                    strBuilder.Append(EscapeQuotedValue(showValue2));
                    strBuilder.Append("'");
                }
                XmlNode cellNode=item.SelectSingleNode(tableheader.Name);
                // A cell whose ValueChanged is true gets an extra style key. With a
                // ValueChangedForeground of red and a ValueChangedFontWeight of bold on the Price
                // cell, the output is 'Price-Style':'color:red;font-weight:bold'.
                if (!string.IsNullOrEmpty(cellNode.GetValue("ValueChanged"))&& cellNode.GetValue("ValueChanged").ToSafeBoolean(false))
                {
                    StringBuilder changedStyle = new StringBuilder();
                    if (!string.IsNullOrEmpty(cellNode.GetValue("ValueChangedForeground")))
                    {
                        changedStyle.Append(String.Format("color:{0};", cellNode.GetValue("ValueChangedForeground")));
                    }
                    if (!string.IsNullOrEmpty(cellNode.GetValue("ValueChangedFontWeight")))
                    {
                        changedStyle.Append(String.Format("font-weight:{0};", cellNode.GetValue("ValueChangedFontWeight")));
                    }
                    strBuilder.Append(String.Format(",'{0}-Style':'{1}'", tableheader.Name, changedStyle.ToString().TrimEnd(';')));
                }


                if (i < tableHeader.ChildNodes.Count - 1)
                {
                    strBuilder.Append(",");
                }
                // Child rows are nested only after the last column, so the Items key closes the
                // row object. Each child gets 序号 -1 and raw values for every column.
                if (i.Equals(tableHeader.ChildNodes.Count - 1) && item.SelectNodes("Item").Count > 0)
                {
                    strBuilder.Append(",'Items':[");
                    foreach (XmlElement sonitem in item.SelectNodes("Item"))
                    {
                        strBuilder.Append("{");
                        strBuilder.Append("'");
                        strBuilder.Append("序号");
                        strBuilder.Append("':'");
                        strBuilder.Append("-1");
                        strBuilder.Append("'");
                        strBuilder.Append(",");

                        for (int j = 0; j < tableHeader.ChildNodes.Count; j++)
                        {
                            tableheader = tableHeader.ChildNodes[j];

                            showValue2 = sonitem.GetValue(tableheader.Name);

                            strBuilder.Append("'");
                            strBuilder.Append(tableheader.Name);
                            strBuilder.Append("':'");
                            strBuilder.Append(EscapeQuotedValue(showValue2));
                            strBuilder.Append("'");
                            if (j < tableHeader.ChildNodes.Count - 1)
                            {
                                strBuilder.Append(",");
                            }
                        }
                        strBuilder.Append("}");
                        strBuilder.Append(",");
                    }
                    // Removes the comma after the last child object. The loop runs only when
                    // children exist, so a comma is always present here.
                    strBuilder.Remove(strBuilder.Length - 1, 1);
                    strBuilder.Append("]");
                }



            }
            strBuilder.AppendLine("}");
            if (IsAddDouHao)
            {
                strBuilder.Append(",");
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Escapes backslashes and single quotes for a single-quoted JSON string value.
        /// </summary>
        private static string EscapeQuotedValue(string value)
        {
            // A null value is returned unchanged. Backslashes are escaped before quotes, so the
            // backslash added in front of a quote is not doubled. For example, O'Neil becomes
            // O\'Neil.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Walks the node tree recursively and updates only leaf elements named Control whose
        /// ControlName matches. The incoming flag can be overridden by the Pattern regex on the
        /// model element of that name, and then by its Function check. The result is stored in the
        /// Validated attribute.
        /// </summary>
        private void ChangeControlValidated(string ControlName, XmlNodeList nodes, String IsValidated,String currentValue)
        {
            foreach (XmlNode item in nodes)
            {
                if(item.HasChildNodes)
                { 
                    ChangeControlValidated(ControlName, item.ChildNodes, IsValidated,currentValue);
                }
                else
                {

                    if (item.Name == "Control" && (item as XmlElement).GetAttribute("ControlName") == ControlName)
                    {
                        XmlElement itemElement = (XmlElement)item;
                            XmlElement nodeElement = (XmlElement)_Model.Node.SelectSingleNode(ControlName);
                           if (nodeElement.HasAttribute("Pattern"))
                            {
                               string Pattern = nodeElement.GetAttribute("Pattern").ToSafeString();
                                RegexOptions options = RegexOptions.Singleline;
                                // A value that fails Pattern is always invalid. A match makes it
                                // valid only when CheckIsEmpty is present and false. Otherwise the
                                // incoming flag stays, so an empty value can still be marked
                                // False.
                                if (!Regex.Match(currentValue, Pattern, options).Success)
                                {
                                    IsValidated = "False";
                                }
                                else if (nodeElement.HasAttribute("CheckIsEmpty") && !nodeElement.GetAttribute("CheckIsEmpty").ToSafeBoolean(false))
                                {
                                    IsValidated = "True";
                                }
                            }
                            // Function checks run only on values that are still valid. An unknown
                            // Function name leaves the flag unchanged.
                            if (IsValidated == "True" && nodeElement.HasAttribute("Function")) 
                            { 
                                switch (nodeElement.GetAttribute("Function").ToSafeString()) 
                                { 
                                    case "ValidateIDCode": IsValidated = SynchroDataEvent.ValidateIDCode(currentValue) == false ? "False" : "True"; break;
                                    case "ValidateBDCount": 
                                        {
                                            // ValidateBDCount accepts an integer from 1 to the
                                            // number of Item nodes at that relative path. With 3
                                            // Items, "2" is True, while "0", "4" and "x" are
                                            // False.
                                            int bdcount = _Model.Node. SelectNodes("../../基本信息/标段信息/标段信息/Item").Count;
                                            try
                                            {
                                                int currentbdcount = Convert.ToInt32(currentValue);
                                                if (currentbdcount < 1 || currentbdcount > bdcount)
                                                    IsValidated = "False";
                                                else
                                                    IsValidated = "True";
                                            }
                                            catch
                                            {
                                                IsValidated = "False";
                                            }
                                        }break;
                                } 
                            }
                            
                            itemElement.SetAttribute("Validated", IsValidated);

                        // ErrorCount is reset to 0 on the control's parent and on the model. A
                        // failure on the model is ignored.
                        new Action(() =>
                        {
                            new DataModel(((XmlNode)item).ParentNode).SetValue("ErrorCount", 0, true);
                            try
                            {
                                _Model.SetValue("ErrorCount", 0, true);
                            }
                            catch (Exception ex)
                            {

                                
                            }
                            }).Invoke();
                        }
                }
            }
        }
        /// <summary>
        /// Re-reads the serialised JSON and writes it back indented with four spaces. If
        /// deserialisation yields null, as for the text null, the input is returned unchanged.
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
        /// Writes value into the model at xpath, passing false as the third SetValue argument. It
        /// does nothing when no model has been loaded.
        /// </summary>
        public void SaveData(string xpath,string value)
        {
            if (_Model!=null)
            {
                _Model.SetValue(xpath, value, false);
            }
        }
    }
}
