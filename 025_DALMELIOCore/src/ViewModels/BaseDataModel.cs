/*
 * Wraps one element of an XML document, which subclasses supply through GDoc, GNode and
 * GNavigator, and exposes its attributes and child elements as dynamic members for data binding.
 * Reads go through GetValue, which resolves an item as an attribute, an XPath 2 expression, a path
 * or a child's Value attribute, recomputes Expr-driven values, and records which model properties
 * depend on which attribute path in Notifys and the shared ModelSet. Writes go through SetValue,
 * which updates the XML, may mark 签章/文件是否已转换 as False, may log the change into the latest
 * clarification list, and then calls PostPropertyChanged so every live registered model raises
 * PropertyChanged for its recorded names. Validation for IDataErrorInfo reads rule attributes on
 * the column's element and writes Validated back. ModelSet must be overridden, and the
 * constructors call the abstract accessors before the subclass constructor body runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using DALMELIO.Core.Util;
using JetBrains.Annotations;
using Wmhelp.XPath2;

namespace DALMELIO.Core.ViewModels
{
    /// <summary>
    /// Subclasses choose the document and the shared listener registry. Each instance is a
    /// lightweight view on one node, so many instances may wrap the same node and all of them are
    /// reached through ModelSet.
    /// </summary>
    public abstract class BaseDataModel : DynamicObject, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Can be null when a path given to the string constructor or to the XPath setter matches
        /// nothing. Most members cast it to XmlElement, so it is expected to be an element.
        /// </summary>
        protected XmlNode _node;
        /// <summary>
        /// Navigator on _node, or GNavigator() when no node was found. XPath 2 "sum"/"count" items
        /// are evaluated against it.
        /// </summary>
        protected XPathNavigator _navigator;
        /// <summary>
        /// Maps an attribute key (absolute element path plus "/@" and the attribute name) to the
        /// property names this model must raise when that attribute changes. AdjustNotifyManager
        /// fills it and PostPropertyChanged reads it.
        /// </summary>
        protected ConcurrentDictionary<string, List<string>> Notifys = new ConcurrentDictionary<string, List<string>>();

        public abstract XmlDocument GDoc();
        public abstract XmlNode GNode();
        public abstract XPathNavigator GNavigator();
        /// <summary>
        /// Used to build a model for an element found by its absolute path, so that reads recurse
        /// with that element as Node.
        /// </summary>
        public abstract BaseDataModel GetNewModel(string path = null);
        public abstract BaseDataModel GetNewModel(XmlNode node);
        /// <summary>
        /// When true, GetValue and SetValue create a missing child element as &lt;item
        /// Value=""/&gt; under Node instead of returning an empty string or skipping the write.
        /// </summary>
        public bool IsAddWhenNull = false;
        public XmlNode Node { get { return _node; } }
        public XPathNavigator Navigator { get { return _navigator; } }
        /// <summary>
        /// Registry shared between models: attribute key to weak references of models that
        /// registered for it. Weak references keep the registry from holding models alive. The base
        /// throws, so any registration or notification needs an override.
        /// </summary>
        public virtual ConcurrentDictionary<string, List<WeakReference>> ModelSet()
        {
            throw new NotSupportedException();
        }
        public string XPath
        {
            get
            {
                return path;
            }
            set
            {
                // Selection is relative to GNode(). The stored path is the absolute path of the
                // found node, not the given expression; an empty value is ignored. As in the
                // constructor, a path that matches nothing leaves Node null and the navigator on
                // the root.
                if (!string.IsNullOrEmpty(value))
                {
                    // The expression is evaluated relative to GNode(), not to the current node.
                    _node = GNode().SelectSingleNode(value);
                    path = GetXMLAbsolutePath(_node);
                    _navigator = _node != null ? _node.CreateNavigator() : GNavigator();
                }
            }
        }
        public bool IsRoot
        {
            get
            {
                // Requires Node to be non-null.
                return Node.Equals(GNode());
            }
        }
        /// <summary>
        /// Only the immediate siblings are compared, and non-element siblings such as whitespace
        /// text count too. For &lt;Item/&gt;&lt;Item/&gt;&lt;Other/&gt;, the second Item has next
        /// sibling Other and returns false, because the previous sibling is checked only when there
        /// is no next sibling.
        /// </summary>
        public bool IsArray
        {
            get
            {
                //判断是否是集合
                if (_node.NextSibling != null)
                {
                    return _node.Name.Equals(_node.NextSibling.Name);
                }
                else if (_node.PreviousSibling != null)
                {
                    return _node.Name.Equals(_node.PreviousSibling.Name);
                }
                else
                {
                    return false;
                }
            }
        }
        public bool IsObject
        {
            get
            {
                return IsArray == false;
            }
        }
        public bool HasPrev
        {
            get
            {
                // A list's first element has HasPrev false even though IsArray is true.
                return IsArray && _node.PreviousSibling != null;
            }
        }
        public bool HasNext
        {
            get
            {
                return IsArray && _node.NextSibling != null;
            }
        }
        public BaseDataModel Prev
        {
            get
            {
                // Returns null at either end of a run of same-named siblings. A sibling with a
                // different name also ends the walk.
                if (_node.PreviousSibling != null && _node.Name.Equals(_node.PreviousSibling.Name))
                {
                    return GetNewModel(_node.PreviousSibling);
                }
                return null;
            }
        }
        public BaseDataModel Next
        {
            get
            {
                if (_node.NextSibling != null && _node.Name.Equals(_node.NextSibling.Name))
                {
                    return GetNewModel(_node.NextSibling);
                }
                return null;
            }
        }



        /// <summary>
        /// 消息通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, e) => { };

        /// <summary>
        /// 数据项的路径
        /// </summary>
        protected string path = string.Empty;

        /// <summary>
        /// 锁对象
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="node">数据集合</param>
        public BaseDataModel(XmlNode node)
        {
            // A node from another document is re-located in GDoc() by its path, so the model
            // always edits GDoc's document. That path must exist there, or CreateNavigator below
            // fails on a null node.
            if (GDoc() == null || GDoc().Equals(node.OwnerDocument))
            {
                _node = node;
            }
            else
            {
                _node = GDoc().SelectSingleNode(Util.Extensions.GetXPath(node));
            }

            _navigator = _node.CreateNavigator();
            path = GetXMLAbsolutePath(_node);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">XPATH路径</param>
        public BaseDataModel(string path = null)
        {
            // Without a path the model wraps GNode() itself. A path is resolved relative to
            // GNode(), and when it matches nothing Node stays null.
            _node = GNode();
            _navigator = GNavigator();
            if (!string.IsNullOrEmpty(path))
            {
                _node = GNode().SelectSingleNode(path);
                if (_node != null)
                {
                    _navigator = _node.CreateNavigator();
                }
            }
            this.path = GetXMLAbsolutePath(_node);
        }
        /// <summary>
        /// 析构函数
        /// </summary>
        ~BaseDataModel()
        {
        }

        /// <summary>
        /// An empty expression counts as true. Otherwise the expression is evaluated against this
        /// model with its own path as the registration key. A malformed expression surfaces as the
        /// exception thrown by Calucate(string...).
        /// </summary>
        public bool EvalExpression(string exp, string propertyName = null)
        {
            if (string.IsNullOrEmpty(exp))
                return true;
            return Calucate(exp, propertyName, this, this.path).ToSafeBoolean();

        }

        /// <summary>
        /// 是否是导入文本节点
        /// </summary>
        public bool IsInportFile
        {
            get
            {
                return Node.GetValueAsBoolean("是否导入");
            }
        }
        /// <summary>
        /// 节点名称
        /// </summary>
        public string NodeName
        {
            get
            {
                return Node.Name;
            }
        }
        /// <summary>
        /// 获取XML节点在结构树中的绝绝路径
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <returns>XML节点在结构树中的绝绝路径</returns>
        protected string GetXMLAbsolutePath(XmlNode node)
        {
            // All keys in Notifys and ModelSet are built from this path, so both sides of a
            // notification must use it.
            return Util.Extensions.GetXPath(node);
        }
        /// <summary>
        /// 计算节点表达式的值
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="expression">计算表达式</param>
        /// <returns>返回表达式的计算结果</returns>
        public string Calucate(XmlNode node, string expression, string propertyName = null, BaseDataModel destModel = null, string path = null)
        {
            // Evaluates expression with CalculatorHelper. For each variable, the callback reads
            // args as node, property name, DataModel and path, wraps the node in a new model and
            // returns that model's GetValue as text. Any failure returns an empty string, unlike
            // the string-only overload below, which throws.
            try
            {
                return CalculatorHelper.Evaluate(expression, new VariableValueEvaluator(delegate (string value, object[] args)
                {
                    XmlNode valuenode = args[0] as XmlNode;
                    BaseDataModel datamodel = GetNewModel(valuenode);
                    string pn = args[1] as string;
                    // A destModel that is not a DataModel arrives here as null, so the variable
                    // read registers against the node's own model instead.
                    DataModel model = args[2] as DataModel;
                    string pt = args[3] as string;
                    return datamodel.GetValue(value, pn, model, pt).ToSafeString();
                }), node, propertyName, destModel, path);
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 计算节点表达式的值
        /// </summary>
        /// <param name="expression">计算表达式</param>
        /// <returns>返回表达式的计算结果</returns>
        public string Calucate(string expression, string propertyName = null, BaseDataModel destModel = null, string path = null)
        {
            // Same evaluation with this model as the variable context (args[0] is a
            // BaseDataModel). Every failure is replaced by an Exception with a fixed message, and
            // the original exception is not attached.
            try
            {
                return (CalculatorHelper.Evaluate(expression, new VariableValueEvaluator(delegate (string value, object[] args)
                {
                    BaseDataModel model = args[0] as BaseDataModel;
                    string pn = args[1] as string;
                    DataModel dmodel = args[2] as DataModel;
                    string pt = args[3] as string;
                    return model.GetValue(value, pn, dmodel, pt).ToSafeString();
                }), this, propertyName, destModel, path));
            }
            catch
            {
                throw new Exception("表达式格式不正确！");
            }
        }
        /// <summary>
        /// 表达式计算函数
        /// </summary>
        /// <param name="expr">表达式</param>
        /// <returns>返回计算结果</returns>
        public string Expr(string expr)
        {
            return Calucate(expr);
        }
        /// <summary>
        /// 调整消息与模型间的关系
        /// </summary>
        /// <param name="propertyName">消息对象名称</param>
        public void AdjustNotifyManager(string propertyName)
        {
            // Builds the key the same way GetValue does for an attribute: "@name" when path is
            // empty, otherwise path + "/@name".
            var nodePath = string.IsNullOrEmpty(path) ? "@" + propertyName : path + "/@" + propertyName;
            AdjustNotifyManager(nodePath, propertyName, this);
        }
        /// <summary>
        /// Registration is idempotent. The property name is added once to destModel.Notifys[path],
        /// and destModel is added once as a weak reference to ModelSet()[path]. Errors, including
        /// the base ModelSet's NotSupportedException, are logged, not thrown.
        /// </summary>
        private void AdjustNotifyManager(string path, string propertyName, BaseDataModel destModel)
        {
            try
            {
                if (!destModel.Notifys.ContainsKey(path))
                {
                    destModel.Notifys.TryAdd(path, new List<string>());
                }
                if (destModel.Notifys.ContainsKey(path) && !destModel.Notifys[path].Contains(propertyName))
                {
                    destModel.Notifys[path].Add(propertyName);
                }
                if (!ModelSet().ContainsKey(path))
                {
                    ModelSet().TryAdd(path, new List<WeakReference>());
                }
                // Duplicates are detected by comparing Target. Entries whose target was collected
                // are left in the list and skipped later in PostPropertyChanged.
                if (ModelSet().ContainsKey(path) && ModelSet()[path].FirstOrDefault(p => p != null && p.Target == destModel) == null)
                {
                    ModelSet()[path].Add(new WeakReference(destModel));
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error(ex);
            }
        }

        /// <summary>
        /// Each typed getter reads through GetValue, so hooks, Expr recomputation and registration
        /// still apply, and then converts the text with the ToSafe* helpers.
        /// </summary>
        public virtual string GetValueAsString(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            return GetValue(item, propertyName, destModel, evalpath).ToSafeString();
        }
        public virtual bool GetValueAsBoolean(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            return GetValueAsString(item, propertyName, destModel, evalpath).ToSafeBoolean();
        }
        public virtual double GetValueAsDouble(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            return GetValueAsString(item, propertyName, destModel, evalpath).ToSafeDouble();
        }
        public virtual float GetValueAsFloat(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            return GetValueAsString(item, propertyName, destModel, evalpath).ToSafeFloat();
        }
        public virtual int GetValueAsInt(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            return GetValueAsString(item, propertyName, destModel, evalpath).ToSafeInt();
        }
        /// <summary>
        /// A hook may replace value and set handled. Only BeforeGetValue acts on handled; the other
        /// callers ignore it afterwards.
        /// </summary>
        public delegate void AlterValueHandler(string item, ref object value, ref bool handled);

        public AlterValueHandler BeforeGetValue;
        public AlterValueHandler AfterGetValue;
        public AlterValueHandler AfterSetValue;
        public virtual object GetValue(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            // Returns before the hooks run, so BeforeGetValue never sees an empty item.
            if (string.IsNullOrEmpty(item))
                return string.Empty;

            object value = null;
            bool handled = false;
            if (BeforeGetValue != null)
            {
                BeforeGetValue.Invoke(item, ref value, ref handled);
            }
            // A handled value skips every lookup and every registration.
            if (handled)
            {
                return value;
            }

            // By default the model doing the read is the one notified later.
            if (destModel == null)
            {
                destModel = this;
            }
            XmlElement element = null;
            string s = string.Empty;
            if (this.Node == null)
            {
                return string.Empty;
            }

            // When both attributes are non-empty, each ';'-separated FormatArgs entry is a path
            // whose Value fills a placeholder. For example, Format "{0}-{1}" with FormatArgs
            // "A;B", where A is "1" and B is "2", gives "1-2". A non-empty result is returned for
            // every item, before AfterGetValue.
            if (((XmlElement)this.Node).HasAttribute("Format") && ((XmlElement)this.Node).HasAttribute("FormatArgs"))
            {
                string formatArgs = this.Node.Attributes["FormatArgs"].Value;
                string formatStr = this.Node.Attributes["Format"].Value;

                if (formatArgs != "" && formatStr != "")
                {
                    List<string> args = new List<string>(formatArgs.Split(';'));
                    string[] cargs = new string[args.Count];
                    for (int i = 0; i < args.Count; i++)
                    {
                        // propertyName and destModel are passed on, so the caller is registered
                        // for each argument's Value and is refreshed when an argument changes.
                        var text = new DataModel(args[i]).GetValueAsString("Value", propertyName, destModel);
                        cargs.SetValue(text, i);
                    }

                    var result = string.Format(formatStr, cargs);

                    if (!result.Equals(""))
                    {
                        return result;
                    }
                }
            }

            // Attribute branch. s is the key of this attribute.
            if (((XmlElement)this.Node).HasAttribute(item))
            {
                s = string.IsNullOrEmpty(path) ? "@" + item : path + "/@" + item;
                value = ((XmlElement)this.Node).GetAttribute(item);
                // "item_Expr" drives any attribute; the plain "Expr" attribute drives only
                // "Value". The stored text is recomputed on each read.
                if (((XmlElement)this.Node).HasAttribute(item + "_Expr") || (item.Equals("Value") && ((XmlElement)this.Node).HasAttribute("Expr")))
                {
                    var expr_attr = item.Equals("Value") ? "Expr" : item + "_Expr";
                    value = Calucate(Node, ((XmlElement)this.Node).GetAttribute(expr_attr), propertyName, destModel, s);
                    // The result is written back and posted only when its text differs. Without
                    // this check, each read would trigger notifications that cause more reads.
                    if (!((XmlElement)this.Node).GetAttribute(item).ToSafeString().Equals(value.ToSafeString()))
                    {
                        ((XmlElement)this.Node).SetAttribute(item, value.ToSafeString());
                        PostPropertyChanged(s);
                    }
                }
            }
            else
            {
                // IsEvalNode matches by substring, so any item containing "sum" or "count" takes
                // this branch, not just aggregate calls.
                if (IsEvalNode(item))
                {
                    value = Navigator.XPath2Evaluate(item);
                    // No element path exists for an expression, so the caller's evalpath serves as
                    // the registration key.
                    s = evalpath;
                }
                else if (IsSelectNode(item))
                {
                    if (item.Contains(@"/@"))
                    {
                        // "A/B/@Total" splits into element path "A/B" and attribute "Total". The
                        // read is delegated to a model of A/B, so that attribute's own Expr and
                        // registration rules apply there.
                        string[] items = Regex.Split(item, @"/@", RegexOptions.IgnoreCase);
                        element = Node.XPath2SelectSingleNode(items[0]) as XmlElement;
                        if (element != null)
                        {
                            s = GetXMLAbsolutePath(element);
                            return GetNewModel(s).GetValue(items[1], propertyName, destModel, evalpath);
                        }
                        else
                        {
                            if (element == null)
                            {
                                element = GNode().XPath2SelectSingleNode(item) as XmlElement;
                                if (item.Contains(@"/@"))
                                {
                                    items = Regex.Split(item, @"/@", RegexOptions.IgnoreCase);
                                    // The element path is tried again from GNode(). If neither
                                    // lookup finds it, value stays null and the method goes on to
                                    // the hooks.
                                    element = GNode().XPath2SelectSingleNode(items[0]) as XmlElement;
                                    if (element != null)
                                    {
                                        s = GetXMLAbsolutePath(element);
                                        return GetNewModel(s).GetValue(items[1], propertyName, destModel, evalpath);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The path is relative to Node first, then to GNode().
                        element = Node.XPath2SelectSingleNode(item) as XmlElement;
                        if (element == null)
                        {
                            element = GNode().XPath2SelectSingleNode(item) as XmlElement;
                        }
                        if (element == null)
                        {
                            return string.Empty;
                        }
                        // The inner read has no propertyName, so it registers nothing.
                        // Registration happens below under the element's "/@Value" key.
                        value = GetNewModel(element).GetValue("Value");
                        s = GetXMLAbsolutePath(element);
                        s = s + "/@Value";
                    }

                }
                else
                {
                    // Plain name: a child element whose Value attribute holds the data.
                    element = Node.XPath2SelectSingleNode(item) as XmlElement;
                    if (element == null)
                    {
                        if (!IsAddWhenNull)
                            return string.Empty;

                        // CreateElement needs item to be a valid XML name.
                        element = GDoc().CreateElement(item);
                        element.SetAttribute("Value", "");
                        Node.AppendChild(element);
                    }

                    s = GetXMLAbsolutePath(element);
                    s = s + "/@Value";
                    // Same recompute, write-back and post-on-change rule as the attribute branch,
                    // applied to the child's Expr.
                    if (element.HasAttribute("Expr"))
                    {
                        value = Calucate(element, element.GetAttribute("Expr"), propertyName, destModel, s);
                        if (!element.GetAttribute("Value").ToSafeString().Equals(value.ToSafeString()))
                        {
                            element.SetAttribute("Value", value.ToString());
                            PostPropertyChanged(s);
                        }
                    }
                    else
                    {
                        value = element.GetAttribute("Value");
                    }
                }
            }
            // AfterGetValue can rewrite the value, but it cannot stop the registration that
            // follows.
            if (AfterGetValue != null)
            {
                AfterGetValue.Invoke(item, ref value, ref handled);
            }
            // Without a property name nothing is registered, which is how internal reads avoid
            // adding listeners.
            if (string.IsNullOrEmpty(propertyName))
            {
                return value;
            }

            AdjustNotifyManager(s, propertyName, destModel);
            return value;
        }

        /// <summary>
        /// Conversion failures come back as a fixed message text, not as an exception.
        /// </summary>
        public static string FormatValue(string value)
        {
            var result = string.Empty;
            try
            {
                result = EcanRMB.CmycurD(value);
            }
            catch (Exception)
            {
                return "数据格式不正确！";
            }
            return result;
        }

        /// <summary>
        /// Any '/' makes a select path: "A/B" and "/A" both split into two parts.
        /// </summary>
        public static bool IsSelectNode(string node)
        {
            return node.Split('/').Length > 1;
        }
        /// <summary>
        /// The test is case-sensitive, so "Sum" does not match.
        /// </summary>
        public static bool IsEvalNode(string node)
        {
            return node.Contains("sum") || node.Contains("count");
        }
        /// <summary>
        /// False while a SetValue call asked not to mark the signed files as out of date.
        /// </summary>
        private bool _updateSignature = true;

        /// <summary>
        /// SetValue that leaves 签章/文件是否已转换 as it is when isUpdateSignature is false.
        /// </summary>
        public void SetValue(string item, object value, bool isUpdateSignature, bool isOverride = false)
        {
            // The previous flag is restored in finally, so a throwing or nested call leaves it as
            // it was. The flag is per instance, so the DataModel created for the reset does not
            // see it.
            var old = _updateSignature;
            _updateSignature = isUpdateSignature;
            try
            {
                SetValue(item, value, isOverride);
            }
            finally
            {
                _updateSignature = old;
            }
        }

        /// <summary>
        /// Writes item either as an attribute of Node or as the Value attribute of a child element,
        /// then runs the side effects and posts the key s.
        /// </summary>
        public virtual void SetValue(string item, object value, bool isOverride = false)
        {
            // Returns without hooks or notifications.
            if (this.Node == null)
            {
                return;
            }
            // An "item_Expr" attribute makes every write go through, because a read would
            // recompute and could hide the difference.
            if (((XmlElement)this.Node).HasAttribute(item + "_Expr"))
            {
                isOverride = true;
            }
            // Object equality against GetValue's result: "5" over a stored "5" returns at once,
            // while a bool true against the text "True" does not match and is written. value must
            // not be null. The read can itself recompute Expr and post changes.
            if (!isOverride && value.Equals(this.GetValue(item)))
            {
                return;
            }
            string s = string.Empty;
            // Spaces are removed after the equality check, so "1 000" is stored as "1000".
            value = value.ToString().Replace(" ", "");
            if (((XmlElement)this.Node).HasAttribute(item))
            {
                s = string.IsNullOrEmpty(path) ? "@" + item : path + "/@" + item;
                ((XmlElement)this.Node).SetAttribute(item, value.ToString());

                try
                {
                    bool isLoaded = true;
                    // Edits under DALMELIO/设置 or DALMELIO/标书生成 do not reset the converted flag.
                    // Excluding 文件是否已转换 by name stops the reset from re-entering this branch for
                    // the flag itself.
                    string path = Node.GetXPath().TrimStart('/');
                    if (path.StartsWith("DALMELIO/设置") || path.StartsWith("DALMELIO/标书生成"))
                    {
                        isLoaded = false;
                    }
                    // Only edits of the Value attribute count here, and nodes named 是否已生成标书 are
                    // also excluded.
                    if (item == "Value" && this.Node.Name != "是否已生成标书" && this.Node.Name != "文件是否已转换" && isLoaded && _updateSignature)
                    {
                        // The path is resolved by a new DataModel, and the write goes through this
                        // same method.
                        new DataModel("签章/文件是否已转换").SetValue("Value", "False");
                    }
                }
                catch (System.Exception)
                {

                    throw;
                }

            }
            else
            {
                XmlElement element = null;
                element = Node.XPath2SelectSingleNode(item) as XmlElement;

                if (element == null)
                {
                    // A write to a missing child, with creation off, still calls AfterSetValue but
                    // changes nothing and posts nothing.
                    if (!IsAddWhenNull)
                    {
                        if (AfterSetValue != null)
                        {
                            var setHandled = false;
                            AfterSetValue.Invoke(item, ref value, ref setHandled);
                        }
                        return;
                    }
                    element = GDoc().CreateElement(item);

                    element.SetAttribute("Value", "");
                    Node.AppendChild(element);
                }
                s = GetXMLAbsolutePath(element);
                // Kept as the 变更原内容 entry for the change log below.
                var oldValue = element.GetAttribute("Value");
                element.SetAttribute("Value", value.ToString());
                // FormatRMB holds a path, relative to Node, of another element that receives the
                // converted text and posts its own change. That element must exist.
                if (element.Attributes["FormatRMB"] != null)
                {
                    var element2 = Node.XPath2SelectSingleNode(element.GetAttribute("FormatRMB")) as XmlElement;
                    value = FormatValue(value.ToSafeString());
                    element2.SetAttribute("Value", value.ToString());
                    string path = GetXMLAbsolutePath(element2) + "/@Value";
                    PostPropertyChanged(path);
                }
                s = s + "/@Value";

                try
                {
                    bool isLoaded = true;
                    string path = Node.GetXPath().TrimStart('/');
                    if (path.StartsWith("DALMELIO/设置") || path.StartsWith("DALMELIO/标书生成"))
                    {
                        isLoaded = false;
                    }
                    // In this branch any child write counts except those to ErrorCount and
                    // 是否已生成标书.
                    if (element.Name != "ErrorCount" && element.Name != "是否已生成标书" && isLoaded && _updateSignature)
                    {
                        new DataModel("签章/文件是否已转换").SetValue("Value", "False");
                    }
                }
                catch (System.Exception)
                {

                    throw;
                }

                try
                {
                    //非错误数统计 并且父节点不是"发布标书|接口信息"
                    if (element.Name != "ErrorCount" && element.ParentNode != null
                        && element.ParentNode.Name != "发布标书"
                        && element.ParentNode.Name != "接口信息")
                    {
                        // Changes are logged only into the last clarification Item: with three
                        // Items the target is Item[3]/答疑对比表/修改变更列表.
                        DataModel graph_list = new DataModel(@"编制答疑/答疑列表");
                        // Without a clarification list the count is 0 and the edit is not logged.
                        var count = graph_list == null || graph_list.Node == null ? 0 : graph_list.Node.SelectNodes("Item").Count;
                        if (count > 0)
                        {
                            DataModel datamodel = new DataModel(string.Format(@"编制答疑/答疑列表/Item[{0}]/答疑对比表/修改变更列表", count));
                            if (datamodel != null && datamodel.Node != null)
                            {
                                // New rows are cloned from the list's NewRowTemplate/Item. Rows
                                // are keyed by the edited element's name, so each element has at
                                // most one row per clarification.
                                var newnode = datamodel.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                                if (newnode != null)
                                {
                                    var oldnode = datamodel.Node.SelectSingleNode("Item[@Name='" + element.Name + "']");
                                    if (oldnode == null)
                                    {
                                        var child = newnode.Clone();
                                        (child as XmlElement).SetAttribute("Name", element.Name);
                                        // 章节 is the parent's name when the parent is 示范文本, the
                                        // grandparent's name when Node is a list Item, and
                                        // otherwise Node's own name.
                                        if (Node.ParentNode != null && Node.ParentNode.Name.Equals("示范文本"))
                                        {
                                            (child.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", Node.ParentNode.Name);
                                        }
                                        else if (Node.ParentNode != null && Node.Name.Equals("Item") && Node.ParentNode.ParentNode != null)
                                        {
                                            (child.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", Node.ParentNode.ParentNode.Name);
                                        }
                                        else
                                        {
                                            (child.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", Node.Name);
                                        }
                                        (child.SelectSingleNode("名称") as XmlElement).SetAttribute("Value", element.Name);
                                        (child.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
                                        (child.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                        datamodel.Node.AppendChild(child);
                                    }
                                    else
                                    {
                                        if (Node.Name.Equals("Item"))
                                        {
                                            string path = Node.ParentNode.ParentNode.Name;
                                            (oldnode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", path);
                                            // The first recorded original is kept across later
                                            // edits and is filled only while it is empty.
                                            if (string.IsNullOrEmpty(oldnode.SelectSingleNode("变更原内容").GetValue("Value")))
                                            {
                                                (oldnode.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
                                            }
                                        }
                                        else if (Node.ParentNode != null && Node.ParentNode.ParentNode != null)
                                        {
                                            var path = Node.ParentNode.Name;
                                            (oldnode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", path);
                                        }
                                        // Editing back to the recorded original removes the row,
                                        // so only net changes stay listed.
                                        if (oldnode.GetValue("变更原内容").Equals(value))
                                        {
                                            datamodel.Node.RemoveChild(oldnode);
                                        }
                                        else
                                        {
                                            (oldnode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                        }
                                    }
                                }




                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //do nothing
                }
            }

            // Any truthy write to a bill node (招标清单, 投标清单 or 控制价清单), in either branch, resets the
            // converted flag regardless of _updateSignature. It also logs a "重新导入清单" row keyed by
            // the node's name.
            if (Node.Name.Contains("招标清单") || Node.Name.Contains("投标清单") || Node.Name.Contains("控制价清单"))
            {
                if (value.ToSafeBoolean()) //是否已导入清单
                {
                    //设置节点 文件是否已转换 为false
                    try
                    {
                        new DataModel("签章/文件是否已转换").SetValue("Value", "False");
                    }
                    catch (System.Exception)
                    {

                        throw;
                    }
                    //进行答疑导入!
                    try
                    {
                        int count = 0;
                        if (new DataModel(@"编制答疑/答疑列表").Node != null)
                        {
                            // Item is a 1-based XPath index, so count selects the last
                            // clarification.
                            count = new DataModel(@"编制答疑/答疑列表").Node.SelectNodes("Item").Count;
                        }

                        if (count > 0)
                        {
                            DataModel datamodel = new DataModel(string.Format(@"编制答疑/答疑列表/Item[{0}]/答疑对比表/修改变更列表", count));
                            if (datamodel != null && datamodel.Node != null)
                            {
                                var newnode = datamodel.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                                if (newnode != null)
                                {
                                    var oldnode = datamodel.Node.SelectSingleNode("Item[@Name='" + Node.Name + "']");
                                    if (oldnode == null)
                                    {
                                        var child = newnode.Clone();
                                        (child as XmlElement).SetAttribute("Name", Node.Name);
                                        (child.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", Node.Name);
                                        (child.SelectSingleNode("名称") as XmlElement).SetAttribute("Value", Node.Name);
                                        (child.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", Node.Name);
                                        (child.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "重新导入清单");
                                        datamodel.Node.AppendChild(child);
                                    }
                                    else
                                    {
                                        (oldnode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "重新导入清单");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //do nothing
                    }
                }
            }

            // AfterSetValue runs before listeners are notified and cannot stop the notification.
            bool handled = false;
            if (AfterSetValue != null)
            {
                AfterSetValue.Invoke(item, ref value, ref handled);
            }
            PostPropertyChanged(s);
        }
        /// <summary>
        /// For each live model registered under path, raises PropertyChanged for every name that
        /// model recorded for the same path. A model whose loop throws, for example from a handler,
        /// is skipped and the rest continue.
        /// </summary>
        private void PostPropertyChanged(string path)
        {
            if (ModelSet().ContainsKey(path))
            {
                // Indexed access reads the list's current count at each step.
                for (int i = 0; i < ModelSet()[path].Count; i++)
                {
                    var v = ModelSet()[path][i];
                    if (v.IsAlive)
                    {
                        BaseDataModel value = v.Target as BaseDataModel;
                        if (value.Notifys.ContainsKey(path))
                        {
                            try
                            {
                                foreach (var n in value.Notifys[path])
                                {
                                    value.OnPropertyChanged(n);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }
        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so equal values raise nothing and return false.
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Only per-column errors are reported, through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the element for columnName under Node, or else under its parent. Each failing rule
        /// overwrites result, so the last failing rule decides the message. An empty result means
        /// the column passed and is recorded as Validated="True".
        /// </summary>
        public string validate(string columnName, string propertyName)
        {
            string result = string.Empty;

            XmlElement element = Node.SelectSingleNode(columnName) as XmlElement;
            // This read registers propertyName, so a later change to the column raises the
            // property again and the binding revalidates.
            var columnValue = GetValue(columnName, propertyName).ToString();
            if (element == null && Node.ParentNode != null)
            {

                element = Node.ParentNode.SelectSingleNode(columnName) as XmlElement;
                // The parent's value is read with this model as destModel, so the notification
                // still reaches this model.
                columnValue = new DataModel(Node.ParentNode).GetValue(columnName, propertyName, this).ToString();
            }

            if (element != null)
            {
                // Reads NeedValidate from this node and registers property "Value" for it.
                // ToSafeBoolean is given true here, and the rules run only when the result is
                // true.
                if (GetValue("NeedValidate", "Value").ToSafeBoolean(true))
                {
                    //判断是否需要验证
                    string error = element.GetAttribute("ErrorMsg").ToString();
                    // A non-empty ErrorMsg_Expr is recomputed and cached into ErrorMsg, so the
                    // message can depend on other data.
                    if (element.HasAttribute("ErrorMsg_Expr") && !string.IsNullOrEmpty(element.GetAttribute("ErrorMsg_Expr").ToSafeString()))
                    {
                        var expr = element.GetAttribute("ErrorMsg_Expr");
                        error = Calucate(element, expr, propertyName, this);
                        element.SetAttribute("ErrorMsg", error);
                    }

                    // 判断是否必须
                    if (element.HasAttribute("Required") && !string.IsNullOrEmpty(element.GetAttribute("Required").ToSafeString()) && element.GetAttribute("Required").ToSafeBoolean(false)
                        && string.IsNullOrEmpty(columnValue))
                    {
                        result = error;
                    }

                    // 最大长度
                    if (element.HasAttribute("Maxlength"))
                    {
                        int maxlength = 0;
                        try
                        {
                            // A Maxlength that is not an integer gives its own message. Length
                            // counts UTF-16 characters of the text value.
                            maxlength = Convert.ToInt32(element.GetAttribute("Maxlength"));
                            if (columnValue.Length > maxlength)
                            {
                                result = "最大长度为" + maxlength + "，数据已超长";
                            }
                        }
                        catch
                        {
                            result = "数据最大长度值不合规，请重试";
                        }
                    }
                    // 最小值
                    if (element.HasAttribute("Minimum") && !string.IsNullOrEmpty(element.GetAttribute("Minimum").ToSafeString()) &&
                        new DataModel(element).GetValueAsFloat("Minimum") > columnValue.ToSafeFloat())
                    {
                        result = error;
                    }
                    // 最大值
                    if (element.HasAttribute("Maximum") && !string.IsNullOrEmpty(element.GetAttribute("Maximum").ToSafeString()) &&
                        new DataModel(element).GetValueAsFloat("Maximum") < columnValue.ToSafeFloat())
                    {
                        result = error;
                    }

                    // 验证通过
                    if (element.HasAttribute("Restriction") && !string.IsNullOrEmpty(element.GetAttribute("Restriction").ToSafeString()))
                    {
                        // The Restriction text is read through GetValue, so a Restriction_Expr can
                        // build it, and it is then evaluated against the element.
                        var s = new DataModel(element).GetValue("Restriction").ToString();
                        if (!Calucate(element, s, propertyName, this).ToSafeBoolean(false))
                        {
                            result = error;
                        }
                    }

                    // 验证复杂
                    if (element.HasAttribute("Pattern") && !string.IsNullOrEmpty(element.GetAttribute("Pattern").ToSafeString()))
                    {
                        string pattern = element.GetAttribute("Pattern").ToSafeString();
                        // Singleline lets '.' match newlines. Match is not anchored, so a pattern
                        // needs ^ and $ to test the whole value.
                        System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.Singleline;
                        if (!System.Text.RegularExpressions.Regex.Match(columnValue.ToSafeString(), pattern, regexOptions).Success)
                        {
                            result = error;
                        }
                    }

                }

                if (string.IsNullOrEmpty(result))
                {
                    element.SetAttribute("Validated", "True");
                }
                else
                {
                    element.SetAttribute("Validated", "False");
                }

                // The three-argument SetValue overload binds to isOverride, so ErrorCount is
                // written as "0" even when it already holds that value.
                if ((Node as XmlElement).HasAttribute("ErrorCount"))
                {
                    SetValue("ErrorCount", "0", true);
                }
            }

            return result;
        }

        /// <summary>
        /// 检验指定的列是否可通过验证，通过指定RESTRICTION属性活PATTERN属性中的表达式对应的，
        /// 通常情况下，RESTRITION是一简单的数学验证表达式，而PATTERN则是一正则表达式
        /// </summary>
        /// <param name="columnName">字段名称</param>
        /// <returns>字段验证结果，如果为空字符串，表示验证通过</returns>
        public virtual string this[string columnName]
        {
            get
            {
                // The column name also serves as the property name to register.
                return validate(columnName, columnName);
            }
        }

        /// <summary>
        /// Dynamic reads use the member name as both the item and the property name, so a binding
        /// registers itself for changes. Any exception yields an empty string, and returning true
        /// means unknown members never raise a binder error.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = string.Empty;
            try
            {
                result = GetValue(binder.Name, binder.Name);
            }
            catch (Exception)
            {
            }

            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            try
            {
                // Line breaks are also removed here before SetValue strips spaces again.
                value = value.ToSafeString().Replace(" ", "").Replace("\r\n", "");
                SetValue(binder.Name, value);

                if (Node.ParentNode != null && Node.ParentNode.ParentNode != null)
                {
                    //绑定变更信息！
                    var extmodel = Node.ParentNode.ParentNode.SelectSingleNode("Extension/Controls/Header/" + Node.Name);

                    // Runs only when Node is a field of an Item row and the grandparent's
                    // Extension/Controls/Header entry for this field has Group true. The value is
                    // then copied to related rows.
                    if (Node.ParentNode.Name == "Item" && extmodel != null && new DataModel(extmodel).GetValueAsBoolean("Group"))
                    {
                        XmlNode previtem = null;
                        XmlNode nextitem = null;
                        bool next = true;
                        bool prev = true;

                        // Walks forward through the consecutive Item siblings of the parent row.
                        // Each one gets the field, and so do its nested Item children.
                        while (next)
                        {
                            if (previtem == null)
                            {
                                previtem = Node.ParentNode.NextSibling;
                            }
                            else
                            {
                                previtem = previtem.NextSibling;
                            }
                            if (previtem != null && previtem.Name == "Item")
                            {
                                new DataModel(previtem).SetValue(Node.Name, value);

                                //add children
                                foreach (XmlNode child in previtem.SelectNodes("Item"))
                                {
                                    new DataModel(child).SetValue(Node.Name, value);
                                }
                            }
                            else
                            {
                                next = false;
                            }
                        }

                        //children
                        foreach (XmlNode child in Node.ParentNode.SelectNodes("Item"))
                        {
                            new DataModel(child).SetValue(Node.Name, value);
                        }

                        // Walks the parent's following Item siblings again and sets the field on
                        // each sibling row only.
                        while (prev)
                        {
                            if (nextitem == null)
                            {
                                nextitem = Node.ParentNode.NextSibling;
                            }
                            else
                            {
                                nextitem = nextitem.NextSibling;
                            }
                            if (nextitem != null && nextitem.Name == "Item")
                            {
                                new DataModel(nextitem).SetValue(Node.Name, value);
                            }
                            else
                            {
                                prev = false;
                            }
                        }
                        // The template row gets the value too, so rows added later start with it.
                        // Any exception in this method is swallowed, and the member set still
                        // reports success.
                        new DataModel(Node.ParentNode.ParentNode.SelectSingleNode("Extension/Controls/NewRowTemplate/Item")).SetValue(Node.Name, value);


                    }
                }
            }
            catch (Exception)
            {
            }


            return true;
        }
    }
}
