/*
 * Extension methods that give the rest of the program lenient parsing, string trimming and
 * escaping, XML path and attribute helpers, and calls on a Hprose HTTP client. They also cover
 * collection and dictionary helpers and lookups in navigation lists. The string parsers fall back
 * to zero or a caller-given default instead of throwing. Object and double values reach those
 * parsers through ToSafeString, which turns null into a default string. The NavTool, NavFlow and
 * NavMenu overloads share one pattern: check for an item with a matching Header, throw G7Exception
 * when none exists, then act on the first match.
 */
using DALMELIO.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Windows;
using System.Windows.Media;

namespace System
{
    public static class TypeExtension
    {
        #region 字符串

        /// <summary>
        /// Null, empty and whitespace-only text all count as invalid; TrimEnd uses this to decide
        /// when to return early or fall back to whitespace trimming.
        /// </summary>
        public static bool IsInvalid(this string value)
        {
            return value.IsNullOrEmptyOrWhiteSpace();
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            var flag = value.IsNullOrEmpty();
            // Trim runs only after the null check, so null never reaches it; "  \t" trims to ""
            // and counts as empty.
            if (!flag) flag = value.Trim().IsNullOrEmpty();
            return flag;
        }

        /// <summary>
        /// bool.TryParse accepts "true" and "false" in any letter case, with surrounding whitespace
        /// allowed; anything else, null included, yields defaultValue.
        /// </summary>
        public static bool ToSafeBoolean(this string value, bool defaultValue = false)
        {
            bool returnValue;
            if (bool.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        /// <summary>
        /// A call with only the value binds here rather than to the overload taking a default,
        /// because C# overload resolution prefers the candidate that needs no omitted optional
        /// argument; SumString relies on this one.
        /// </summary>
        public static decimal ToSafeDecimal(this string value)
        {
            decimal returnValue = 0;
            // Parsing follows the current culture's number format, so whether "1,5" parses, and to
            // what, depends on the machine's settings.
            if (decimal.TryParse(value, out returnValue))
                return returnValue;
            else
                return (decimal)0;
        }

        public static double ToSafeDouble(this string value)
        {
            double returnValue;
            if (double.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }

        public static decimal ToSafeDecimal(this string value, decimal defaultValue = 0)
        {
            decimal returnValue;
            if (decimal.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        /// <summary>
        /// int.TryParse rejects fractions and values beyond Int32 range, so both "3.7" and
        /// "3000000000" give defaultValue.
        /// </summary>
        public static int ToSafeInt(this string value, int defaultValue = 0)
        {
            int returnValue;
            if (int.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        /// <summary>
        /// Goes through the double's string form, so fractions are not rounded: 5.0 becomes "5" and
        /// gives 5, while 5.5 becomes "5.5" and gives defaultValue.
        /// </summary>
        public static int ToSafeInt(this double value, int defaultValue = 0)
        {
            return value.ToSafeString().ToSafeInt(defaultValue);
        }

        /// <summary>
        /// A boxed 7 gives "7" and then 7; null gives "" and then defaultValue, as does any object
        /// whose ToString is not an integer.
        /// </summary>
        public static int ToSafeInt(this object value, int defaultValue = 0)
        {
            return value.ToSafeString().ToSafeInt(defaultValue);
        }

        /// <summary>
        /// Text outside the Int16 range, such as "40000", fails to parse and returns 0.
        /// </summary>
        public static Int16 ToSafeInt16(this string value)
        {

            Int16 returnValue;
            if (Int16.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }

        public static Int64 ToSafeInt64(this string value)
        {
            Int64 returnValue;
            if (Int64.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }
        #endregion

        #region g7string
        /// <summary>
        /// The overloads in this region repeat the string versions for g7string; each hands the
        /// value straight to the framework TryParse, so a g7string must be usable where a string is
        /// expected.
        /// </summary>
        public static bool ToSafeBoolean(this g7string value, bool defaultValue = false)
        {
            bool returnValue;
            if (bool.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        public static decimal ToSafeDecimal(this g7string value)
        {
            decimal returnValue = 0;
            if (decimal.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }

        public static double ToSafeDouble(this g7string value)
        {
            double returnValue;
            if (double.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }

        public static decimal ToSafeDecimal(this g7string value, decimal defaultValue = 0)
        {
            decimal returnValue;
            if (decimal.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        public static int ToSafeInt(this g7string value, int defaultValue = 0)
        {
            int returnValue;
            if (int.TryParse(value, out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        public static Int16 ToSafeInt16(this g7string value)
        {

            Int16 returnValue;
            if (Int16.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }

        public static Int64 ToSafeInt64(this g7string value)
        {
            Int64 returnValue;
            if (Int64.TryParse(value, out returnValue))
                return returnValue;
            else
                return 0;
        }
        #endregion

        /// <summary>
        /// Only null maps to defaultValue; an empty string or any other object returns its own
        /// ToString result.
        /// </summary>
        public static string ToSafeString(this object obj, string defaultValue = "")
        {
            if (obj == null)
                return defaultValue;
            else
                return obj.ToString();
        }

        /// <summary>
        /// Escapes the five XML special characters and swaps char 0x1F for a space; null input
        /// becomes "" through ToSafeString.
        /// </summary>
        public static string ToSafeXmlString(this object obj)
        {
            // The ampersand must be replaced first; otherwise the "&" inside the later "&lt;" or
            // "&quot;" would be escaped again, giving "&amp;lt;".
            return obj.ToSafeString().Replace("&", "&amp;")
                .Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("'", "&apos;")
                .Replace((char)0x1F, ' ');
        }

        /// <summary>
        /// Replaces each control character below 32 with dest, except tab (9), line feed (0xA) and
        /// carriage return (0xD), the only three that XML 1.0 allows in text.
        /// </summary>
        internal static string ReplaceXmlForbiddenChar(this object obj, char dest = ' ')
        {
            var s = obj.ToSafeString();
            for (int i = 0; i < 32; i++)
            {
                switch (i)
                {
                    case 9: continue;
                    case 0xA: continue;
                    case 0xD: continue;
                    default: break;
                }
                s = s.Replace((char)i, dest);
            }
            return s;
        }

        /// <summary>
        /// Removes one trailing occurrence of end under the given comparison; invalid value comes
        /// back unchanged, and an invalid end trims trailing whitespace instead.
        /// </summary>
        public static string TrimEnd(this string value, string end, StringComparison comparison = StringComparison.Ordinal)
        {
            if (value.IsInvalid())
                return value;

            if (end.IsInvalid())
                return value.TrimEnd();

            if (!value.EndsWith(end, comparison))
                return value;

            // Since value ends with end, the last index of end is the suffix itself: "a.txt.txt"
            // with ".txt" gives index 5 and the result "a.txt".
            var l = value.LastIndexOf(end, comparison);
            return value.Substring(0, l);
        }

        /// <summary>
        /// Cuts exactly one leading occurrence, so "--x" with "-" gives "-x"; StartsWith here uses
        /// the default culture-sensitive comparison.
        /// </summary>
        public static string TrimStart(this string value, string star)
        {
            if (star.IsInvalid())
                return value.TrimStart();

            if (!value.StartsWith(star))
                return value;

            return value.Substring(star.Length);
        }

        public static string GetXPath(this XmlNode node)
        {
            // The document node has no parent and ends the recursion with "", which makes the
            // finished path start with "/"; a detached non-attribute node also yields "".
            if (node == null || (node.ParentNode == null && !(node is XmlAttribute)))
                return "";

            if (node is XmlAttribute)
                return string.Format("{0}/@{1}", GetXPath((node as XmlAttribute).OwnerElement), node.Name);
            else if (node is XmlText || node is XmlCDataSection)
                return GetXPath(node.ParentNode);
            else if (node is XmlElement)
            {
                // GetRank is 0-based, so the first sibling gets no index and the third gets [3],
                // as in "/root/item[3]".
                var i = GetRank(node as XmlElement);
                if (i == 0)
                    return string.Format("{0}/{1}", GetXPath(node.ParentNode), node.Name);
                else
                    return string.Format("{0}/{1}[{2}]", GetXPath(node.ParentNode), node.Name, i + 1);
            }
            // Other node kinds, such as comments, give an empty path.
            return "";
        }

        public static string ReadXPathNodeAttribute(this XmlNode xml, string xpath, string name, string def = null)
        {
            if (xml == null)
                return def;
            // When the xpath selects nothing, ReadNodeAttribute receives null and returns def.
            return string.IsNullOrEmpty(xpath) ? xml.ReadNodeAttribute(name, def) : xml.SelectSingleNode(xpath).ReadNodeAttribute(name, def);
        }

        /// <summary>
        /// Only elements are read; for any other node type, or a missing attribute, def is
        /// returned, while an attribute present with an empty value returns "".
        /// </summary>
        public static string ReadNodeAttribute(this XmlNode xml, string name, string def = null)
        {
            if (xml == null)
                return def;
            if ((xml as XmlElement) != null && (xml as XmlElement).HasAttribute(name))
                return (xml as XmlElement)?.GetAttribute(name);
            return def;

        }

        /// <summary>
        /// Counts children of the parent matched by node.Name up to node itself, giving a 0-based
        /// position. SelectNodes treats the name as a relative XPath, so only same-named child
        /// elements are counted.
        /// </summary>
        public static int GetRank(this XmlElement node)
        {
            var index = 0;
            foreach (XmlNode item in node.ParentNode.SelectNodes(node.Name))
            {
                if (item.Equals(node))
                {
                    return index;
                }
                index++;
            }
            return index;
        }
        /// <summary>
        /// Polls the service until it answers or timeout milliseconds (20 seconds by default) pass,
        /// sleeping 200 ms after each WebException. Any other exception leaves the method uncaught.
        /// </summary>
        public static bool WaitService(this Hprose.Client.HproseHttpClient client, int timeout = 20 * 1000)
        {
            var time = DateTime.Now.AddMilliseconds(timeout);

            while (DateTime.Now < time)
            {
                try
                {
                    client.Invoke("_Connect_Region_Service");
                    return true;
                }
                catch (WebException)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
            return false;
        }

        /// <summary>
        /// Makes one attempt at the same remote call as WaitService; any failure is logged through
        /// ServiceManager and reported as false.
        /// </summary>
        public static bool Connect(this Hprose.Client.HproseHttpClient client)
        {
            try
            {
                client.Invoke("_Connect_Region_Service");
                return true;
            }
            catch (Exception e) { ServiceManager.LogError(e); return false; }

        }

        public static int ServiceProcessId(this Hprose.Client.HproseHttpClient client)
        {
            // Reuses the connect call and casts its result, so the remote side must return a boxed
            // int or an InvalidCastException is thrown.
            return (int)(client.Invoke("_Connect_Region_Service"));
        }

        public static void RegistParent(this Hprose.Client.HproseHttpClient client, long handle)
        {
            client.Invoke("_Regist_Parent", handle);
        }

        public static void StartModule(this Hprose.Client.HproseHttpClient client, string filename)
        {
            client.Invoke("_Register_Module", filename);
        }

        public static void ConvertToPDF(this Hprose.Client.HproseHttpClient client, string word, string pdf, System.Drawing.Color color, bool bookmark)
        {
            // Both paths, the color and the bookmark flag are passed through as call arguments;
            // the conversion itself happens on the remote side.
            client.Invoke("_Convert_To_PDF", word, pdf, color, bookmark);
        }

        public static bool IsStartedModule(this Hprose.Client.HproseHttpClient client)
        {
            // The cast throws if the remote result is not a boxed bool.
            return (bool)client.Invoke("_Is_Registed_Module");
        }

        /// <summary>
        /// Converts both documents to JSON objects and pairs up the top-level keys present in both,
        /// handing each pair to the JToken overload below.
        /// </summary>
        public static void CopyTo(this XmlDocument source, ref XmlDocument dest)
        {
            var sourceJObject = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(JsonConvert.SerializeXmlNode(source));
            var destJObject = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(JsonConvert.SerializeXmlNode(dest));
            foreach (var item in sourceJObject)
            {
                if (destJObject.ContainsKey(item.Key))
                    CopyTo(item.Value, destJObject[item.Key]);
            }
        }

        static void CopyTo(Newtonsoft.Json.Linq.JToken source, Newtonsoft.Json.Linq.JToken dest)
        {

        }
        /// <summary>
        /// Adds a collection of items to the <see cref="System.Collections.ObjectModel.Collection{T}"/>
        /// </summary>
        /// <typeparam name="T">Collection type</typeparam>
        /// <param name="collection">Collection to add items to</param>
        /// <param name="items">Items to add to collection</param>
        /// <returns>Returns the collection with items added</returns>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var itemToAdd in items)
                collection.Add(itemToAdd);

            return collection;
        }

        /// <summary>
        /// Each string is added through an implicit conversion to g7text; the two overloads that
        /// follow rely on conversions between string and g7string the same way.
        /// </summary>
        public static Collection<g7text> AddRange(this Collection<g7text> collection, IEnumerable<string> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var itemToAdd in items)
                collection.Add(itemToAdd);

            return collection;
        }

        public static Collection<string> AddRange(this Collection<string> collection, IEnumerable<g7string> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var itemToAdd in items)
                collection.Add(itemToAdd);

            return collection;
        }

        public static Collection<g7string> AddRange(this Collection<g7string> collection, IEnumerable<string> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var itemToAdd in items)
                collection.Add(itemToAdd);

            return collection;
        }

        /// <summary>
        /// Returns the declared member name, or null when the value matches no single member, such
        /// as combined flags or a cast of an unnamed number.
        /// </summary>
        public static string Name(this Enum value)
        {
            return Enum.GetName(value.GetType(), value);
        }

        /// <summary>
        /// Returns every position of c in ascending order; null or empty text gives an empty list
        /// rather than null.
        /// </summary>
        public static List<int> IndexsOf(this string value, char c)
        {
            List<int> indexs = new List<int>();
            if (!string.IsNullOrEmpty(value))
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == c)
                        indexs.Add(i);
                }
            }
            return indexs;
        }

        /// <summary>
        /// Keeps every element of each key group with two or more members, so { a, b, a } yields
        /// both a's; groups follow the order of first appearance.
        /// </summary>
        public static IEnumerable<TSource> Duplicates<TSource, TKey>(
           this IEnumerable<TSource> source,
           Func<TSource, TKey> selector)
        {
            return source
                .GroupBy(selector)
                .Where(i => i.IsMultiple())
                .SelectMany(i => i);
        }

        /// <summary>
        /// TKey cannot be inferred from the arguments, so callers must name both type arguments;
        /// the identity selector groups by element equality.
        /// </summary>
        public static IEnumerable<TSource> Duplicates<TSource, TKey>(
          this IEnumerable<TSource> source)
        {
            return source.Duplicates(i => i);
        }

        /// <summary>
        /// Advances a fresh enumerator at most twice, so it answers "two or more" without walking
        /// the whole sequence.
        /// </summary>
        public static bool IsMultiple<T>(this IEnumerable<T> source)
        {
            var i = source.GetEnumerator();
            return i.MoveNext() && i.MoveNext();
        }

        /// <summary>
        /// Not an extension method; IndexOf gives 0 when value is first and -1 when it is absent,
        /// and both cases return default(T).
        /// </summary>
        public static T BeforeItem<T>(IList<T> source, T value)
        {
            int index = source.IndexOf(value);
            return (index <= 0 ? default(T) : source[index - 1]);
        }

        /// <summary>
        /// For an AggregateException the direct inner messages are joined with a full-width
        /// semicolon; a nested aggregate contributes only its own Message.
        /// </summary>
        public static string Message(this Exception e)
        {
            if (e is AggregateException)
            {
                var sep = "；";
                AggregateException e2 = e as AggregateException;
                return string.Join(sep, e is AggregateException ? e2.InnerExceptions?.Select(p => p.Message) : null);
            }
            else
                return e.Message;
        }

        /// <summary>
        /// An element that matches but is itself null is indistinguishable from no match, because
        /// the result is tested against null.
        /// </summary>
        public static bool Contains<TSource>(this ObservableCollection<TSource> source, Func<TSource, bool> predicate)
        {
            return source.FirstOrDefault(predicate) != null;
        }

        public static bool Contains<TSource>(this IList<TSource> source, Func<TSource, bool> predicate)
        {
            return source.FirstOrDefault(predicate) != null;
        }

        public static bool Remove<TSource>(this ObservableCollection<TSource> source, Func<TSource, bool> predicate)
        {
            // Removes only the first matching element and returns whether a removal took place.
            return source.Remove(source.FirstOrDefault(predicate));
        }

        public static bool Remove<TSource>(this IList<TSource> source, Func<TSource, bool> predicate)
        {
            return source.Remove(source.FirstOrDefault(predicate));
        }

        /// <summary>
        /// Copies by a round trip through XmlSchemaHelper's serialize and deserialize calls, so the
        /// copy holds only the state that round trip preserves.
        /// </summary>
        public static T Clone<T>(this T source) where T : NotifyModel
        {
            return XmlSchemaHelper.DESerializer<T>(XmlSchemaHelper.XmlSerializer<T>(source));
        }

        public static ObservableCollection<T> Clone<T>(this ObservableCollection<T> source) where T : NotifyModel
        {
            return XmlSchemaHelper.DESerializer<ObservableCollection<T>>(XmlSchemaHelper.XmlSerializer<ObservableCollection<T>>(source));
        }
        public static G7TableCollection<T> Clone<T>(this G7TableCollection<T> source) where T : NotifyModel
        {
            return XmlSchemaHelper.DESerializer<G7TableCollection<T>>(XmlSchemaHelper.XmlSerializer<G7TableCollection<T>>(source));
        }

        /// <summary>
        /// string.Join writes null elements as empty strings.
        /// </summary>
        public static string Join(this IEnumerable<String> source, String separator)
        {
            return string.Join(separator, source);
        }

        /// <summary>
        /// Rows with an empty 父级编号 are numbered prefix+1, prefix+2 and so on. For each such row,
        /// the whole list is scanned for rows whose 父级编号 equals its 编号, numbered as its children.
        /// With prefix "A", the second root becomes "A2" and its first child "A2.1"; deeper rows
        /// are not renumbered.
        /// </summary>
        public static void UpdateRowNum<T>(this ObservableCollection<T> source, string prefix = "") where T : NotifyDataRow
        {
            var index = 0;
            foreach (var item in source)
            {
                if (item.父级编号.IsNullOrEmpty())
                {
                    item.序号 = string.Format("{0}{1}", prefix, ++index);
                    var index2 = 0;
                    foreach (var item2 in source)
                    {
                        if (item2.父级编号 == item.编号)
                        {
                            item2.序号 = string.Format("{0}.{1}", item.序号, ++index2);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns "" when every entry is null or empty; otherwise unparsable entries add 0, so {
        /// "1.5", "x", "2" } gives "3.5".
        /// </summary>
        public static string SumString(this IEnumerable<string> source)
        {
            if (source.Count(p => !p.IsNullOrEmpty()) <= 0)
                return "";
            var sum = source.Sum(p => p.ToSafeDecimal());
            return sum.NumString();
        }

        public static string NumString(this decimal sum)
        {
            // Keeps up to six decimals and drops trailing zeros: 2.500m gives "2.5", 3m gives "3",
            // and 0.1234567m rounds to "0.123457".
            return sum.ToString("0.######");
        }

        /// <summary>
        /// Keeps full precision, unlike NumString: 3.00m prints as "3.00", loses its trailing zeros
        /// and then the '.', and ends as "3".
        /// </summary>
        public static string NumStringWithTrim0(this decimal sum)
        {
            if (sum.ToSafeString().Contains('.'))
                return sum.ToString().TrimEnd('0').TrimEnd('.');
            return sum.ToString();
        }

        /// <summary>
        /// Removing before adding keeps one subscription per item across repeated calls, as long as
        /// the same delegate is passed; items added to the collection later are not subscribed.
        /// </summary>
        public static void RegistPropertyChanged<T>(this ObservableCollection<T> source, PropertyChangedEventHandler propertychanged) where T : NotifyModel
        {
            foreach (var item in source)
            {
                item.PropertyChanged -= propertychanged;
                item.PropertyChanged += propertychanged;
            }
        }

        /// <summary>
        /// Each call adds a new anonymous handler that cannot be removed later, so calling twice
        /// for the same property runs the action twice per change.
        /// </summary>
        public static void OnPropertyChanged(this NotifyModel source, string property, Action propertyChangedAction)
        {
            if (source == null) return;
            source.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == property)
                {
                    propertyChangedAction.Invoke();
                }
            };
        }

        /// <summary>
        /// Copies the named properties from the first matching source item onto obj; with no match
        /// obj is untouched. An unknown name throws after earlier names have already been copied.
        /// </summary>
        public static void MergeValuesFrom<T>(this T obj, IEnumerable<T> source, Func<T, bool> predicate, params String[] names)
        {
            var item = source.FirstOrDefault(predicate);
            if (item == null)
                return;
            foreach (var name in names)
            {
                // The lookup uses the static type T, so a property declared only on a runtime
                // subclass is reported as missing.
                var propertyInfo = typeof(T)?.GetProperty(name);
                if (propertyInfo == null)
                    throw new Exception(string.Format("类型'{0}'中不存在名称为'{1}'的属性", typeof(T).Name, name));
                propertyInfo.SetValue(obj, propertyInfo.GetValue(item));
            }
        }

        public static void MergeValuesFrom<T>(this T obj, T source, params String[] names)
        {
            if (source == null)
                return;
            foreach (var name in names)
            {
                var propertyInfo = typeof(T)?.GetProperty(name);
                if (propertyInfo == null)
                    throw new Exception(string.Format("类型'{0}'中不存在名称为'{1}'的属性", typeof(T).Name, name));
                propertyInfo.SetValue(obj, propertyInfo.GetValue(source));
            }
        }

        public static string WrappingOver(this string source, int length)
        {
            if (string.IsNullOrEmpty(source))
                return source;
            List<string> a = new List<string>();
            // Cuts the text into chunks of length characters: "abcdefg" with 3 gives "abc", "def"
            // and "g", joined by CRLF.
            for (; source.Length > length; source = source.Substring(length))
            {
                a.Add(source.Substring(0, length));
            }
            if (!string.IsNullOrEmpty(source))
                a.Add(source);
            return a.Join("\r\n");
        }

        public static string FromatFilePath(this string sourceString)
        {
            // Replaces each of ? " / \ < > * | : with an underscore, then trims surrounding
            // whitespace.
            return sourceString.Replace(@"?", "_").Replace(@"""", "_").Replace(@"/", "_").Replace(@"\", "_").Replace("<", "_").Replace(@">", "_").Replace(@"*", "_").Replace(@"|", "_").Replace(":", "_").Trim();
        }

        public static NavTool Find(this ObservableCollection<NavTool> source, string header)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("ToolPads中不存在[{0}]", header));
            return source.FirstOrDefault(p => p.Header == header);
        }

        public static void Remove(this ObservableCollection<NavTool> source, string header)
        {
            source.Remove(p => p.Header == header);
        }

        public static void InsertBefore(this ObservableCollection<NavTool> source, string before, NavTool nav)
        {
            if (!source.Contains(p => p.Header == before))
                throw new G7Exception(string.Format("ToolPads中不存在[{0}]", before));
            // The new item is inserted at the index of the first item whose Header equals before,
            // placing it directly ahead of that item.
            source.Insert(source.IndexOf(source.Find(before)), nav);
        }

        public static void Replace(this ObservableCollection<NavTool> source, string header, NavTool nav)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("ToolPads中不存在[{0}]", header));
            // RemoveAt followed by Insert at the same index keeps the position, but raises a
            // remove and an add notification rather than a single replace.
            var index = source.IndexOf(source.Find(header));
            source.RemoveAt(index);
            source.Insert(index, nav);
        }

        /// <summary>
        /// Same check-then-act pattern as the NavTool overloads, applied to NavFlow items and
        /// reported as FlowPads.
        /// </summary>
        public static NavFlow Find(this ObservableCollection<NavFlow> source, string header)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("FlowPads中不存在[{0}]", header));
            return source.FirstOrDefault(p => p.Header == header);
        }

        public static void Remove(this ObservableCollection<NavFlow> source, string header)
        {
            source.Remove(p => p.Header == header);
        }

        public static void InsertBefore(this ObservableCollection<NavFlow> source, string before, NavFlow nav)
        {
            if (!source.Contains(p => p.Header == before))
                throw new G7Exception(string.Format("FlowPads中不存在[{0}]", before));
            source.Insert(source.IndexOf(source.Find(before)), nav);
        }

        public static void Replace(this ObservableCollection<NavFlow> source, string header, NavFlow nav)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("FlowPads中不存在[{0}]", header));
            var index = source.IndexOf(source.Find(header));
            source.RemoveAt(index);
            source.Insert(index, nav);
        }

        /// <summary>
        /// Same pattern again for NavMenu items, reported as NavTree.
        /// </summary>
        public static NavMenu Find(this ObservableCollection<NavMenu> source, string header)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("NavTree中不存在[{0}]", header));
            return source.FirstOrDefault(p => p.Header == header);
        }

        public static void Remove(this ObservableCollection<NavMenu> source, string header)
        {
            source.Remove(p => p.Header == header);
        }

        public static void InsertBefore(this ObservableCollection<NavMenu> source, string before, NavMenu nav)
        {
            if (!source.Contains(p => p.Header == before))
                throw new G7Exception(string.Format("NavTree中不存在[{0}]", before));
            source.Insert(source.IndexOf(source.Find(before)), nav);
        }

        public static void Replace(this ObservableCollection<NavMenu> source, string header, NavMenu nav)
        {
            if (!source.Contains(p => p.Header == header))
                throw new G7Exception(string.Format("NavTree中不存在[{0}]", header));
            var index = source.IndexOf(source.Find(header));
            source.RemoveAt(index);
            source.Insert(index, nav);
        }

        /// <summary>
        /// Each failed check throws G7Exception naming the flow's Header, so any value returned is
        /// a non-null NavTree of a NavTreeMainPageModel.
        /// </summary>
        public static ObservableCollection<NavMenu> TryGetNavMenus(this NavFlow source)
        {
            if (source.PageModel == null)
                throw new G7Exception(string.Format("{0}中PageModel为null", source.Header));
            if (!(source.PageModel is NavTreeMainPageModel))
                throw new G7Exception(string.Format("{0}中PageModel不是NavTreeMainPageModel", source.Header));
            if ((source.PageModel as NavTreeMainPageModel).NavTree == null)
                throw new G7Exception(string.Format("{0}中绑定的MenuTree为null", source.Header));
            return (source.PageModel as NavTreeMainPageModel).NavTree;
        }

        public static Type GetItemType<T>(this ObservableCollection<T> list)
        {
            // Gives the compile-time element type, even when the collection is empty or holds
            // subclass instances.
            return typeof(T);
        }

        public static void SetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            if (dic == null)
                dic = new Dictionary<TKey, TValue>();
            // Overwrites the value for an existing key or adds a new entry.
            if (dic.ContainsKey(key))
                dic[key] = value;
            else
                dic.Add(key, value);
        }

        public static int LengthEx(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return 0;
            // Each character outside 0x00-0xFF is replaced with two characters, so "ab中" counts as
            // 4.
            return System.Text.RegularExpressions.Regex.Replace(input, @"[^\x00-\xff]", "aa").Length;
        }

        /// <summary>
        /// Returns the first element, or Default when the sequence is empty or its first element is
        /// null.
        /// </summary>
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, TSource Default) where TSource : NotifyModel
        {
            var item = source.FirstOrDefault();
            if (item==null)
            {
                item = Default;
            }
            return item;
        }

        public static string ToSafeFileName(this string value,char safeTo=' ')
        {
            // Every character from Path.GetInvalidFileNameChars is replaced with safeTo, a space
            // by default.
            char[] illegal = System.IO.Path.GetInvalidFileNameChars();
            foreach (var c in illegal)
            {
                value = value.Replace(c, safeTo);
            }
            return value;
        }

        public static string CutTo(this string value,int len=20)
        {
            if (value.Length>len)
            {
                // Remove(len) drops everything from index len on, keeping the first len
                // characters.
                return value.Remove(len);
            }
            return value;
        }

        public static string CutFileNameTo(this string value, int len = 50)
        {
            if (value.Length > len)
            {
                // Keeps len/2 characters from each end around "...": a 60-character name with len
                // 50 becomes 25 + "..." + 25, which is 53 characters, three more than len.
                return value.Remove(len / 2)+"..."+ value.Substring(value.Length-len/2,len/2);
            }
            return value;
        }

        public static string TryGetValue(this Dictionary<string, string> source, string key, string Default)
        {
            // A missing key returns Default, while a present key mapped to null returns null.
            return source.ContainsKey(key) ? source[key] : Default;
            
        }

        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey key, TValue value)
        {
            if (!source.ContainsKey(key))
                source.Add(key, value);
            else
                source[key] = value;
        }

        public static System.Threading.Tasks.Task StartNow(this System.Threading.Tasks.Task task)
        {
            // Starts a task that was created but not yet started and returns it for chaining; a
            // null task passes through. Start throws InvalidOperationException on a task that has
            // already started.
            task?.Start();
            return task;
        }

        /// <summary>
        /// Walks the visual tree depth first: a matching child is added before its own descendants,
        /// and the search continues below matches, so nested T elements are all returned.
        /// </summary>
        public static List<T> FindAllChildren<T>(this DependencyObject obj)where T : DependencyObject
        {
            var controls = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i)
            {
                var child = VisualTreeHelper.GetChild(obj,i);
                if (child != null && child is T)
                    controls.Add(child as T);
                controls.AddRange(FindAllChildren<T>(child));
            }
            return controls;
        }

        /// <summary>
        /// Two-level lookup that returns null when either the outer dbname or the inner keyname is
        /// missing.
        /// </summary>
        public static object TryGetValue(this Dictionary<string, Dictionary<string, object>> source, string dbname, string keyname)
        {
            if (!source.ContainsKey(dbname))
                return null;
            if (!source[dbname].ContainsKey(keyname))
                return null;
            return source[dbname][keyname];
        }

        public static void TrySetValue(this Dictionary<string, Dictionary<string, object>> source, string dbname, string keyname, object value)
        {
            // The inner dictionary is created on demand. For a new keyname both Add and the
            // indexer store value, while an existing key is overwritten only by the indexer.
            if (!source.ContainsKey(dbname))
                source.Add(dbname, new Dictionary<string, object>());
            if (!source[dbname].ContainsKey(keyname))
                source[dbname].Add(keyname, value);
            source[dbname][keyname] = value;
        }
    }
}
