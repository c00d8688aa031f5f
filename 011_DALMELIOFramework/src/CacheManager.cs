/*
 * Wraps string values so they can carry per-value edit and validation flags through XML and still
 * be written as plain strings in JSON. g7xml holds the flags and the element text. g7string adds a
 * Value view of that text, conversions to and from string, and equality. g7text adds a separate
 * display text. Each *Specified property follows the XmlSerializer convention of deciding whether
 * its partner is written, so only non-default flags reach the file. GCache raises the static
 * IsLoading while data is read, which widens g7string equality to include the flags.
 */
using System;
using System.Xml;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.ConstrainedExecution;
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    public abstract class g7xml : NotifyModel
    {
        /// <summary>
        /// Shared by every instance. GCache.Init sets it before loading and clears it in its
        /// finally block.
        /// </summary>
        public static bool IsLoading { get; internal set; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _edit = true;
        [XmlAttribute]
        public bool Edit
        {
            get => _edit;
            set
            {
                if (_edit != value)
                {
                    _edit = value;
                    // EditSpecified is derived from _edit, so listeners are told that it changed
                    // as well.
                    RaisePropertyChanged("EditSpecified");
                    RaisePropertyChanged("Edit");
                }
            }
        }

        /// <summary>
        /// Edit defaults to true, so the attribute is written only when it is false; a missing
        /// attribute reads back as true.
        /// </summary>
        public bool EditSpecified => this._edit == false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _validateFunc = "";
        [XmlAttribute]
        public string ValidateFunc
        {
            get => _validateFunc;
            set
            {
                if (!string.Equals(_validateFunc, value, StringComparison.Ordinal))
                {
                    _validateFunc = value;
                    RaisePropertyChanged("ValidateFuncSpecified");
                    RaisePropertyChanged("ValidateFunc");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _xmlValue;
        /// <summary>
        /// This is the element's text content; Value in g7string reads and writes this same field.
        /// </summary>
        [XmlText]
        public string _value
        {
            get {
                return _xmlValue;
            }
            set
            {
                if (!string.Equals(_xmlValue, value, StringComparison.Ordinal))
                {
                    _xmlValue = value;
                    RaisePropertyChanged("_value");
                }
            }
        }

        /// <summary>
        /// Null and empty both suppress the attribute, so an empty ValidateFunc and an absent one
        /// read back alike.
        /// </summary>
        public bool ValidateFuncSpecified => string.IsNullOrEmpty(ValidateFunc) == false;
    }
    [JsonConverter(typeof(G7StringJsonConvert))]
    public class g7text : g7string
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _text;

        [XmlAttribute]
        public string Text
        {
            get => _text;
            set
            {
                if(!string.Equals(_text,value, StringComparison.Ordinal))
                {
                    _text = value;

                    RaisePropertyChanged("TextSpecified");
                    // ShowText falls back on Value, so it changes whenever Text does.
                    RaisePropertyChanged("ShowText");
                    RaisePropertyChanged("Text");
                }
            }
        }
        /// <summary>
        /// Text is written only when it adds something: with Value "A", a Text of "A" or empty is
        /// omitted, while a Text of "B" is written.
        /// </summary>
        public bool TextSpecified => string.IsNullOrEmpty(Text) == false && Text != Value;

        [XmlIgnore]
        public string ShowText {
            // Example: with Value "A" and Text null this gives "A"; after Text becomes "B" it
            // gives "B".
            get => string.IsNullOrEmpty(Text) ? Value : Text;
            // The comparison is against the shown text, not Text, so assigning what is already
            // displayed (Value "A", Text empty, set "A") leaves Text untouched. Any other value
            // goes into Text, never into Value.
            set { if(!string.Equals(ShowText,value,StringComparison.Ordinal)) { Text = value; RaisePropertyChanged("ShowText"); } }
        }
        public g7text()
        {
            Value = "";
        }
        public g7text(string value = "")
        {
            Value = value;
        }

        public static implicit operator string(g7text g7)
        {
            // A null wrapper converts to a null string rather than throwing.
            return g7==null? null : g7.Value;
        }
        public static implicit operator g7text(string value)
        {
            // Each string assignment builds a fresh wrapper with Edit true and an empty
            // ValidateFunc, so flags on a previous wrapper are not carried over.
            return new g7text(value);
        }
    }

    [JsonConverter(typeof(G7StringJsonConvert))]
    public class g7string : g7xml
    {
        [XmlIgnore]
        public string Value { get => this._value; set { if (!string.Equals(Value, value, StringComparison.Ordinal)) { this._value = value; RaisePropertyChanged("Value"); } } }
        public g7string()
        {
            Value = "";
        }
        public g7string(string value="")
        {
            Value = value;
        }
        public static implicit operator string(g7string g7)
        {
            return g7 == null ? null : g7.Value;
        }
        public static implicit operator g7string(string value)
        {
            return new g7string(value);
        }
        public override string ToString()
        {
            return (object)this == null ? null : this.Value;
        }
        [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        public override bool Equals(object obj)
        {
            // 解决Json反序列化时，g7string与str比对始终为no的问题
            if (obj == null)
                return false;

            // A plain string matches on Value alone, whatever the flags are.
            if (obj is string)
                return Value == (string)obj;

            if (obj is g7string==false)
                return false;

            var g7 = obj as g7string;

            // 解决绑定数据元素时，规则发生激活变化导致的
            if (IsLoading)
                return this.Value == g7.Value && this.Edit == g7.Edit && this.ValidateFunc == g7.ValidateFunc;

            return this.Value == g7.Value;
        }

        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override int GetHashCode()
        {
            // The hash is built from Value only, which fits every equality case above, since equal
            // wrappers always share Value.
            return this.Value.GetHashCode();
        }
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator ==(g7string a, string b) => a?.Value == b;
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator !=(g7string a, string b) => a?.Value != b;
    }

    public class G7StringJsonConvert : JsonConverter
    {
        /// <summary>
        /// With CanRead false, Json.NET does not call ReadJson and deserializes these types with
        /// its default handling.
        /// </summary>
        public override bool CanRead => false;
        public override bool CanConvert(Type objectType)
        {
            // This matches g7string and every subclass, such as g7text.
            return typeof(g7string).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Only Value is written, as a JSON string; Edit, ValidateFunc and g7text's Text do not
            // appear.
            writer.WriteValue((value as g7string).Value);
        }
    }
}
