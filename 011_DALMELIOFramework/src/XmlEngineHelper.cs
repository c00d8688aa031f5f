/*
 * Renders an XML template against a model. RunCompile reads the file, removes @…*@ notes and
 * inlines <Include> files recursively, then pastes @Include() files in as raw text. It parses the
 * result and walks it node by node. Elements may carry v-for and v-if attributes, and a v-node
 * element emits only its children. Each {path} in text or in an opening tag is replaced by a value
 * read by reflection from the model or from a loop variable. The static fields are shared by all
 * calls and are set by RunCompile for the current run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 引擎模版解析类
    /// V1.0-支持for、if、取值、引入、定义
    /// </summary>
    public class XmlEngineHelper
    {
        /// <summary>
        /// Static methods of this type are the second place a function call in a path is looked up,
        /// after _extension. RunCompile sets it to GDataInterface.
        /// </summary>
        private static Type _modelbase;
        /// <summary>
        /// Optional type whose static methods are tried first for function calls in paths; when it
        /// is null, that step is skipped.
        /// </summary>
        private static Type _extension;
        /// <summary>
        /// Childless copy of the template's root element. MatchText sets an attribute on it so that
        /// the XML writer escapes each value.
        /// </summary>
        private static XmlElement _safenode;

        /// <summary>
        /// 模板编译
        /// </summary>
        /// <param name="filePath">模板文件</param>
        /// <param name="encoding">编码类型</param>
        /// <param name="model">模型</param>
        /// <returns></returns>
        public static string RunCompile(string filePath, Encoding encoding = null, object model = null, Type extension = null)
        {
            if (!System.IO.File.Exists(filePath)) throw new Exception(string.Format("模板文件[{0}]不存在", filePath));
            if (encoding == null) encoding = Encoding.UTF8;
            _modelbase = typeof(GDataInterface);
            _extension = extension;

            // Order matters: <Include> files are resolved and parsed first, then @Include() text
            // is pasted in, and only then are v-for, v-if and {…} evaluated.
            string template = ReadAndIncludeTemplate(filePath, encoding);
            string xml = ConvertTemplate(System.IO.Path.GetDirectoryName(filePath), encoding, template, model);
            System.IO.File.WriteAllText(filePath + ".tmp", xml, encoding);
            return xml;
        }

        #region 模板读取、引入/替换

        /// <summary>
        /// 读取并且引入xml内容
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private static string ReadAndIncludeTemplate(string template, Encoding encoding)
        {
            // Notes are removed before the include search, so an <Include> inside a note is never
            // loaded.
            string content = IgnoreNotes(System.IO.File.ReadAllText(template, encoding));

            /********找到text里面所有<Include></Include>*********/
            string pattern = @"<Include>(.+?)</Include>";
            // Without Singleline, the lazy .+? needs an include tag to sit on one line; matching
            // ignores case.
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(content);
            if (matches.Count > 0)
            {
                string file = string.Empty;
                for (int i = 0; i < matches.Count; i++)
                {
                    if (matches[i].Value.Length > 0)
                    {
                        file = matches[i].Value.Replace("<Include>", string.Empty).Replace("</Include>", string.Empty);
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        // The included file goes through the same steps, including its own notes
                        // and <Include> tags, and must then be a well-formed XML document. Only
                        // its root element's OuterXml replaces the tag, so any declaration in it
                        // is dropped. Paths are relative to the including file's folder.
                        doc.LoadXml(ReadAndIncludeTemplate(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(template), file), encoding));
                        // String.Replace swaps every identical occurrence, so a tag used twice is
                        // filled in everywhere on its first match.
                        content = content.Replace(matches[i].Value, doc.DocumentElement.OuterXml);
                    }
                }
            }
            return content;
        }

        /// <summary>
        /// 替换@Include()内容
        /// </summary>
        /// <param name="path"></param>
        /// <param name="encoding"></param>
        /// <param name="template"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string ConvertTemplate(string path, Encoding encoding, string template, object model)
        {

            /********找到text里面所有@Include()*********/
            string pattern = "\\@Include\\(.+?\\)";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(template);
            if (matches.Count > 0)
            {
                string file = string.Empty;
                for (int i = 0; i < matches.Count; i++)
                {
                    if (matches[i].Value.Length > 0)
                    {
                        // Example: @Include("part.xml") becomes part.xml, which is joined to the
                        // template's folder.
                        file = matches[i].Value.Replace(")", string.Empty).Replace("@Include(", string.Empty).Replace("\"", string.Empty).Replace("'", string.Empty);
                        file = System.IO.Path.Combine(path, file);
                        // The text is pasted in as it is, without note removal or further include
                        // expansion.
                        string content = System.IO.File.ReadAllText(file, encoding);
                        template = template.Replace(matches[i].Value, content);
                    }
                }
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(template);
            // CloneNode(false) keeps the root's name and attributes but none of its children.
            _safenode = doc.DocumentElement.CloneNode(false) as XmlElement;

            StringBuilder reslut = new StringBuilder();
            // The top scope maps "M" to the model, and loop variables and their "@idx" counters
            // are added beside it. A path whose first segment is not a key here is read from M.
            Dictionary<string, object> models = new Dictionary<string, object>() { { "M", model } };
            // Children of the document that are not elements, such as a declaration or a comment,
            // go through ConvertXmlText and keep their own text.
            foreach (XmlNode node in doc.ChildNodes)
            {
                reslut.Append(NodeToXml(node, models));
            }
            return reslut.ToString();
        }

        #endregion

        /// <summary>
        /// 取值转化结果为实际Xml
        /// </summary>
        /// <param name="node"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private static string NodeToXml(XmlNode node, Dictionary<string, object> models)
        {
            if (node is XmlElement)
            {
                XmlElement ele = node as XmlElement;
                var reslut = new StringBuilder();

                if (ele.HasAttribute("v-for"))
                {
                    string itemname;
                    IEnumerable items = MatchForeach(ele.Attributes["v-for"], models, out itemname);
                    // A loop name must differ from "M" and from every enclosing loop name. A
                    // sibling loop may reuse a name, because the name is removed when its loop
                    // ends.
                    if (models.ContainsKey(itemname)) throw new Exception(string.Format("变量{0}定义了多次[{1}]", itemname, ele.GetXPath()));
                    models.Add(itemname, null);
                    models.Add(string.Format("{0}.@idx", itemname), 1);
                    foreach (object item in items)
                    {
                        models[itemname] = item;
                        // v-if is tested for each item after the item is set, so it can refer to
                        // that item. A skipped item does not advance @idx: for items a, b, c with
                        // b skipped, a gets 1 and c gets 2.
                        if (ele.HasAttribute("v-if") && !MatchIF(ele.Attributes["v-if"], models)) continue;
                        reslut.Append(ConvertElement(ele, models));
                        models[string.Format("{0}.@idx", itemname)] = (int)models[string.Format("{0}.@idx", itemname)] + 1;
                    }
                    models.Remove(itemname);
                    models.Remove(string.Format("{0}.@idx", itemname));
                }
                else
                {
                    if (!ele.HasAttribute("v-if") || MatchIF(ele.Attributes["v-if"], models))
                    {
                        reslut.Append(ConvertElement(ele, models));
                    }
                }
                return reslut.ToString();
            }
            else
            {
                return ConvertXmlText(node, models);
            }
        }

        /// <summary>
        /// 转化Xml标签含子集
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private static string ConvertElement(XmlElement ele, Dictionary<string, object> models)
        {
            try
            {
                // The template element is deep-cloned because it is rendered once per loop item,
                // and the attribute edits below must not change it.
                XmlElement node = ele.CloneNode(true) as XmlElement;
                node.RemoveAttribute("v-for");
                node.RemoveAttribute("v-if");
                //转化值不存在的可选属性节点
                XmlAttribute[] attrs = new XmlAttribute[node.Attributes.Count];
                // The attributes are copied to an array first because the loop removes and
                // rewrites entries of the live collection.
                node.Attributes.CopyTo(attrs, 0);
                foreach (XmlAttribute attr in attrs)
                {
                    // An attribute written as ?{path} is optional: it is dropped when the value is
                    // null and otherwise rewritten as {path} for MatchText to fill. For example,
                    // title="?{M.Note}" with Note null leaves no title.
                    Match match = Regex.Match(attr.Value, @"\s*\?\s*\{\s*(.*?)\s*\}", RegexOptions.Singleline);
                    if (!match.Success) continue;
                    object value = ReflectionValue(match.Groups[1].Value, models);
                    if (value == null) node.RemoveAttribute(attr.Name);
                    else node.SetAttribute(attr.Name, string.Format("{{{0}}}", match.Groups[1].Value));
                }

                // A v-node element outputs only its rendered children; its own tag and attributes
                // never reach the output.
                if (ele.Name == "v-node")
                {
                    //v-node标注的不会显示本级标签，直接将子标签循环输出
                    var result = new StringBuilder();
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        result.Append(NodeToXml(child, models));
                    }
                    return result.ToString();
                }
                else
                {
                    var sb = new StringBuilder();
                    // The inner XML is cut out of OuterXml to leave only the tags. The cut starts
                    // Name.Length + 3 characters (for "</" and ">") plus InnerXml.Length before
                    // the end. For <a>xy</a>, 9 − 1 − 3 − 2 = 3, and removing 2 characters gives
                    // <a></a>.
                    string xml = string.IsNullOrEmpty(node.InnerXml) ? node.OuterXml : node.OuterXml.Remove(node.OuterXml.Length - node.Name.Length - 3 - node.InnerXml.Length, node.InnerXml.Length);
                    // A self-closing tag has no children, so its attributes are filled in a single
                    // pass.
                    if (xml.EndsWith("/>"))
                    {
                        sb.Append(MatchText(xml, models));
                    }
                    else
                    {
                        // Splitting on '>' puts the opening tag in arr[0] and the closing tag,
                        // without its '>', in arr[1]. Only the opening tag goes through MatchText;
                        // the children are rendered recursively and the closing tag is written
                        // back unchanged.
                        string[] arr = xml.Split(new char[] { '>' });
                        sb.Append(MatchText(string.Format("{0}>", arr[0]), models));
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            sb.Append(NodeToXml(child, models));
                        }
                        sb.Append(string.Format("{0}>", arr[1]));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                // Each level adds its own node name in front, so a deep failure reports the names
                // joined by '/' before the message.
                throw new Exception(string.Format("{0}/{1}", ele.Name, ex.Message), ex);
            }
        }

        /// <summary>
        /// 转化Xml文本含子集
        /// </summary>
        /// <param name="node"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private static string ConvertXmlText(XmlNode node, Dictionary<string, object> models)
        {
            try
            {
                return MatchText(node.OuterXml, models);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}/{1}", node.Name, ex.Message), ex);
            }
        }

        /// <summary>
        /// 解释替换内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private static string MatchText(string text, Dictionary<string, object> models)
        {
            // Each {path} is replaced with its surrounding spaces trimmed, and each match ends at
            // the first '}'.
            Regex regex = new Regex(@"\{\s*(.*?)\s*\}", RegexOptions.IgnoreCase);
            return regex.Replace(text, (Match match) => {
                // The value is stored as an attribute of _safenode so the XML writer escapes it,
                // then read back from after the 20-character prefix G7XmlEngineSafeXml=" up to the
                // next quote. Quotes inside the value are escaped, so that quote closes it; for
                // example, a<b comes out as a&lt;b.
                _safenode.SetAttribute("G7XmlEngineSafeXml", ReflectionValue(match.Groups[1].Value, models).ReplaceXmlForbiddenChar(' '));
                string ret = _safenode.OuterXml.Substring(_safenode.OuterXml.IndexOf("G7XmlEngineSafeXml=\"") + 20);
                return ret.Remove(ret.IndexOf('"'));
            });
        }
        
        #region 取值相关

        /// <summary>
        /// 取v-for正则匹配结果
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private static IEnumerable MatchForeach(XmlAttribute attr, Dictionary<string, object> models, out string itemname)
        {
            // Example: "row in {M.Rows}" gives itemname "row" and the path M.Rows.
            Match match = Regex.Match(attr.Value, @"(.*?)\s+in\s+\{\s*(.*?)\s*\}", RegexOptions.Singleline);
            if (!match.Success) throw new Exception(string.Format("'{0}'不符合v-for语法（ps：v-for=\"item in {{M.list}}\"）", attr.Value));
            itemname = match.Groups[1].Value.Trim();
            object list = ReflectionValue(match.Groups[2].Value, models);
            // A null or non-enumerable value fails here. A string passes and is iterated character
            // by character.
            if (list == null || !(list is IEnumerable)) throw new Exception(string.Format("'{0}'值不是IEnumerable类型", match.Groups[2].Value));
            return (IEnumerable)list;
        }
        
        /// <summary>
        /// 分析正则匹配结果
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private static bool MatchIF(XmlAttribute attr, Dictionary<string, object> models)
        {
            bool temp;
            // The callback resolves each path through ReflectionValue against the scope it reads
            // from args[0], turning null into an empty string.
            var result = CalculatorHelper.Evaluate(attr.Value,
                (string evaluator, object[] args) =>
                {
                    var models1 = args[0] as Dictionary<string, object>;
                    var value = ReflectionValue(evaluator, models1);
                    return value == null ? "" : value;
                },
            models);
            // The evaluated text must read as true or false, ignoring case; anything else throws.
            if (!bool.TryParse(result, out temp)) throw new Exception(string.Format("'{0}'值不是bool类型", attr.Value));
            return temp;
        }

        /// <summary>
        /// 反射取值
        /// </summary>
        /// <param name="evaluator"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private static object ReflectionValue(string evaluator, Dictionary<string, object> models)
        {
            evaluator = evaluator.Trim();
            if (evaluator.Contains("@"))
            {
                // An "@" is allowed only in a "name.@idx" key of a running loop, such as row.@idx
                // inside "row in …".
                if (!evaluator.EndsWith(".@idx") || !models.ContainsKey(evaluator)) throw new Exception(string.Format("错误的取值写法[{0}]（ps：循环序号:{{**.@idx}}）", evaluator));
                return models[evaluator];
            }
            try
            {
                if (evaluator.Count(p => p == '(') != evaluator.Count(p => p == ')')) throw new Exception(string.Format("错误的取值写法[{0}] ps：{{***.**(xx)}}", evaluator));
                // Segments are split on '.', so a method argument cannot contain a dot. Fmt(a.b)
                // splits into Fmt(a and b), whose parentheses do not balance, and the path is
                // rejected below.
                var lv = evaluator.Split('.').ToList();
                if (!models.ContainsKey(lv[0]))
                {
                    // Example: Name becomes M.Name, while row.Title inside a loop over row stays
                    // as written.
                    lv.Insert(0, "M");
                }
                object model = models[lv[0]];
                for (int i = 1; i < lv.Count; i++)
                {
                    if (lv[i].Count(p => p == '(') != lv[i].Count(p => p == ')')) throw new Exception(string.Format("错误的取值写法[{0}] ps：括号内禁止使用[.]", evaluator));
                    if (lv[i].Count(p => p == '(') > 0)
                    {
                        Match match = Regex.Match(lv[i], @"\(\s*(.*?)\s*\)", RegexOptions.Singleline);
                        if (match.Success && !string.IsNullOrEmpty(match.Groups[1].Value))
                        {
                            // The argument is itself a path and is resolved recursively, for
                            // example Fmt(x) reads M.x or a loop variable x. A null value is
                            // passed as "", as it is written out.
                            object pvalue = ReflectionValue(match.Groups[1].Value, models) ?? "";//参数值
                            // Lookup order for a call with an argument: first a static method on
                            // _extension taking (current value, argument), then one on _modelbase,
                            // then an instance method of the current value taking the argument.
                            // The parameter types come from the runtime values.
                            MethodInfo method = _extension?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { model.GetType(), pvalue.GetType() });//取扩展方法
                            if (method == null) method = _modelbase?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { model.GetType(), pvalue.GetType() });//取基类方法
                            if (method != null) model = method.Invoke(null, new object[] { model, pvalue });
                            else
                            {
                                if(method == null) method = model.GetType()?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { pvalue.GetType() });//取实例方法
                                if (method == null) throw new Exception("方法不存在");
                                model = method.Invoke(model, new object[] { pvalue });
                            }
                        }
                        else
                        {
                            // The same order applies when there is no argument. The current value
                            // is then the only static parameter, and the instance method takes no
                            // parameters.
                            MethodInfo method = _extension?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { model.GetType() });//取扩展方法
                            if (method == null) method = _modelbase?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { model.GetType() });//取基类方法
                            if (method != null) model = method.Invoke(null, new object[] { model });
                            else
                            {
                                if (method == null) method = model.GetType()?.GetMethod(lv[i].Split('(')[0].Trim(), new Type[] { });//取实例方法
                                if (method == null) throw new Exception("方法不存在");
                                model = method.Invoke(model, new object[] { });
                            }
                        }
                    }
                    else
                    {
                        // A null current value skips later property segments, so M.A.B with A null
                        // yields null. A later method segment throws instead, and the catch below
                        // reports it.
                        Type type = model?.GetType();
                        if (type != null)
                        {
                            //取属性值
                            PropertyInfo pty = type.GetProperty(lv[i]);
                            if (pty != null)
                            {
                                model = pty?.GetValue(model);
                            }
                            else
                            {
                                var field = type.GetField(lv[i]);
                                if (field != null)
                                {
                                    model = field?.GetValue(model);
                                }
                                else throw new Exception("属性不存在");
                            }
                        }
                    }

                }
                return model;
            }
            catch (Exception ex)
            {
                // The full path is added to the message, and the inner exception keeps the
                // original error.
                throw new Exception(string.Format("读取[{0}]发生异常:{1}", evaluator, ex.Message), ex);
            }
        }

        #endregion

        #region 过滤内容相关

        /// <summary>
        /// 忽略@**和*@替换内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static string IgnoreNotes(string content)
        {
            /********找到所有被忽略内容*********/
            string pattern = @"@\W.+?\*@";
            // A note starts with '@' followed by a non-word character and ends at the next "*@" on
            // the same line, for example "@* old *@". The non-word rule keeps @Include( from
            // matching.
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(content);
            for (int i = 0; i < matches.Count; i++)
            {
                if (matches[i].Value.Length > 0)
                {
                    content = content.Replace(matches[i].Value, string.Empty);
                }
            }
            return content;
        }

        #endregion

    }
}
