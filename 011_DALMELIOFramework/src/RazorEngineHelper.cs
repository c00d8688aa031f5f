/*
 * Turns an XML template file into Razor source and renders it with a model. RunCompile reads the
 * file, then ResetTemplateKey strips @…*@ notes, inlines @Include files, parses the result as XML
 * and rewrites v-if and v-for attributes and {{ expr }} placeholders into Razor code through
 * NodeToTemplate, AddShell and MatchEvaluator. The generated text is written beside the template
 * as a .tmp file, and its MD5 becomes the cache key handed with the text to Engine.RunCompile, so
 * changed output gets a new key while identical output reuses one.
 */
using RazorEngine.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace DALMELIO.Framework
{
    public class RazorEngineHelper
    {
        private static readonly object tmpFileLock = new object();

        /// <summary>
        /// 获取某个文件的哈希值
        /// </summary>
        /// <param name="fileAbsolutePath"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileAbsolutePath)
        {
            try
            {
                FileStream file = new FileStream(fileAbsolutePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // x2 gives two lowercase hex digits per byte, so the 16-byte MD5 becomes a
                    // 32-character string.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                // Callers get a new Exception carrying only the original message text.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        /// <summary>
        /// 执行编译
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="encoding"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string RunCompile(string filePath, Encoding encoding = null, object model = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;
            // A missing file returns this message as the result instead of throwing.
            if (!File.Exists(filePath))
                return "指定的文件不存在,请检查路径是否正确";
            string templateKey = GetMD5HashFromFile(filePath);
            string content = File.ReadAllText(filePath, encoding);

            //解析编译命令
            RazorEngineHelper.ResetTemplateKey(Path.GetDirectoryName(filePath), encoding, ref templateKey, ref content, model);
            // The static lock lets only one call at a time write and hash a .tmp file, so another
            // call for the same template cannot overwrite it between the write and the hash.
            lock (tmpFileLock)
            {
                File.WriteAllText(filePath + ".tmp", content, encoding);
                templateKey = RazorEngineHelper.GetMD5HashFromFile(filePath + ".tmp");
            }
            return Engine.RunCompile(content, templateKey, model);
        }

        private static void ResetTemplateKey(string path, Encoding encoding, ref string templateKey, ref string content, object model)
        {
            #region 开始解析@备注
            // Notes are stripped before includes are inlined, so notes inside included files stay
            // in the text.
            content = IgnoreNotes(content);
            #endregion 开始解析@备注

            #region 解析子模型开始<!--@include File="foo.xml"--> 可参考 https://github.com/nanoframework/Nitro/blob/master/TemplateEngine.Docs/RazorReference.md
            //解析子模型开始@Include("foo.xml") 
            string szPatternInclude = @"\@Include\(.+?\)";
            // The lazy match ends at the first ')': @Include("part.xml") becomes part.xml once the
            // parenthesis, prefix and quotes are removed, and the name is resolved against the
            // template's directory.
            Regex _RegexInclude = new Regex(szPatternInclude, RegexOptions.IgnoreCase);
            // Matches are collected once, so @Include directives inside included content are not
            // expanded.
            MatchCollection _matchInclude = _RegexInclude.Matches(content);
            if (_matchInclude.Count > 0)
            {
                List<string> modeKeys = new List<string>();
                string filePath = string.Empty;
                for (var i = 0; i < _matchInclude.Count; i++)
                {
                    if (_matchInclude[i].Value.Length > 0)
                    {
                        //获取嵌套模型
                        filePath = _matchInclude[i].Value.Replace(")", string.Empty).Replace("@Include(", string.Empty).Replace("\"", string.Empty).Replace("'", string.Empty);
                        filePath = Path.Combine(path, filePath);
                        string includedContent = File.ReadAllText(filePath, encoding);
                        // Replace swaps every occurrence, so a repeated directive is inlined
                        // everywhere on its first pass; later passes find nothing to replace but
                        // still add its hash.
                        content = content.Replace(_matchInclude[i].Value, includedContent);
                        modeKeys.Add(GetMD5HashFromFile(filePath));
                    }
                }

                //模型也发生了改变，需要重新计算templateKey ，必须要templateKey 新才能再templateKey重新编译
                templateKey = templateKey + string.Join("", modeKeys);
            }
            #endregion
            #region 解析foreach if 
            XmlDocument doc = new XmlDocument();
            // After includes the text must be well-formed XML with one root element, or LoadXml
            // throws.
            doc.LoadXml(content);
            StringBuilder sbResult = new StringBuilder("");
            sbResult.Append("@using System;");
            sbResult.Append("@using System.Xml;");
            sbResult.Append("@using DALMELIO.Framework;");
            // _index and M are defined up front and seeded in models, so attribute values that
            // name them get the @ prefix.
            sbResult.Append("@{ var _index = 0;}");
            sbResult.Append("@{ var M = Model;}");
            List<string> models = new List<string>() { "M", "_index" };
            foreach (XmlNode Node in doc.ChildNodes)
            {
                // Only elements are converted; other top-level nodes such as comments get only the
                // {{ }} replacement.
                if (Node is XmlElement)
                    sbResult.AppendLine(RazorEngineHelper.NodeToTemplate(Node, models));
                else
                    sbResult.AppendLine(RazorEngineHelper.MatchEvaluator(Node.OuterXml));
            }
            content = sbResult.ToString();
            #endregion
        }

        #region NODE节点=>MODEL
        private static string IgnoreNotes(string content)
        {
            // Matches @, one non-word character, then text up to the first *@, so @* note *@ is
            // removed; '.' does not cross line breaks, so notes spanning several lines stay.
            string szPatternStart = @"@\W.+?\*@";
            Regex _RegexStart = new Regex(szPatternStart, RegexOptions.IgnoreCase);
            MatchCollection _matchStart = _RegexStart.Matches(content);
            for (var i = 0; i < _matchStart.Count; i++)
            {
                if (_matchStart[i].Value.Length > 0)
                {
                    content = content.Replace(_matchStart[i].Value, string.Empty);
                }
            }
            return content;
        }
        /// <summary>
        /// 将XMLNode转换成特定视图引擎模板 RazorEngine 暂时支持 v-if  v-for
        /// </summary>
        /// <param name="node"></param>
        /// <param name="models">模板参数</param>
        /// <returns></returns>
        private static string NodeToTemplate(XmlNode node, List<string> models)
        {
            // GetAttribute returns an empty string when the attribute is absent; both attributes
            // are removed so they do not reach the output.
            var v_if = (node as XmlElement)?.GetAttribute("v-if");
            var v_for = (node as XmlElement)?.GetAttribute("v-for");
            (node as XmlElement)?.RemoveAttribute("v-if");
            (node as XmlElement)?.RemoveAttribute("v-for"); //v-for只作用于自身的内容区域，不作用于属性

            //默认循环中使用变量index
            if (!string.IsNullOrEmpty(v_for))
            {
                // The loop variable joins the shared models list and is never removed, so this
                // element's attributes, its descendants and elements processed later all treat it
                // as a model reference.
                models.Add(GetForeachModel(v_for));
            }
            if (node.ChildNodes != null)
            {
                StringBuilder templateNode = new StringBuilder("");
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode is XmlElement)
                    {
                        templateNode.Append(NodeToTemplate(childNode, models));
                    }
                    else
                        templateNode.Append(MatchEvaluator(childNode.OuterXml));
                }
                // Setting InnerXml re-parses the generated text, so it must stay well-formed; a
                // nested v-if containing < fails here.
                node.InnerXml = templateNode.ToString();
            }

            //解析属性中的模型引用
            foreach (XmlAttribute attr in node.Attributes)
            {
                foreach (var item in models)
                {
                    // With loop variable item, a value item.Name becomes @item.Name; single quotes
                    // become double quotes.
                    if (attr.Value == item || attr.Value.StartsWith(item + "."))
                        attr.Value = "@" + attr.Value.Replace("'", @"""");
                }
                attr.Value = RazorEngineHelper.MatchEvaluator(attr.Value);
            }
            return RazorEngineHelper.AddShell(node.OuterXml, v_for, v_if);
        }
        private static string GetForeachModel(string value_v_for)
        {
            if (string.IsNullOrEmpty(value_v_for))
                throw new Exception(string.Format("v-for内容不能为空，ps：v-for=\"item in list\""));
            var _RegexForEach = System.Text.RegularExpressions.Regex.Match(value_v_for, "(.*?)\\s+in\\s+(.*?)", RegexOptions.Singleline);
            if (!_RegexForEach.Success)
                throw new Exception(string.Format("[{0}]不符合v-for语法，ps：v-for=\"item in list\"", value_v_for));
            // Group 1 is the text before the first "in" surrounded by whitespace, e.g. "item in
            // M.Items" yields item.
            return _RegexForEach.Groups[1].Value;
        }
        private static string MatchEvaluator(string value)
        {
            string szPattern = @"\{\{\s*(.*?)\s*\}\}";
            var Regex4 = new Regex(szPattern, RegexOptions.IgnoreCase);
            return Regex4.Replace(value, match =>
            {
                // The pattern trims surrounding whitespace: {{ M.Get('a') }} becomes @M.Get("a").
                return "@" + match.Groups[1].Value.Replace("'", @"""");
            });
        }
        // v-if v-for
        // if 执行前不影响foreach索引顺序
        // 先v-if，再v-for
        /// <summary>
        /// 将v-if v-for 转义为相应的视图代码，若联动 不建议使用这种表达式，建议在编写模型的代码时候解决
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="value_v_for"></param>
        /// <param name="value_v_if"></param>
        /// <returns></returns>
        static string AddShell(string xml, string value_v_for, string value_v_if)
        {
            //循环嵌套加上if条件 而不是先 if 后 foreach
            if (!string.IsNullOrEmpty(value_v_if))
            {
                StringBuilder ifsb = new StringBuilder("");
                // The condition wraps the element before the loop is added, so it sits inside the
                // foreach and is evaluated once per iteration.
                ifsb.AppendLine(@"if(" + value_v_if.Replace(@"'", @"""") + @")");
                ifsb.AppendLine(@"{");
                ifsb.AppendLine(xml);
                ifsb.AppendLine(@"}");
                xml = ifsb.ToString();
            }
            if (!string.IsNullOrEmpty(value_v_for))
            {
                // A fresh GUID names the saved-index variable, so nested loops do not declare the
                // same name twice.
                string temindex = GuidHelper.GetGuidN();
                //重置index=0是必须的，一次渲染 N次复制父级的索引，传到子级中
                StringBuilder forsb = new StringBuilder("");
                forsb.AppendLine(@"var index_" + temindex + @"=_index;");
                // Trace: an outer loop on its second item has _index 2; the inner loop saves 2,
                // resets to 0, shows 1, 2, 3 for three items, then restores 2.
                forsb.AppendLine(@"_index = 0;");
                forsb.AppendLine(@"foreach(var " + value_v_for.Replace(@"'", @"""") + @")");
                forsb.AppendLine(@"{");
                forsb.AppendLine(@"_index = _index + 1;");
                forsb.AppendLine(xml);
                forsb.AppendLine(@"}");
                forsb.AppendLine(@"_index = index_" + temindex + @";");
                xml = forsb.ToString();
            }


            if (!string.IsNullOrEmpty(value_v_if) || !string.IsNullOrEmpty(value_v_for))
            {
                StringBuilder shell = new StringBuilder("");
                // Wraps the generated statements in a Razor code block; elements with neither
                // attribute are returned without it.
                shell.AppendLine(@"@{");
                shell.AppendLine(xml);
                shell.AppendLine(@"}");
                xml = shell.ToString();
            }

            StringBuilder result = new StringBuilder("");
            result.AppendLine(@"");
            result.Append(xml);
            result.AppendLine(@"");

            return result.ToString();
        }
        #endregion

    }
}
