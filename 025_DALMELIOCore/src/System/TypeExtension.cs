/*
 * Provides one static class of extension methods that the rest of the program calls on strings,
 * collections, enums, types, dates, streams, exceptions, XML nodes and data tables. Most methods
 * are thin wrappers that either throw on bad input (ToInt, ToEnum, ToDateTime, ToBoolean) or fall
 * back to a default (the ToSafe* and GetSafe* families). The only shared state is a thread-safe
 * cache from enum values to their DescriptionAttribute text. GetDescription fills it lazily, and
 * the key/value appenders and ToValueTextItems read through it. Many methods chain into one
 * another: IsValid/IsInvalid supply the null-and-empty handling used elsewhere, and the object and
 * double ToSafe* conversions go through ToSafeString before parsing. The final region turns
 * strings of digits into Chinese numerals.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace System
{
    /// <summary>
    /// 对象扩展
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
    public static class TypeExtension
    {
        #region Fields

        /// <summary>
        /// 判断非法生僻字
        /// </summary>
        private const int HEIGHT_CHINESE = 40891;

        /// <summary>
        /// 判断非法生僻字
        /// </summary>
        private const int LOW_CHINESE = 19968;

        /// <summary>
        /// 描述缓存
        /// </summary>
        private static ConcurrentDictionary<Enum, string> _CacheDescriptions = new ConcurrentDictionary<Enum, string>();

        #endregion Fields

        #region Methods

        /// <summary>
        /// 向 <see cref="T:System.Collections.Generic.IEnumerable`1" /> 集合中添加多个值
        /// </summary>
        /// <typeparam name="T">集合中的值类型</typeparam>
        /// <param name="this">待添加的集合</param>
        /// <param name="values">值</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void AddRange<T>(this ICollection<T> @this, IEnumerable<T> values)
        {
#pragma warning disable IDE0007 // 使用隐式类型
            // Enumerates values once, in order, and adds each item through the collection's own
            // Add. Whatever that Add does with duplicates or on a read-only collection applies
            // item by item, and items added before an exception stay in the collection.
            foreach (T item in values)
#pragma warning restore IDE0007 // 使用隐式类型
            {
                @this.Add(item);
            }
        }

        /// <summary>
        /// 获取嵌套异常详细信息
        /// </summary>
        /// <param name="ex">异常</param>
        public static string AllMessage(this Exception ex)
        {
            // A null exception yields an empty string instead of throwing.
            if (ex == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            // The outermost message comes first; each nested level is appended after it.
            _ = builder.Append(ex.Message);

            if (ex.InnerException != null)
            {
                _ = builder.Append(Environment.NewLine);
                // The recursion walks the whole InnerException chain and puts each inner message
                // on its own line prefixed by '>'. For "A" wrapping "B" wrapping "C", the inner
                // call returns "B", newline, ">C", so the result is "A", newline, ">B", newline,
                // ">C".
                _ = builder.Append(">").Append(AllMessage(ex.InnerException));
            }

            return builder.ToString();
        }

        /// <summary>
        /// 追加数据流
        /// </summary>
        /// <param name="stream">原数据流</param>
        /// <param name="descSream">追加的数据流</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void Append(this Stream stream, Stream descSream)
        {
            // The buffer is sized from the source's Length, so the source must support Length.
            // Reading starts at the source's current position, so the source must be at its start
            // for every byte to be copied.
            var buffer = new byte[descSream.Length];
            var total = 0;
            int read;
            // Read may return fewer bytes than requested, so the loop keeps filling the remaining
            // space until the buffer is full or Read returns 0 at end of stream.
            while (total < buffer.Length && (read = descSream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            // Rewinds the source to its beginning after copying so the caller can read it again.
            _ = descSream.Seek(0, SeekOrigin.Begin);
            // Writes only the bytes actually read, at the target stream's current position. The
            // target's position is left after the written data and is not reset.
            stream.Write(buffer, 0, total);
        }

        /// <summary>
        /// 追加枚举键值
        /// </summary>
        /// <param name="sb">字符串构建器</param>
        /// <param name="key">指定的键</param>
        /// <param name="value">指定的枚举值</param>
        /// <param name="end"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void AppendKeyValue(this StringBuilder sb, string key, Enum value, string end = " ")
        {
            // Writes key, a full-width colon, the enum's cached description, then the end
            // separator. Unlike the object overload nothing is skipped: a member without a
            // DescriptionAttribute still writes the key with empty text.
            _ = sb.Append(key).Append("：").Append(value.GetDescription()).Append(end);
        }

        /// <summary>
        /// 追加键值对[值为空时不追加]
        /// </summary>
        /// <param name="builder">StringBuilder</param>
        /// <param name="key">指定的键</param>
        /// <param name="value">值</param>
        /// <param name="end"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void AppendKeyValue(this StringBuilder builder, string key, object value, string end = " ")
        {
            // Skips the whole pair when the value is null or its ToString is empty or whitespace,
            // so neither the key nor the separator is written in that case.
            if (value == null || value.ToString().IsInvalid())
            {
                return;
            }

            // With key "Name", value 5 and the default end, this appends "Name：5 ", with the
            // full-width colon and a trailing space.
            _ = builder.AppendFormat("{0}：{1}{2}", key, value, end);
        }

        /// <summary>
        /// 追加枚举键值，并换行
        /// </summary>
        /// <param name="sb">字符串构建器</param>
        /// <param name="key">指定的键</param>
        /// <param name="value">指定的枚举值</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void AppendKeyValueNewLine(this StringBuilder sb, string key, Enum value)
        {
            // Same layout as the enum AppendKeyValue, but it always ends with Environment.NewLine
            // instead of a caller-chosen separator.
            _ = sb.Append(key).Append("：").Append(value.GetDescription()).Append(Environment.NewLine);
        }

        /// <summary>
        /// 追加键值对[值为空时不追加]，并换行
        /// </summary>
        /// <param name="sb">字符串构建器</param>
        /// <param name="key">指定的键</param>
        /// <param name="value">值</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static void AppendKeyValueNewLine(this StringBuilder sb, string key, object value)
        {
            // Same skip rule as AppendKeyValue: a null value or one whose ToString is blank leaves
            // the builder untouched.
            if (value == null || value.ToString().IsInvalid())
            {
                return;
            }

            // The value object itself is appended, so StringBuilder calls its ToString again after
            // the check above.
            _ = sb.Append(key).Append("：").Append(value).Append(Environment.NewLine);
        }

        /// <summary>
        /// 判断一个字符是否包含有另外一个字符
        /// </summary>
        /// <param name="value">原字符</param>
        /// <param name="match">包含的字符</param>
        /// <param name="comparison">字符串比较选项</param>
        /// <returns>如果包含有指定的字符则返回true，否则返回false</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool Contains(this string value, string match, StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // By C# lookup rules, a call with only a match argument binds to string's own instance
            // Contains, which compares ordinally. This extension runs only when a comparison is
            // passed explicitly. IndexOf returns -1 when absent, so with CurrentCultureIgnoreCase
            // "Hello" contains "ELL" (index 1). An empty match is found at index 0 and counts as
            // contained.
            return value.IndexOf(match, comparison) > -1;
        }

        /// <summary>
        /// 将一个集合对象转换为另一个对象类型集合
        /// </summary>
        /// <typeparam name="Ttarget">目标类型</typeparam>
        /// <param name="this">集合对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static IEnumerable<Ttarget> ConvertAll<Ttarget>(this System.Collections.IEnumerable @this) where Ttarget : class
        {
            // A null source gives null, not an empty sequence, so callers must check the result.
            if (@this == null)
            {
                return null;
            }

            // A source that already implements IEnumerable<Ttarget> is returned as is, without
            // copying, so later changes to the source show through the result.
            if (@this is IEnumerable<Ttarget> data)
            {
                return data;
            }

            // Otherwise every element is cast into a new collection, and the whole sequence is
            // read before anything is returned.
            var collection = new System.Collections.ObjectModel.Collection<Ttarget>();
            foreach (var item in @this)
            {
                var target = item as Ttarget;
                // The 'as' cast gives null both for an element of another type and for a null
                // element, so either case throws and no partial result is returned.
                if (target == null)
                {
                    throw new ArgumentException("invalid Target:" + typeof(Ttarget));
                }

                collection.Add(target);
            }

            return collection;
        }

        /// <summary>
        /// 将一个集合对象转换为另一个对象类型集合
        /// </summary>
        /// <typeparam name="Ttarget">目标类型</typeparam>
        /// <param name="this">集合对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static IEnumerable<Ttarget> ConvertAllyield<Ttarget>(this System.Collections.IEnumerable @this) where Ttarget : class
        {
            // This is an iterator, so nothing runs, not even this null check, until the result is
            // enumerated. A null source then yields an empty sequence.
            if (@this == null)
            {
                yield break;
            }

            foreach (var item in @this)
            {
                // Unlike ConvertAll, an element that is not a Ttarget is not rejected: the 'as'
                // cast turns it into null, and that null is yielded in its place.
                var target = item as Ttarget;

                yield return target;
            }
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="this">类型</param>
        /// <returns>返回创建的实例，如果创建失败返回null</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static object CreateInstance(this Type @this)
        {
            // Starts as null so every failure path below returns null.
            object instance = null;

            try
            {
                // Uses the type's public parameterless constructor; a value type gets its default
                // value.
                instance = Activator.CreateInstance(@this);
            }
            catch
            {
                // Every failure is swallowed and reported as null: a null type, no suitable
                // constructor, an abstract type or an exception thrown by the constructor itself.
                instance = null;
            }

            return instance;
        }

        /// <summary>
        /// 编码指定的字符串
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="encode">目标编码</param>
        /// <returns>编码后的字符串</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Encode(this string value, Encoding encode)
        {
            // A null value throws through Guard before any encoding work.
            Guard.ArgumentNotNull(value, nameof(value));
            Encoding defaultEncode = Encoding.Unicode;
            // The string is first encoded as UTF-16 (Encoding.Unicode) bytes, the same form a .NET
            // string holds in memory.
            byte[] bytes = value.ToBytes(defaultEncode);
            // Encoding.Convert re-encodes those bytes into the target encoding; characters the
            // target cannot represent are replaced by that encoding's fallback.
            byte[] convertBytes = Encoding.Convert(defaultEncode, encode, bytes);

            // Decoding with the target encoding gives back a string. For an encoding that can hold
            // every character the result equals the input; otherwise the characters lost in the
            // target are replaced.
            return encode.GetString(convertBytes);
        }

        /// <summary>
        /// 编码指定的字符串
        /// </summary>
        /// <param name="value">原始编码的字符串</param>
        /// <param name="sencode">原始编码</param>
        /// <param name="tencode">目标编码</param>
        /// <returns>编码后的字符串</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Encode(this string value, Encoding sencode, Encoding tencode)
        {
            Guard.ArgumentNotNull(value, nameof(value));
            // Encodes with the source encoding, converts the bytes to the target encoding, then
            // decodes with the target. A character that either encoding cannot represent stays
            // replaced in the result.
            var updateBytes = Encoding.Convert(sencode, tencode, value.ToBytes(sencode));

            return tencode.GetString(updateBytes);
        }

        /// <summary>
        /// 检索第一个值并返回
        /// </summary>
        /// <typeparam name="T">对象引用类型</typeparam>
        /// <param name="source">枚举对象</param>
        /// <returns>返回检索到的第一个元素，如果不存在返回null</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static T FindFirst<T>(this IEnumerable<T> source) where T : class
        {
            // The source is enumerated twice: once by IsValid's Any check for null or empty, then
            // again by the foreach that takes the first element.
            if (source.IsValid())
            {
                foreach (T item in source)
                {
                    // Returns at the first element, so the rest are never read. A first element
                    // that is null comes back as null, just like an empty source.
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 迭代一个枚举对象，并对操作其中每一个元素
        /// </summary>
        /// <typeparam name="T">待迭代的类型</typeparam>
        /// <param name="souce">枚举对象</param>
        /// <param name="action">对检索对象的操作</param>
        public static void ForEach<T>(this IEnumerable<T> souce, Action<T> action)
        {
            // A null or empty source does nothing and the action is never called; a null action
            // with a non-empty source throws at the first element.
            if (souce.IsValid())
            {
#pragma warning disable IDE0007 // 使用隐式类型
                foreach (T s in souce)
#pragma warning restore IDE0007 // 使用隐式类型
                {
                    // Calls run in enumeration order; an exception from the action stops the loop,
                    // and elements already processed stay processed.
                    action(s);
                }
            }
        }

        /// <summary>
        /// 用指定的格式格式化一个字符串
        /// </summary>
        /// <param name="this">被格式化的字符串</param>
        /// <param name="arg0">指定的对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Format(this string @this, object arg0)
        {
            // Passes straight through to string.Format, so a null format or a placeholder index
            // beyond the supplied arguments throws from the framework; for example "{0}-{1}" with
            // one argument throws FormatException.
            return string.Format(@this, arg0);
        }

        /// <summary>
        /// 用指定的格式格式化一个字符串
        /// </summary>
        /// <param name="this">被格式化的字符串</param>
        /// <param name="arg0">指定的对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Format(this string @this, params object[] arg0)
        {
            // The params array is handed to string.Format unchanged, so placeholder {n} reads
            // element n.
            return string.Format(@this, arg0);
        }

        /// <summary>
        /// 用指定的格式格式化一个字符串
        /// </summary>
        /// <param name="this">被格式化的字符串</param>
        /// <param name="arg0">指定的对象</param>
        /// <param name="arg1">指定的对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Format(this string @this, object arg0, object arg1)
        {
            // Two-argument form of the same pass-through.
            return string.Format(@this, arg0, arg1);
        }

        /// <summary>
        /// 用指定的格式格式化一个字符串
        /// </summary>
        /// <param name="this">被格式化的字符串</param>
        /// <param name="arg0">指定的对象</param>
        /// <param name="arg1">指定的对象</param>
        /// <param name="arg2">指定的对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string Format(this string @this, object arg0, object arg1, object arg2)
        {
            // Three-argument form of the same pass-through.
            return string.Format(@this, arg0, arg1, arg2);
        }

        /// <summary>
        /// 获取指定枚举的 <see cref="DescriptionAttribute" />
        /// </summary>
        /// <param name="this">指定的枚举</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string GetDescription(this Enum @this)
        {
            // GetOrAdd keeps one description per enum value for the life of the process. On a
            // concurrent first call the factory may run more than once, but only one result is
            // stored and returned to all callers.
            return _CacheDescriptions.GetOrAdd(@this, (key) =>
            {
                // For a defined single value, ToString gives the member name, so GetField finds
                // that field. A combined flags value such as "Read, Write", or an undefined number
                // such as "7", matches no field.
                var fieldInfo = key.GetType().GetField(key.ToString());
                if (fieldInfo != null)
                {
                    return GetDescription(fieldInfo);
                }

                // For those values GetDescriptions splits the name on commas and joins each part's
                // description with ",". An undefined number matches no field, so its result is an
                // empty string.
                return key.GetDescriptions();
            });
        }

        /// <summary>
        /// 获取指定字段的 <see cref="DescriptionAttribute" />
        /// </summary>
        /// <param name="field">指定的字段</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        private static string GetDescription(FieldInfo field)
        {
            // Reads only a DescriptionAttribute declared directly on the field (inherit is false).
            // A field without one gives an empty string, not the field name.
            var fAttributes = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute), false);
            if (fAttributes != null)
            {
                return ((DescriptionAttribute)fAttributes).Description;
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取指定枚举的 <see cref="DescriptionAttribute" /> 集合
        /// </summary>
        /// <param name="this">指定的枚举</param>
        /// <param name="separator">分隔符</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string GetDescriptions(this Enum @this, string separator = ",")
        {
            // Enum.ToString lists set flag names joined by ", ", so splitting on ',' and trimming
            // each part recovers the member names; Read|Write splits into "Read" and "Write".
            var values = @this.ToString().Split(',');
            var result = new string[values.Length];
            var enumType = @this.GetType();

            for (int i = 0; i < values.Length; i++)
            {
                var fieldInfo = enumType.GetField(values[i].Trim());

                // A part with no matching field leaves its slot null, and string.Join writes null
                // as empty text, so the separators around it still appear.
                if (fieldInfo != null)
                {
                    result[i] = GetDescription(fieldInfo);
                }
            }

            // With descriptions "读" and "写" and the default separator, the result is "读,写".
            return string.Join(separator, result);
        }

        /// <summary>
        /// 根据枚举的值获取枚举的名称。
        /// </summary>
        /// <typeparam name="T">枚举类型。</typeparam>
        /// <param name="value">枚举的值。</param>
        /// <returns>枚举的名称。</returns>
        public static string GetEnumNameByValue<T>(this object value)
        {
            // T must be an enum type; otherwise InvalidCastException is thrown before any lookup.
            Type enumType = typeof(T);

            if (!enumType.IsEnum)
            {
                throw new InvalidCastException("必须是枚举类型才能获取枚举名称。");
            }

            // Enum.GetName returns null when no member of T has this value, so callers must handle
            // a null name.
            return Enum.GetName(enumType, value);
        }

        /// <summary>
        /// 获取Nullable类型的具体类型，如果为一个不可空的类型则直接返回该类型
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static Type GetNullableGenericType(this Type type)
        {
            // A type that is not Nullable<T> is returned unchanged, so int stays int while int?
            // becomes int.
            if (!type.IsNullableType())
            {
                return type;
            }

            // Nullable<T> has exactly one generic argument, the wrapped value type.
            return type.GetGenericArguments()[0];
        }

        /// <summary>
        /// 获取属性的名字，强类型，可防止修改的时候不识别
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string GetPropertyName<T>(this Expression<Func<T, object>> expr)
        {
            // Works only when the body is a member access. A value-type property is wrapped
            // in a Convert node, which is unwrapped first.
            var body = expr.Body is UnaryExpression unary ? unary.Operand : expr.Body;
            // Only the outermost member is named: for x => x.Address.City the result is "City". A
            // body that is not a member access, such as a method call, fails this cast with
            // InvalidCastException.
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// 获取枚举属性，如果属性值不存在将返回默认值
        /// </summary>
        /// <typeparam name="TEnum">枚举，如果不是枚举类型将发生异常 Enum.Parse will throw an exception if not a valid member of TEnum
        /// </typeparam>
        /// <param name="node">节点</param>
        /// <param name="attribute">枚举类型的属性</param>
        /// <param name="defaultValue">默认值</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static TEnum GetSafeAttributeEnum<TEnum>(this XmlNode node, string attribute, TEnum defaultValue)
        {
            // Every failure inside is caught, so a missing attribute, a name that is not a member
            // of TEnum, or a TEnum that is not an enum all return defaultValue.
            try
            {
                var attributeValue = node.GetSafeAttributeValue(attribute);
                if (attributeValue.IsValid())
                {
                    // Full-width commas are turned into ASCII commas so a flags list written as
                    // "A，B" parses like "A,B". ToEnum parses case-insensitively.
                    return attributeValue.Replace("，", ",").ToEnum<TEnum>();
                }
            }
            catch
            {
            }

            // Enum.Parse will throw an exception if not a valid member of TEnum
            return defaultValue;
        }

        /// <summary>
        /// 获取节点的属性值，如果属性不存在则返回空
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attribute">属性</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string GetSafeAttributeValue(this XmlNode node, string attribute)
        {
            // A null node, or a node whose Attributes collection is null, gives an empty string.
            if (node != null && node.Attributes != null)
            {
                // The indexer looks the attribute up by its qualified name and gives null when it
                // is absent.
                XmlAttribute nameAttribute = node.Attributes[attribute];

                if (nameAttribute == null)
                {
                    return string.Empty;
                }

                // The value is trimmed at both ends, so an attribute that exists but holds only
                // whitespace also reads as empty.
                return nameAttribute.Value.Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取指定键的值，如果值不存在将返回默认值
        /// </summary>
        /// <typeparam name="TKey">键类型</typeparam>
        /// <typeparam name="TValue">值类型</typeparam>
        /// <param name="dictionary">字典实例</param>
        /// <param name="key">指定的键</param>
        /// <param name="defalut">默认值</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static TValue GetSafeValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defalut)
        {
            // IsValid treats a null or empty dictionary as missing, so both return the default
            // without a key lookup.
            if (dictionary.IsValid() && dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            // Also reached when the key is absent from a non-empty dictionary.
            return defalut;
        }

        /// <summary>
        /// 根据索引值获取对应的值，如果索引值不在集合的区间内，或值不存在则返回默认值
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="this">列表</param>
        /// <param name="index">索引</param>
        /// <param name="defaultValue">默认值</param>
        public static T GetSafeValue<T>(this IList<T> @this, int index, T defaultValue)
        {
            // A null or empty list returns the default; IsInvalid runs Any over the list to find
            // this out.
            if (@this.IsInvalid())
            {
                return defaultValue;
            }

            // Indices outside 0..Count-1 return the default instead of throwing; for a
            // three-element list, index 3 or -1 both give defaultValue.
            if (index < 0 || index >= @this.Count)
            {
                return defaultValue;
            }

            // A stored null or default value is returned as stored, not replaced by defaultValue.
            return @this[index];
        }

        /// <summary>
        /// 编码字节数组转换为字符串，使用默认编码
        /// </summary>
        /// <param name="bytes">需要转换成字符编码的字节数组</param>
        public static string GetString(this byte[] bytes)
        {
            // Encoding.Default depends on the runtime and, on .NET Framework, on the system code
            // page, so the same bytes can decode differently on different machines.
            return bytes.GetString(Encoding.Default);
        }

        /// <summary>
        /// 编码字节数组转换为字符串，如果字节数组不存在，返回空字符串，如果字节数组长度为0，返回空字符串.
        /// </summary>
        /// <param name="bytes">需要转换成字符编码的字节数组</param>
        /// <param name="encode">编码方式</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string GetString(this byte[] bytes, Encoding encode)
        {
            // Count() on an array is its length; a null or zero-length array gives an empty string
            // without touching the encoding.
            if (bytes == null || bytes.Count() <= 0)
            {
                return string.Empty;
            }

            return encode.GetString(bytes);
        }

        /// <summary>
        /// 返回PropertyInfo里对象的值
        /// </summary>
        /// <param name="pi">属性</param>
        /// <param name="obj">对象</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static object GetValue(this PropertyInfo pi, object obj)
        {
            // A null property or a null target returns null, so the caller cannot tell this apart
            // from a property whose value is null.
            if (pi == null || obj == null)
            {
                return null;
            }

            // GetGetMethod without arguments returns only a public getter, so a property whose
            // getter is not public, or a write-only property, returns null here.
            var getMethod = pi.GetGetMethod();
            if (getMethod == null)
            {
                return null;
            }

            // The getter is invoked with Constants.EmptyObjectArray as its arguments, so this
            // suits properties that take no index. An exception thrown inside the getter reaches
            // the caller wrapped by reflection.
            return getMethod.Invoke(obj, Constants.EmptyObjectArray);
        }

        /// <summary>
        /// 判断枚举是否包含指定的分枚值
        /// </summary>
        /// <param name="value">需要判断的枚举</param>
        /// <param name="target">被判断的枚举值</param>
        public static bool Has(this Enum value, Enum target)
        {
            // Both arguments must be non-null; Guard throws otherwise.
            Guard.ArgumentNotNull(value, "Enum value");
            Guard.ArgumentNotNull(target, "Enum target");

            // Values of different enum types never contain each other, even when their numbers
            // match.
            if (value.GetType() != target.GetType())
            {
                return false;
            }
            // For an int-backed enum the hash code is its numeric value, so the test below is
            // bitwise.
            int hashEnum = value.GetHashCode();
            int hashTarget = target.GetHashCode();

            // Value 6 (binary 110) contains target 2 (010) because 6 & 2 == 2, but not target 1. A
            // target of 0 is contained in every value, since x & 0 is always 0.
            return (hashEnum & hashTarget) == hashTarget;
        }

        /// <summary>
        /// HTML解码
        /// </summary>
        /// <param name="source">待解码的字符串</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string HtmlDecode(this string source)
        {
            // Null or empty input gives an empty string, so the result is never null.
            if (!string.IsNullOrEmpty(source))
            {
                return HttpUtility.HtmlDecode(source);
            }

            return string.Empty;
        }

        /// <summary>
        /// HTML编码
        /// </summary>
        /// <param name="source">待编码的字符串</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string HtmlEncode(this string source)
        {
            // Null or empty input gives an empty string, so the result is never null.
            if (!string.IsNullOrEmpty(source))
            {
                return HttpUtility.HtmlEncode(source);
            }

            return string.Empty;
        }

        /// <summary>
        /// 判断 <see cref="IComparable{T}" /> 的值是否包含在给定范围区间内
        /// </summary>
        /// <typeparam name="T"><see cref="IComparable{T}" /> 的具体类型</typeparam>
        /// <param name="this">目标对象</param>
        /// <param name="lower">最小值</param>
        /// <param name="upper">最大值</param>
        /// <param name="includeLower">比较时是否包含最小值</param>
        /// <param name="includeUpper">比较时是否包含最大值</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsBetween<T>(this T @this, T lower, T upper, bool includeLower = true, bool includeUpper = true) where T : IComparable<T>
        {
            // For a reference type a null instance lies outside every range; for a non-nullable
            // value type this test is always false.
            if (@this == null)
            {
                return false;
            }

            // Both bounds are compared independently. If lower is above upper the strict test
            // below can never pass, and only equality with an included bound returns true.
            int lowerCompareResult = @this.CompareTo(lower);
            int upperCompareResult = @this.CompareTo(upper);

            // Equality with a bound counts only when that bound is included: 5.IsBetween(1, 5) is
            // true, but with includeUpper false it is false.
            if (includeLower && lowerCompareResult == 0)
            {
                return true;
            }

            if (includeUpper && upperCompareResult == 0)
            {
                return true;
            }

            // Otherwise the value must be strictly above lower and strictly below upper;
            // 3.IsBetween(1, 5) is true and 0.IsBetween(1, 5) is false.
            return lowerCompareResult > 0 && upperCompareResult < 0;
        }

        /// <summary>
        /// 判断值是否包含在给定范围区间内
        /// </summary>
        /// <typeparam name="T">目标对象类型</typeparam>
        /// <param name="this">目标对象</param>
        /// <param name="lower">最小值</param>
        /// <param name="upper">最大值</param>
        /// <param name="comparer">比较器</param>
        /// <param name="includeLower">比较时是否包含最小值</param>
        /// <param name="includeUpper">比较时是否包含最大值</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsBetween<T>(this T @this, T lower, T upper, IComparer<T> comparer, bool includeLower = true, bool includeUpper = true)
        {
            // Same null rule as the IComparable overload. Here the comparer supplies the ordering,
            // so T need not implement IComparable<T>; a null comparer throws at the first Compare.
            if (@this == null)
            {
                return false;
            }

            // A positive Compare(value, bound) means the value sorts after the bound; the
            // inclusion rules below match the IComparable overload exactly.
            int lowerCompareResult = comparer.Compare(@this, lower);
            int upperCompareResult = comparer.Compare(@this, upper);

            if (includeLower && lowerCompareResult == 0)
            {
                return true;
            }

            if (includeUpper && upperCompareResult == 0)
            {
                return true;
            }

            return lowerCompareResult > 0 && upperCompareResult < 0;
        }

        /// <summary>
        /// 判断字符是否为汉字(true)
        /// </summary>
        /// <param name="value">单个字符</param>
        /// <returns>判断结果</returns>
        public static bool IsChinese(this char value)
        {
            // Compares the char's UTF-16 code unit against the inclusive bounds
            // LOW_CHINESE..HEIGHT_CHINESE. A character stored as a surrogate pair lies outside
            // this range and returns false.
            return value >= LOW_CHINESE && value <= HEIGHT_CHINESE;
        }

        /// <summary>
        /// 判断指定的类型是否与已有类型兼容。
        /// </summary>
        /// <param name="type1">类型1</param>
        /// <param name="type2">类型2</param>
        /// <returns>兼容为true,不兼容为false.</returns>
        public static bool IsCompatibleType(this Type type1, Type type2)
        {
            // Identical types are compatible, including the same Nullable type on both sides.
            if (type1 == type2)
            {
                return true;
            }

            // An enum is compatible with its underlying numeric type, but only in that order: with
            // int first and the enum second, this step does not match.
            if (type1.IsEnum && Enum.GetUnderlyingType(type1) == type2)
            {
                return true;
            }

            // Nullable.GetUnderlyingType returns null for a type that is not Nullable<T>, so the
            // recursive step applies only when both types are nullable.
            Type baseType1 = Nullable.GetUnderlyingType(type1);
            Type baseType2 = Nullable.GetUnderlyingType(type2);

            // MyEnum? and int? compare as MyEnum and int, which is true when MyEnum is int-backed;
            // a mixed pair such as int? and int returns false.
            return baseType1 != null && baseType2 != null && baseType1.IsCompatibleType(baseType2);
        }

        /// <summary>
        /// 是否大于0
        /// </summary>
        public static bool IsGreaterThanZero(this int value)
        {
            return value > 0;
        }

        /// <summary>
        /// 大于0
        /// </summary>
        public static bool IsGreaterThanZero(this int? value)
        {
            // A null value is never greater than zero.
            if (value == null)
            {
                return false;
            }

            return value > 0;
        }

        /// <summary>
        /// 是否具备汉字(true)
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>判断结果</returns>
        public static bool IsHasChinese(this string value)
        {
            // Any stops at the first Chinese character. A null string throws from Any, and an
            // empty string gives false.
            return value.Any(c =>
            {
                return c.IsChinese();
            });
        }

        /// <summary>
        /// 判断指定的类型是否实现了某一个接口
        /// </summary>
        /// <param name="objectType">被判断的类型</param>
        /// <param name="interfaceType">接口类型</param>
        /// <returns></returns>
        public static bool IsImplementsInterface(this Type objectType, Type interfaceType)
        {
            // The second argument must be an interface type; a class type throws ArgumentException
            // instead of returning false.
            if (!interfaceType.IsInterface)
            {
                throw new ArgumentException(string.Format("查找类似 指定的类型{0}不是接口类型。", interfaceType.Name), "interfaceType");
            }

#pragma warning disable IDE0007 // 使用隐式类型
            // GetInterfaces lists every interface the type implements, including ones inherited
            // from base types and from other interfaces.
            foreach (Type type in objectType.GetInterfaces())
            {
                if (type == interfaceType)
                {
                    return true;
                }

                // Generic interfaces are matched by name and assembly and ignore type arguments. A
                // type implementing IList<int> therefore matches typeof(IList<>) and also
                // IList<string>, since all three are named "IList`1".
                if (type.Name.Contains("`") && type.Name == interfaceType.Name && type.Assembly == interfaceType.Assembly)
                {
                    return true;
                }
            }
#pragma warning restore IDE0007 // 使用隐式类型

            // Reached when no interface matched by either rule.
            return false;
        }

        /// <summary>
        /// 判断对象是否为指定类型的实例
        /// </summary>
        /// <typeparam name="T">被判断的类型</typeparam>
        /// <param name="instance">对象实例</param>
        /// 如果指定的对象与T类型相同或者从它继承，返回true
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsInstanceOfT<T>(this object instance)
        {
            // A null instance is never an instance of any type.
            if (instance == null)
            {
                return false;
            }

            // Delegates to the Type overload with the runtime type, not the static type of the
            // variable.
            return IsInstanceOfType(instance.GetType(), typeof(T));
        }

        /// <summary>
        /// 判断对象是否为指定类型的实例
        /// </summary>
        /// <typeparam name="T">被判断的类型</typeparam>
        /// <param name="instanceType">类型</param>
        /// 如果指定的对象与T类型相同或者从它继承，返回true
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsInstanceOfT<T>(this Type instanceType)
        {
            // Same check as IsInstanceOfType with typeof(T) as the target.
            return IsInstanceOfType(instanceType, typeof(T));
        }

        /// <summary>
        /// 判断对象是否为指定类型的实例
        /// </summary>
        /// <param name="instance">对象实例</param>
        /// <param name="type">目标类型</param>
        /// 如果指定的对象与T类型相同或者从它继承，返回true
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsInstanceOfType(this object instance, Type type)
        {
            // A null instance is never an instance of any type.
            if (instance == null)
            {
                return false;
            }

            // Uses the runtime type of the instance.
            return IsInstanceOfType(instance.GetType(), type);
        }

        /// <summary>
        /// 判断类型是否为指定类型的实例
        /// </summary>
        /// <param name="instanceType">类型</param>
        /// <param name="type">目标类型</param>
        /// 如果指定的类型与目标类型相同、实现了它或者从它继承，返回true
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsInstanceOfType(this Type instanceType, Type type)
        {
            // An exact match is checked first.
            if (instanceType == type)
            {
                return true;
            }

#pragma warning disable IDE0007 // 使用隐式类型
            // Next, any interface the type implements. Interfaces must match exactly here, so an
            // open generic definition does not match a closed one, unlike IsImplementsInterface.
            foreach (Type interfaceType in instanceType.GetInterfaces())
#pragma warning restore IDE0007 // 使用隐式类型
            {
                if (interfaceType == type)
                {
                    return true;
                }
            }

            // Last, the base-type chain is walked. The loop stops on reaching Constants.ObjectType
            // without testing it, so that type as the target matches only through the exact check
            // above.
            while (instanceType != null && instanceType != Constants.ObjectType)
            {
                if (type == instanceType)
                {
                    return true;
                }

                // Moves up one base class per step; an interface type has a null BaseType, which
                // ends the loop.
                instanceType = instanceType.BaseType;
            }

            return false;
        }

        /// <summary>
        /// 判断 <see cref="System.Collections.Generic.IEnumerable`1" /> 是否为无效值
        /// </summary>
        /// <typeparam name="T">集合类型</typeparam>
        /// <param name="source">集合对象</param>
        public static bool IsInvalid<T>(this IEnumerable<T> source)
        {
            // Invalid means null or containing no elements.
            return !source.IsValid();
        }

        /// <summary>
        /// 判断集合是否为无效值
        /// </summary>
        /// <param name="this">集合对象</param>
        public static bool IsInvalid(this IEnumerable @this)
        {
            // Invalid means null or containing no elements.
            return !@this.IsValid();
        }

        /// <summary>
        /// 判断字符串是否为空，null，或者空白字符串
        /// </summary>
        /// <param name="value">字符串</param>
        public static bool IsInvalid(this string value)
        {
            // Null, empty or whitespace-only strings are invalid.
            return value.IsNullOrEmptyOrWhiteSpace();
        }

        /// <summary>
        /// 判断是否能匹配正则表达式(默认忽略大小写)
        /// </summary>
        /// <param name="source">匹配的字符串</param>
        /// <param name="pattern">正则表达式</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsMatch(this string source, string pattern)
        {
            // Null or blank input never matches, even a pattern that would match an empty string.
            if (source.IsInvalid())
            {
                return false;
            }

            // Uses case-insensitive, single-line matching, where '.' also matches a newline, and
            // asks Regex to compile the pattern.
            return IsMatch(source, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        }

        /// <summary>
        /// 在指定的正则表达式匹配选项下，是否能匹配正则表达式(默认忽略大小写)
        /// </summary>
        /// <param name="source">匹配的字符串</param>
        /// <param name="pattern">正则表达式</param>
        /// <param name="options">正则表达式匹配选项</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsMatch(this string source, string pattern, RegexOptions options)
        {
            if (source.IsInvalid())
            {
                return false;
            }

            // A null or malformed pattern throws from Regex.
            return Regex.IsMatch(source, pattern, options);
        }

        /// <summary>
        /// 判断一个类型是否可空类型
        /// </summary>
        /// <param name="type">被判断的类型</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsNullableType(this Type type)
        {
            // Non-generic types return false before GetGenericTypeDefinition runs, which would
            // throw for them. Generic types are compared by their open definition against
            // Constants.NullableType.
            return type.IsGenericType && type.GetGenericTypeDefinition() == Constants.NullableType;
        }

        /// <summary>
        /// 判断字符串是否为空或者长度为0
        /// </summary>
        /// <param name="value"></param>
        public static bool IsNullOrEmpty(this string value)
        {
            // Whitespace-only strings are not empty here; IsNullOrEmptyOrWhiteSpace handles that
            // case.
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 判断字符串是否为空，null，或者空白字符串
        /// </summary>
        /// <param name="value">判断的字符串</param>
        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            // The null check comes first, so Trim is never called on null.
            var result = value.IsNullOrEmpty();
            if (!result)
            {
                // Trim removes whitespace at both ends, so a string of only spaces and tabs
                // becomes empty and counts as blank.
                result = value.Trim().IsNullOrEmpty();
            }

            return result;
        }

        /// <summary>
        /// 判断 <see cref="System.Collections.Generic.IEnumerable`1" /> 是否为有效值
        /// </summary>
        /// <typeparam name="T">集合类型</typeparam>
        /// <param name="source">集合对象</param>
        public static bool IsValid<T>(this IEnumerable<T> source)
        {
            // Any returns as soon as one element exists, so at most the first element is read.
            return source != null && source.Any();
        }

        /// <summary>
        /// 判断集合是否为有效值
        /// </summary>
        /// <param name="this">集合对象</param>
        public static bool IsValid(this IEnumerable @this)
        {
            // The non-generic interface has no Any, so a foreach that returns on its first item
            // does the same job and reads at most one element.
            if (@this != null)
#pragma warning disable IDE0007 // 使用隐式类型
                foreach (var item in @this)
#pragma warning restore IDE0007 // 使用隐式类型
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// 日期（DateTime）类型是否有效
        /// </summary>
        /// <param name="value"></param>
        public static bool IsValid(this DateTime value)
        {
            // DateTime.MinValue and DateTime.MaxValue serve as "no date" markers; every other
            // value is valid. The comparison uses ticks only, ignoring Kind.
            if (DateTime.MinValue == value || DateTime.MaxValue == value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 日期（可空）是否有效
        /// </summary>
        public static bool IsValid(this DateTime? value)
        {
            // The lifted comparison rejects only the two marker dates; callers in this class test
            // for null before relying on this result.
            if (value == DateTime.MinValue || value == DateTime.MaxValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断字符串是有有效
        /// </summary>
        /// <param name="value">字符串</param>
        public static bool IsValid(this string value)
        {
            // Exact inverse of IsNullOrEmptyOrWhiteSpace.
            return value.IsNullOrEmptyOrWhiteSpace() ? false : true;
        }

        /// <summary>
        /// 版本是否合法
        /// </summary>
        /// <param name="value"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static bool IsValid(this Version value)
        {
            // A null version is invalid.
            if (value == null)
            {
                return false;
            }

            // Unset Build and Revision are -1, so new Version(1, 0) is valid through Major alone,
            // while new Version() (0.0) is not.
            return value.Major > 0 || value.Minor > 0 || value.Build > 0 || value.Revision > 0;
        }

        /// <summary>
        /// 在源字符串中查找同正则表达式匹配的项(默认忽略大小写)
        /// </summary>
        /// <param name="source">原字符串</param>
        /// <param name="pattern">正则表达式</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static Match Match(this string source, string pattern)
        {
            // Same default options as IsMatch but without the blank-string guard, so a null source
            // throws from Regex.Match.
            return source.Match(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        }

        /// <summary>
        /// 在源字符串中根据正则表达式及正则选项查找匹配的项
        /// </summary>
        /// <param name="source">原字符串</param>
        /// <param name="pattern">正则表达式</param>
        /// <param name="options">正则表达式匹配选项</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static Match Match(this string source, string pattern, RegexOptions options)
        {
            // Returns the first match. A failed match is returned rather than null, so callers
            // check Success.
            return Regex.Match(source, pattern, options);
        }

        /// <summary>
        /// 移除枚举中的指定值
        /// </summary>
        /// <typeparam name="T">移除之后返回枚举的类型</typeparam>
        /// <param name="value">需要判断的枚举</param>
        /// <param name="target">要移除的枚举值</param>
        public static T Remove<T>(this Enum value, Enum target)
        {
            // Both arguments must be non-null. Unlike Has, the enum types are not compared, so
            // target may come from a different enum.
            Guard.ArgumentNotNull(value, "Enum value");
            Guard.ArgumentNotNull(target, "Enum target");

            // As in Has, the hash code of an int-backed enum is its numeric value.
            int hashEnum = value.GetHashCode();
            int hashTarget = target.GetHashCode();

            // Clears the target's bits: value 7 with target 2 gives 7 & ~2 = 5. ToEnum then turns
            // 5 into T by parsing its numeric string, so T must be an enum or ToEnum throws.
            return (~hashTarget & hashEnum).ToEnum<T>();
        }

        /// <summary>
        /// 内在类型的空类型转化值类型，一旦没有值，既为空
        /// </summary>
        public static T SafeValue<T>(this T? @this) where T : struct
        {
            // Null gives default(T), for example 0 for int? or false for bool?.
            return @this == null ? default : @this.GetValueOrDefault();
        }

        /// <summary>
        /// 将字节类型以16进制方法表示成字符串
        /// </summary>
        /// <param name="value"></param>
        [SuppressMessage("Microsoft.Design", "CA1709:标识符应当区分大小写", Justification = "<挂起>")]
        [SuppressMessage(
            "Microsoft.Naming", "CA1700:不要将枚举值命名为保留词", Justification = "<挂起>")]
        public static string ToHex(this byte value)
        {
            // "X2" gives two uppercase hex digits with zero padding: 10 becomes "0A", 255 becomes
            // "FF".
            return value.ToString("X2");
        }

        /// <summary>
        /// 将字符串以16进制方法表示成字符串
        /// </summary>
        /// <param name="values"></param>
        /// <param name="separator"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string ToHex(this byte[] values, string separator = " ")
        {
            // Null or empty input gives an empty string.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();

#pragma warning disable IDE0007 // 使用隐式类型
            foreach (byte num in values)
#pragma warning restore IDE0007 // 使用隐式类型
            {
                // The separator follows every byte, including the last, so { 10, 255 } gives "0A
                // FF " with a trailing space.
                _ = builder.Append(num.ToHex()).Append(separator);
            }

            return builder.ToString();
        }

        /// <summary>
        /// 将字符串转换为字节数组
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static byte[] ToASCIIBytes(this string value)
        {
            // Encoding.ASCII replaces characters outside 7-bit ASCII with '?' bytes, so such text
            // cannot be recovered from the result.
            return value.ToBytes(Encoding.ASCII);
        }

        /// <summary>
        /// 将字节类型以2进制方法表示成字符串
        /// </summary>
        /// <param name="value"></param>
        [SuppressMessage("Microsoft.Design", "CA1716:标识符不应与关键字匹配", Justification = "<挂起>")]
        public static string ToBinary(this byte value)
        {
            // Convert.ToString with base 2 does not pad, so 5 becomes "101", not "00000101".
            return Convert.ToString(value, 2);
        }

        /// <summary>
        /// 将字符串以2进制方法表示成字符串
        /// </summary>
        /// <param name="values"></param>
        /// <param name="separator"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string ToBinary(this byte[] values, string separator = " ")
        {
            // Null or empty input gives an empty string.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();

#pragma warning disable IDE0007 // 使用隐式类型
            foreach (byte num in values)
#pragma warning restore IDE0007 // 使用隐式类型
            {
#pragma warning disable CA1806 // 不要忽略方法结果
                // The separator is also written after the last byte, the same as ToHex.
                builder.Append(num.ToBinary()).Append(separator);
#pragma warning restore CA1806 // 不要忽略方法结果
            }

            // For { 5, 1 } the result is "101 1 " with the default separator; the digits are
            // unpadded, so byte boundaries are known only from the separator.
            return builder.ToString();
        }

        /// <summary>
        /// 将字符串转换为bool类型
        /// </summary>
        public static bool ToBoolean(this string value)
        {
            // bool.TryParse accepts "True" or "False" in any letter case, ignoring surrounding
            // whitespace. Inputs such as "1", "yes" or null throw InvalidCastException.
            if (!bool.TryParse(value, out var result))
            {
                throw new InvalidCastException("\"" + value + "\"不是有效的boolean，请确认。");
            }

            return result;
        }

        /// <summary>
        ///整数转换成字节
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static byte ToByte(this int value)
        {
            // BitConverter returns the int's bytes in machine order, so on a little-endian system
            // element 0 is the low byte: 258 gives 2 and -1 gives 255.
            try
            {
                return BitConverter.GetBytes(value)[0];
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 指定的字符转换成默认编码的字节数组
        /// </summary>
        /// <param name="value">用于编码转换的字符</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static byte[] ToBytes(this string value)
        {
            // Uses Encoding.Default, the same encoding GetString(byte[]) uses, so a round trip
            // works on one machine.
            return value.ToBytes(Encoding.Default);
        }

        /// <summary>
        /// 指定的字符转换成字节数组
        /// </summary>
        /// <param name="value">用于编码转换的字符</param>
        /// <param name="encode">目标编码</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static byte[] ToBytes(this string value, Encoding encode)
        {
            // The given encoding decides how characters it cannot represent are replaced.
            return encode.GetBytes(value);
        }

        /// <summary>
        /// 返回布尔值的中文显示
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string ToCNString(this bool value)
        {
            // Returns "否" for false and "是" for true.
            if (!value)
            {
                return "否";
            }

            return "是";
        }

        /// <summary>
        /// 返回布尔值的显示，如果值为null，返回空字符串
        /// </summary>
        public static string ToCNString(this bool? value)
        {
            // Null gives an empty string; a non-null value is rendered by bool.ToString.
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        /// <summary>
        /// 将日期类型格式化为短日期格式字符串(yyyy-MM-dd)
        /// </summary>
        public static string ToDateString(this DateTime value)
        {
            // The two marker dates render as an empty string.
            if (!value.IsValid())
            {
                return string.Empty;
            }

            // Only the calendar date is kept; the time of day is dropped and the hyphens are
            // literal separators.
            return value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 将可空日期类型格式化为短日期格式字符串(yyyy-MM-dd)，如果日期无效，返回空字符串
        /// </summary>
        public static string ToDateString(this DateTime? value)
        {
            // Null gives an empty string, and so do the marker dates below.
            if (value != null)
            {
                if (!value.IsValid())
                {
                    return string.Empty;
                }

                return ((DateTime)value).ToString("yyyy-MM-dd");
            }

            return string.Empty;
        }

        /// <summary>
        /// 将可空日期类型按指定格式格式化为字符串，如果日期无效，返回默认字符串
        /// </summary>
        public static string ToDateString(this DateTime? value, string format, string defaultStr = "")
        {
            // Null and the marker dates both return defaultStr, which is empty unless the caller
            // passes one.
            if (value != null)
            {
                if (!value.IsValid())
                {
                    return defaultStr;
                }

                // The caller's format string goes straight to DateTime.ToString; an invalid format
                // throws FormatException.
                return ((DateTime)value).ToString(format);
            }

            return defaultStr;
        }

        /// <summary>
        /// 将 <see cref="DateTime" /> 的值转换成年月日的格式距当前时间的描述
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string ToDateStringFromNow(this DateTime dt)
        {
            // The marker dates give an empty string.
            if (!dt.IsValid())
            {
                return string.Empty;
            }

            // A positive span means dt is in the past. The checks run from the largest unit to the
            // smallest, and the first that fits wins.
            TimeSpan ts = DateTime.Now - dt;

            // Years use a fixed 365 days; 400 days ago gives floor(400 / 365) = 1, "1年前".
            if (ts.TotalDays > 365)
            {
                return "{0}年前".Format((int)Math.Floor(ts.TotalDays / 365));
            }

            // Months use a fixed 30 days; 45 days ago gives "1个月前", and 364 days ago gives
            // "12个月前".
            if (ts.TotalDays > 30)
            {
                return "{0}个月前".Format((int)Math.Floor(ts.TotalDays / 30));
            }

            // Thresholds are strict: exactly 7 days ago is not more than 7, so it falls through to
            // the day branch and gives "7天前".
            if (ts.TotalDays > 7)
            {
                return "{0}周前".Format((int)Math.Floor(ts.TotalDays / 7));
            }

            // Exactly 24 hours ago is not more than one day, so it falls through and reads
            // "24小时前".
            if (ts.TotalDays > 1)
            {
                return "{0}天前".Format((int)Math.Floor(ts.TotalDays));
            }

            if (ts.TotalHours > 1)
            {
                return "{0}小时前".Format((int)Math.Floor(ts.TotalHours));
            }

            // Exactly 60 seconds ago is not more than one minute, so the seconds branch gives
            // "60秒前".
            if (ts.TotalMinutes > 1)
            {
                return "{0}分钟前".Format((int)Math.Floor(ts.TotalMinutes));
            }

            // The seconds test uses >=, so any span from one second up to a minute is reported in
            // seconds.
            if (ts.TotalSeconds >= 1)
            {
                return "{0}秒前".Format((int)Math.Floor(ts.TotalSeconds));
            }

            // Reached for spans under one second in the past and for every future time; a time
            // later today reads "今天".
            if (dt.Date == DateTime.Now.Date)
            {
                return "今天";
            }
            else
            {
                // From here on the span is measured forward between calendar dates, and whole days
                // are counted with Math.Floor. For example, 10 days ahead gives "1周后" and 45 days
                // ahead gives "1月后".
                ts = dt.Date - DateTime.Now.Date;

                // Days are counted between calendar dates, so tomorrow at any hour counts as 1.
                int days = (int)Math.Floor(Math.Abs(ts.TotalDays));

                // One and two days ahead get their own words: "明天" and "后天".
                switch (days)
                {
                    case 1:
                        return "明天";

                    case 2:
                        return "后天";

                    default:
                        // Three to six days ahead read "N天后".
                        if (days < 7)
                        {
                            return "{0}天后".Format(days);
                        }

                        if (days < 30)
                        {
                            // Integer division by 7: 7 to 29 days become 1 to 4 weeks, so 20 days
                            // gives "2周后".
                            return "{0}周后".Format((int)(days / 7));
                        }

                        if (days < 365)
                        {
                            // Integer division by 30: 200 days ahead gives "6月后".
                            return "{0}月后".Format((int)(days / 30));
                        }

                        // 365 days or more become years; 800 days ahead gives "2年后".
                        return "{0}年后".Format((int)(days / 365));
                }
            }
        }

        /// <summary>
        /// 将 <see cref="DateTime" /> 的值转换成年月日的格式距当前时间的描述
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static string ToDateStringFromNow(this DateTime? dt)
        {
            // Null gives an empty string.
            if (dt != null)
            {
                return ToDateStringFromNow((DateTime)dt);
            }

            return string.Empty;
        }

        /// <summary>
        /// 将符合时间格式的字符串转换为 <see cref="DateTime" />
        /// </summary>
        public static DateTime ToDateTime(this string dateTime)
        {
            // Parsing follows the current culture; on failure InvalidCastException is thrown with
            // the input quoted.
            if (!DateTime.TryParse(dateTime, out var dt))
            {
                throw new InvalidCastException("\"" + dateTime + "\"不是有效的时间格式，请确认。");
            }

            return dt;
        }

        /// <summary>
        /// 将字符串按照指定格式转换为日期时间
        /// </summary>
        /// <param name="value">要转换的字符串</param>
        /// <param name="format">指定格式</param>
        /// <param name="culture">文化信息：zh-CHS中文（默认）、en-US英文</param>
        /// <returns>返回转换后的日期时间</returns>
        [SuppressMessage("Microsoft.Design", "CA1507:否定式检查应该使用对等项", Justification = "<挂起>")]
        public static DateTime ToDateTime(this string value, string format, string culture = "zh-CHS")
        {   // "yyyy-MM-dd"
            // A blank culture falls back to "zh-CHS"; a culture name that is not recognized throws
            // from the CultureInfo constructor.
            var cultureName = culture.IsValid() ? culture : "zh-CHS";
            // TryParseExact needs the whole input to match format exactly under that culture, and
            // DateTimeStyles.None allows no surrounding whitespace.
            if (!DateTime.TryParseExact(value, format, new System.Globalization.CultureInfo(cultureName), System.Globalization.DateTimeStyles.None, out var result))
            {
                throw new Exception(string.Format("字符串（{0}）不能按照格式（{1}）解析为日期时间", value, format));
            }

            return result;
        }

        /// <summary>
        /// 将 <see cref="DateTime" /> 的值转化为yyyy-MM-dd HH:mm:ss格式
        /// </summary>
        /// <param name="value">日期</param>
        public static string ToDateTimeString(this DateTime value)
        {
            // The two marker dates render as an empty string.
            if (!value.IsValid())
            {
                return string.Empty;
            }

            // Only hours, minutes and seconds are checked, so a value at midnight, even with
            // milliseconds, is rendered as the date alone.
            if (value.Hour == 0 && value.Minute == 0 && value.Second == 0)
            {
                return value.ToDateString();
            }
            else
            {
                // HH is the 24-hour clock.
                return value.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 将可空日期类型格式化为日期时间格式字符串(yyyy-MM-dd HH:mm:ss)，如果日期无效，返回空字符串
        /// </summary>
        /// <param name="value">日期</param>
        public static string ToDateTimeString(this DateTime? value)
        {
            // Null and the marker dates give an empty string before the value is unwrapped.
            if (value != null && value.IsValid())
            {
                return ((DateTime)value).ToDateTimeString();
            }

            return string.Empty;
        }

        /// <summary>
        /// 将string类型转换为decimal类型
        /// </summary>
        /// <param name="value">string类型</param> 
        public static decimal ToDecimal(this string value)
        {
            // Parsing follows the current culture; on failure InvalidCastException is thrown with
            // the input quoted.
            if (!decimal.TryParse(value, out decimal result))
            {
                throw new InvalidCastException("不能将字符串\"" + value + "\"转换为Decimal数字。");
            }

            return result;
        }

        /// <summary>
        /// 将string类型转换为double类型
        /// </summary>
        /// <param name="value">string类型</param>
        public static double ToDouble(this string value)
        {
            // Parsing follows the current culture; on failure InvalidCastException is thrown with
            // the input quoted.
            if (!double.TryParse(value, out double result))
            {
                throw new InvalidCastException("不能将字符串\"" + value + "\"转换为double数字。");
            }
            return result;
        }

        /// <summary>
        /// 数据表转动态数据集
        /// </summary>
        public static List<dynamic> ToDynamicCollection(this DataTable dt)
        {
            // A null table, a table with no rows or a table with no columns each give a new empty
            // list, never null.
            if (dt == null || dt.Rows.Count <= 0 || dt.Columns.Count <= 0)
            {
                return new List<dynamic>();
            }

            var list = new List<dynamic>();

            foreach (DataRow dr in dt.Rows)
            {
                // ExpandoObject implements IDictionary<string, object>, so each column can be
                // added by name at run time and then read back as a dynamic member such as
                // row.Name.
                dynamic dObj = new ExpandoObject();
#pragma warning disable IDE0007 // 使用隐式类型
                foreach (DataColumn dc in dt.Columns)
#pragma warning restore IDE0007 // 使用隐式类型
                {
                    var dic = (IDictionary<string, object>)dObj;
                    // Cell values are copied as stored; a database null arrives as DBNull.Value,
                    // not null.
                    dic[dc.ColumnName] = dr[dc];
                }

                // One object per row, in row order.
                list.Add(dObj);
            }

            return list;
        }

        /// <summary>
        /// 将int类型转换为枚举类型
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">Int类型</param>
        public static T ToEnum<T>(this int value)
        {
            // The number becomes its decimal string, which Enum.Parse accepts as a numeric value
            // even when no member has it, so 3 yields a T holding 3.
            return value.ToString().ToEnum<T>();
        }

        /// <summary>
        /// 将字符串转换为枚举类型
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="name">字符串-枚举类型的名称</param>
        public static T ToEnum<T>(this string name)
        {
            // A non-enum T throws InvalidCastException. Enum.Parse below throws for a null or
            // unknown name.
            if (!typeof(T).IsEnum)
            {
                throw new InvalidCastException("必须是枚举类型才能转换。");
            }

            // ignoreCase is true, so "red" and "Red" parse alike, and a comma-separated list of
            // names is combined as flags.
            return (T)Enum.Parse(typeof(T), name, true);
        }

        /// <summary>
        /// 将字符串转换为枚举类型
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="values">枚举类型名称集合</param>
        public static T ToEnum<T>(this string[] values)
        {
            // A null array throws through Guard.
            Guard.ArgumentNotNull(values, nameof(values));
            if (!typeof(T).IsEnum)
            {
                throw new InvalidCastException("必须是枚举类型才能转换。");
            }

            List<string> source = new List<string>();
            foreach (string name in values)
            {
                // Each name is parsed on its own first, so an unknown name throws before anything
                // is combined; the round trip through ToString also fixes the letter case.
                source.Add(name.ToEnum<T>().ToString());
            }

            // The canonical names are joined with commas and parsed again, which ORs them; "read"
            // and "write" become Read|Write.
            return string.Join(",", source.ToArray()).ToEnum<T>();
        }

        /// <summary>
        /// 根据枚举值获取枚举类型
        /// </summary>
        /// <typeparam name="T">枚举类型。</typeparam>
        /// <param name="value">枚举的值。</param>
        /// <returns>枚举类型。</returns>
        public static T ToEnumByValue<T>(this object value)
        {
            // Two steps: GetEnumNameByValue finds the member name for the value, then ToEnum
            // parses that name. A value with no member gives a null name, and Enum.Parse then
            // throws.
            return value.GetEnumNameByValue<T>().ToEnum<T>();
        }

        /// <summary>
        /// 将string类型转换为int类型
        /// </summary>
        /// <param name="value">string类型</param>
        public static int ToInt(this string value)
        {
            // Whole-number parsing in the current culture; decimal text such as "3.5" or an
            // out-of-range value throws InvalidCastException.
            if (!int.TryParse(value, out var result))
            {
                throw new InvalidCastException("不能将字符串\"" + value + "\"转换为整形数字。");
            }

            return result;
        }

        /// <summary>
        /// 将string类型转换为Int16类型
        /// </summary>
        /// <param name="value">string类型</param>
        public static short ToInt16(this string value)
        {
            // Same as ToInt but limited to the Int16 range, so "40000" throws
            // InvalidCastException.
            if (!short.TryParse(value, out var result))
            {
                throw new InvalidCastException("不能将字符串\"" + value + "\"转换为短整形数字。");
            }

            return result;
        }

        /// <summary>
        /// 将string类型转换为Int64类型
        /// </summary>
        /// <param name="value">string类型</param>
        public static long ToInt64(this string value)
        {
            // Same as ToInt but for the Int64 range.
            if (!long.TryParse(value, out var result))
            {
                throw new InvalidCastException("不能将字符串\"" + value + "\"转换为长整形数字。");
            }

            return result;
        }

        /// <summary>
        /// 将 <see cref="System.Collections.Generic.IEnumerator`1" /> 对象转换为 <see cref="System.Collections.Generic.List`1" /> 对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="source">枚举对象集合</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:标识符包含类型名", MessageId = "int", Justification = "<挂起>")]
        public static List<T> ToList<T>(this IEnumerator<T> source)
        {
            // Reads the enumerator from its current position to its end; it is left at the end and
            // is neither reset nor disposed here.
            var listResult = new List<T>();

            // A null enumerator gives an empty list.
            if (source != null)
            {
                while (source.MoveNext())
                {
                    listResult.Add(source.Current);
                }
            }

            return listResult;
        }

        /// <summary>
        /// 输出异常信息，包含异常的Message、Source、StackTrace
        /// </summary>
        /// <param name="ex">异常</param>
        /// <returns>输出的字符串</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:请不要将文本作为本地化参数传递", Justification = "<挂起>")]
        public static string ToLogString(this Exception ex)
        {
            // A null exception gives an empty string.
            if (ex == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();

            // Each header line ends with AppendLine except TargetSite, whose line is closed by the
            // newline that opens the next section.
            _ = builder.Append("  >>异常消息（Message）：").AppendLine(ex.Message);
            _ = builder.Append("  >>异常来源（Source）：").AppendLine(ex.Source);
            _ = builder.Append("  >>异常类型（ExceptionType）：").AppendLine(ex.GetType().ToString());
            _ = builder.Append("  >>原生异常类型（BaseExceptionType）：").AppendLine(ex.GetBaseException().GetType().ToString());
            // Appending a null TargetSite adds nothing, so the line ends right after its label.
            _ = builder.Append("  >>出错的方法签名（TargetSite）：").Append(ex.TargetSite);

            // The Data section is written only when entries exist, and all pairs go on one line as
            // "Key：k，Value：v; ".
            if (ex.Data.Count > 0)
            {
                _ = builder.Append(Environment.NewLine);
                _ = builder.Append("  >>自定义数据（Data）：");

                var dataBuilder = new StringBuilder();
#pragma warning disable IDE0007 // 使用隐式类型
                foreach (System.Collections.DictionaryEntry myEntry in ex.Data)
#pragma warning restore IDE0007 // 使用隐式类型
                {
                    _ = dataBuilder.Append("Key：" + myEntry.Key + "，Value：" + myEntry.Value + "; ");
                }

                _ = builder.Append(dataBuilder);
            }

            // An exception that was never thrown has no stack trace, so this section is left out.
            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                _ = builder.Append(Environment.NewLine);
                _ = builder.Append("  >>堆栈信息（StackTrace）：");
                _ = builder.Append(Environment.NewLine);
                _ = builder.Append(ex.StackTrace);
            }

            // Recurses into InnerException, so the whole chain is written; each nested block
            // follows a separator banner and has the same layout.
            if (ex.InnerException != null)
            {
                _ = builder.Append(Environment.NewLine);
                _ = builder.Append(">>========================== 内部异常（InnerException）" +
                    "==========================");
                _ = builder.Append(Environment.NewLine);
                _ = builder.Append(ToLogString(ex.InnerException));
            }

            return builder.ToString();
        }

        /// <summary>
        /// 将指定字符串进行反转
        /// </summary>
        /// <param name="obj">字符串</param>
        public static string ToReverse(this string obj)
        {
            // Reverses char by char; a null string throws.
            var target = obj.ToCharArray();
            Array.Reverse(target);

            return new string(target);
        }

        /// <summary>
        /// 将字符串转换为bool类型如果失败则返回默认值
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static bool ToSafeBoolean(this string value, bool defaultValue = false)
        {
            // A null or unparseable value gives defaultValue.
            if (bool.TryParse(value, out bool result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// 将对象转换为bool类型如果失败则返回默认值
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static bool ToSafeBoolean(this object value, bool defaultValue = false)
        {
            // ToSafeString turns null into "", which fails to parse and gives the default; a boxed
            // bool prints as "True" or "False", which parses back.
            return value.ToSafeString().ToSafeBoolean(defaultValue);
        }

        /// <summary>
        /// 将字符串转换为Byte类型如果失败则返回0
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static byte ToSafeByte(this string value)
        {
            // Byte range is 0 to 255, so "256" or "-1" give 0.
            if (byte.TryParse(value, out var result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// 将字符串转换为 <see cref="DateTime" />，如果转换失败将返回空
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static DateTime? ToSafeDateTime(this string dateTime)
        {
            // Parses in the current culture; failure or null gives null instead of throwing.
            if (DateTime.TryParse(dateTime, out var result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 将字符串转换为decimal类型如果失败则返回0
        /// </summary>
        /// <param name="value">string类型</param>
        /// <returns>decimal类型(可能返回decimal.Zero)</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static decimal ToSafeDecimal(this string value)
        {
            // Failure or null gives decimal.Zero.
            if (decimal.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// 将字符串转换为Double类型如果失败则返回0
        /// </summary>
        /// <param name="value">string类型</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static double ToSafeDouble(this string value)
        {
            // Failure or null gives 0.
            if (double.TryParse(value, out var result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// 将字符串转换为float类型
        /// </summary>
        /// <param name="value">string类型</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:标识符包含类型名", MessageId = "float", Justification = "<挂起>")]
        public static float ToSafeFloat(this string value)
        {
            // Failure or null gives 0.
            if (float.TryParse(value, out var result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// 将字符串转换为枚举类型，如果出错则返回默认值
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">字符串-枚举类型的名称</param>
        /// <param name="defaultValue">默认值</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static T ToSafeEnum<T>(this string value, T defaultValue)
        {
            // Any exception from ToEnum, whether from a non-enum T or a null or unknown name,
            // gives defaultValue.
            try
            {
                return ToEnum<T>(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将string转换为int类型
        /// </summary>
        /// <param name="value">string类型</param>
        public static int ToSafeInt(this string value, int defaultValue = 0)
        {
            // This Contains call binds to string's own ordinal instance method. Text holding the
            // current culture's decimal separator is parsed as a double and truncated toward zero,
            // so with '.' as separator "3.9" gives 3 and "-2.5" gives -2.
            if (value != null && value.Contains(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            {
                return (int)value.ToSafeDouble();
            }

            // Otherwise whole-number parsing; null or non-numeric text gives defaultValue.
            if (int.TryParse(value, out var result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// 将double类型转换为int类型
        /// </summary>
        /// <param name="value">double类型</param>
        public static int ToSafeInt(this double value, int defaultValue = 0)
        {
            // The double is formatted as text in the current culture and parsed back, so 2.7
            // passes through "2.7" and becomes 2 by truncation.
            return value.ToSafeString().ToSafeInt(defaultValue);
        }

        /// <summary>
        /// 将object类型转换为int类型
        /// </summary>
        public static int ToSafeInt(this object value, int defaultValue = 0)
        {
            // Parses the object's ToString; null becomes "" and gives defaultValue, and a boxed
            // 12.0 prints as "12" and parses straight to 12.
            return value.ToSafeString().ToSafeInt(defaultValue);
        }

        /// <summary>
        /// 将string转换为Int16类型
        /// </summary>
        /// <param name="value">string类型</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        public static short ToSafeInt16(this string value)
        {
            // Failure or an out-of-range value gives 0.
            if (short.TryParse(value, out var result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// 将string类型转换为Int64类型
        /// </summary>
        /// <param name="value">string类型</param>
        /// <returns>当转换失败时返回0</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Naming", "CA1720:标识符包含类型名", MessageId = "long", Justification = "<挂起>")]
        public static long ToSafeInt64(this string value)
        {
            // Same decimal-separator path as ToSafeInt, truncating to long; "7.9" gives 7 where
            // '.' is the separator.
            if (value != null && value.Contains(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            {
                return (long)value.ToSafeDouble();
            }

            // Whole-number text parses directly; failure gives 0.
            if (long.TryParse(value, out var result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// 对对象进行安全的ToString操作，如果值为null，那么返回空字符串
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string ToSafeString(this object obj)
        {
            // A null object gives an empty string.
            if (obj == null)
            {
                return string.Empty;
            }

            return obj.ToString();
        }

        /// <summary>
        /// 将字符串转换为Ulong类型如果失败则返回0
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获常规异常类型", Justification = "<挂起>")]
        [SuppressMessage("Microsoft.Naming", "CA1720:标识符包含类型名", MessageId = "ulong", Justification = "<挂起>")]
        public static ulong ToSafeUlong(this string value)
        {
            // Null or whitespace-only text gives 0 before any parsing.
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value.Contains(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                {
                    // Text with a decimal separator is parsed as a double and cast to ulong, so
                    // "7.8" gives 7.
                    return (ulong)value.ToSafeDouble();
                }

                if (ulong.TryParse(value, out ulong result))
                {
                    return result;
                }
            }

            return 0;
        }

        /// <summary>
        /// 将字符串转换为<see cref="T:Version"/>
        /// </summary>
        [SuppressMessage("Microsoft.Costura", "CA1062: null参数验证", Justification = "<挂起>")]
        public static Version ToSafeVersion(this string value)
        {
            // new Version() is 0.0, which IsValid rejects. It is returned for blank or unparseable
            // input, so the result is never null.
            var version = new Version();

            if (value.IsInvalid())
            {
                return version;
            }

            // A plain version string such as "1.2.3" parses directly.
            if (Version.TryParse(value, out var parsed))
            {
                return parsed;
            }

            // Otherwise the first run of two to four dot-separated groups of up to eight digits is
            // extracted; "v1.2.3-beta" yields "1.2.3".
            var matchs = Regex.Matches(value, @"(\d{1,8}\.){1,3}\d{1,8}", RegexOptions.IgnoreCase);
            if (matchs.Count == 0)
            {
                return version;
            }

            // Each group has at most eight digits and so fits in an int, so the recursive call
            // parses the match at TryParse and does not recurse again.
            return matchs[0].ToSafeString().ToSafeVersion();
        }

        /// <summary>
        /// 将版本转换为简短版本字符串
        /// </summary>
        [SuppressMessage("Microsoft.Costura", "CA1062: null参数验证", Justification = "<挂起>")]
        public static string ToShortString(this Version value)
        {
            // A null or invalid version gives an empty string.
            if (!value.IsValid())
            {
                return string.Empty;
            }

#pragma warning disable IDE0010 // 添加缺失的 case 语句

            if (value.Minor <= 0 && value.Build <= 0 && value.Revision <= 0)
            {
                return string.Format("{0}", value.Major);
            }

            // 1.5.0 gives "1.5". Only trailing parts are dropped, so 1.0.3 keeps its zero minor
            // part and prints "1.0.3".
            if (value.Build <= 0 && value.Revision <= 0)
            {
                return string.Format("{0}.{1}", value.Major, value.Minor);
            }

            if (value.Revision <= 0)
            {
                return string.Format("{0}.{1}.{2}", value.Major, value.Minor, value.Build);
            }

            // All four parts are written when Revision is positive.
            return string.Format(
                     "{0}.{1}.{2}.{3}", value.Major, value.Minor, value.Build, value.Revision);

#pragma warning restore IDE0010 // 添加缺失的 case 语句
        }

        /// <summary>
        /// 将含有UTC的时间转换为<see cref="DateTime"/>
        /// </summary>
        public static DateTime? ToUTCTime(this string dateTime)
        {
            // Tries ordinary current-culture parsing first.
            DateTime? result = ToSafeDateTime(dateTime);
            if (result != null)
            {
                return result;
            }

            // Otherwise extracts a fragment shaped as digits, a word, a four-digit year, an h:m:s
            // time and a signed numeric offset, and parses only that fragment.
            var reg = new Regex(@"(?i)\d+ [a-z]+ \d{4} \d+:\d+:\d+ [-\+]\d+");

            // No match gives an empty string, which fails to parse, so the result is null.
            return ToSafeDateTime(reg.Match(dateTime).Value);
        }

        /// <summary>
        /// 将枚举值转换为值文本集合
        /// </summary>
        public static List<dynamic> ToValueTextItems(this Enum value, string emptyItem = "")
        {
            // Uses only the value's enum type; the value itself does not affect the list.
            return ToValueTextItems(value.GetType(), emptyItem);
        }

        /// <summary>
        /// 将枚举类型转换为值文本集合
        /// </summary>
        public static List<dynamic> ToValueTextItems(this Type enumType, string emptyItem = "")
        {
            // A null or non-enum type returns null, not an empty list.
            if (enumType == null || !enumType.IsEnum)
            {
                return null;
            }

            List<dynamic> list = new List<dynamic>();

            dynamic itemContent;
            // A non-blank emptyItem adds a leading placeholder item with Value -1 ahead of the
            // members.
            if (!emptyItem.IsNullOrEmptyOrWhiteSpace())
            {
                itemContent = new ExpandoObject();
                itemContent.Text = emptyItem;
                itemContent.Value = -1;
                list.Add(itemContent);
            }

            // Each value is unboxed to int by the foreach, so the enum must be int-backed; another
            // underlying type throws InvalidCastException here.
            foreach (int value in Enum.GetValues(enumType))
            {
                // Parsing the number's string recovers the enum value, and its cached description
                // becomes the item's text.
                var text = ((Enum)Enum.Parse(enumType, value.ToString())).GetDescription();
                // Members whose description is empty, such as those without a
                // DescriptionAttribute, are left out of the list.
                if (!string.IsNullOrEmpty(text))
                {
                    itemContent = new ExpandoObject();
                    itemContent.Text = text;
                    // Each item exposes Text and Value as dynamic members, in the order
                    // Enum.GetValues returns them.
                    itemContent.Value = value;
                    list.Add(itemContent);
                }
            }

            return list;
        }

        /// <summary>
        /// 去除字符串末尾的指定字符串，该指定字符串可以是多个组合字符,eg. xxfdssdfdsddsf-- 去除 dsd 剩余：xxfdssdfdsdf-
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="end">要去除的字符串</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string TrimEnd(this string value, string end, StringComparison comparison = StringComparison.Ordinal)
        {
            // A null or blank value is returned unchanged.
            if (value.IsInvalid())
            {
                return value;
            }

            // A blank end falls back to trimming trailing whitespace.
            if (end.IsInvalid())
            {
                return value.TrimEnd();
            }

            // At most one occurrence is removed: "abcc" with end "c" gives "abc".
            if (!value.EndsWith(end, comparison))
            {
                return value;
            }

            // Since value ends with end, with the default ordinal comparison the last occurrence
            // is that trailing one, so Substring cuts exactly it.
            var length = value.LastIndexOf(end, comparison);

            return value.Substring(0, length);
        }

        /// <summary>
        /// 去除字符串首位的指定字符串，该指定字符串可以是多个组合字符,eg. --xxfdssdfdsddsf-- 去除 dsd 剩余：xxfdssdfdsdf--
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="star">要去除的字符串</param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        public static string TrimStart(this string value, string star)
        {
            // A blank prefix falls back to trimming leading whitespace. value itself is not
            // checked for null.
            if (star.IsInvalid())
            {
                return value.TrimStart();
            }

            // StartsWith without a comparison argument compares using the current culture.
            if (!value.StartsWith(star))
            {
                return value;
            }

            // Removes a single leading occurrence: "--a" with "-" gives "-a".
            return value.Substring(star.Length);
        }

        /// <summary>
        /// 条件表达式
        /// </summary>
        [SuppressMessage("Microsoft.Swebokit", "CA1062: null参数验证", Justification = "<挂起>")]
        public static IQueryable<T> WhereIf<T>(this IQueryable<T> @this, Expression<Func<T, bool>> predicate, bool condition)
        {
            // When condition is false the query is returned unchanged and the predicate is not
            // added, so callers can chain optional filters without branching.
            if (!condition)
            {
                return @this;
            }

            // Adds the filter to the query; it is applied when the query is executed.
            return @this.Where(predicate);
        }

        #endregion Methods

        #region NumtoChn

        /// <summary>
        /// 将string转换为中文数字
        /// </summary>

        public static string ToNum(this string x)
        {
            // The two strings are parallel: the digit at index n of the second maps to the Chinese
            // numeral at index n of the first.
            string getchn = "零一二三四五六七八九";
            string getnum = "0123456789";

            char[] a = x.ToCharArray();
            string s1 = "";
            // Each character is mapped on its own, so "305" becomes "三零五". Every character must be
            // a digit 0–9, since any other makes IndexOf return -1 and the indexer throw.
            for (int i = 0; i < a.Length; i++)
            {
                //找一个数字在 字符串getnum 中的Index位置
                s1 += getchn[getnum.IndexOf(a[i])].ToSafeString();
            }
            return s1;
        }



        /// <summary>
        /// 将string转换为中文数字
        /// </summary>
        /// <returns></returns>
        public static string ConvertToChn(this string x)
        {
            //声明变量  
            string valnum = "";
            //权位数组   
            string[] Quanwei = new[] { "", "十", "百", "千" };
            // Walks from the last digit to the first, prepending each one. A digit's position from
            // the right picks its unit from Quanwei (none, 十, 百, 千), so the input may have at most
            // four digits.
            int i = x.Length - 1;

            for (; i >= 0; i--)
            {
                // A zero gets "零" with no unit, so "1005" first becomes "一千零零五".
                if (x[i] == '0')
                    valnum = x[i].ToSafeString().ToNum() + valnum;
                else
                    valnum = x[i].ToSafeString().ToNum() + Quanwei[x.Length - 1 - i] + valnum;
            }

            //删除所有零零  
            while ((i = valnum.IndexOf("零零")) != -1)
            {
                // Removes one of each pair of adjacent zeros until none remain, so "一千零零五" becomes
                // "一千零五".
                valnum = valnum.Remove(i, 1);
            }

            // A trailing zero is dropped unless it is the whole result: "1200" becomes "一千二百零零",
            // then "一千二百零", then "一千二百", while "0" stays "零".
            if (valnum[valnum.Length - 1] == '零' && valnum.Length > 1)
            {
                valnum = valnum.Remove(valnum.Length - 1, 1);
            }

            if (valnum.Length >= 2)
            {
                // A leading "一十" is shortened to "十", so "15" reads "十五" and "10" reads "十".
                if (valnum.Substring(0, 2) == "一十")
                    valnum = valnum.Remove(0, 1);
            }
            return valnum;
        }

        #endregion
    }
}
