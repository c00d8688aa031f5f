/*
 * Typed wrappers over the string held in the inherited member _value: g7bool and g7int parse it on
 * each read of Value and store the value's ToString on write. Implicit conversions let them stand
 * in for bool and int, and a null wrapper converts to false or 0. Equals compares only Value,
 * except while IsLoading, when Edit and ValidateFunc must also match. The paired JsonConverters
 * write the plain primitive and do not read.
 */
using Newtonsoft.Json;
using System;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Xml.Serialization;
namespace DALMELIO.Framework
{
    [JsonConverter(typeof(G7BoolJsonConvert))]
    public class g7bool : g7xml
    {
        [XmlIgnore]
        public bool Value
        {
            get
            {
                // Parsed from the stored string on each read, with false passed as the fallback.
                return _value.ToSafeBoolean(false);
            }
            set
            {
                // Reading Value first means an unchanged assignment neither rewrites _value nor
                // raises the change notification.
                if (Value == value) return;
                _value = value.ToString();
                RaisePropertyChanged(nameof(Value));
            }
        }
        public g7bool()
        {
            Value = false;
        }
        /// <summary>
        /// new g7bool() binds to the parameterless constructor, since C# prefers a candidate that
        /// needs no default arguments, so this one runs only when a value is passed, as in the
        /// implicit conversion.
        /// </summary>
        public g7bool(bool value = false)
        {
            Value = value;
        }
        public static implicit operator bool(g7bool g7)
        {
            if (g7 == null) return false;
            return g7.Value;
        }
        public static implicit operator g7bool(bool value)
        {
            return new g7bool(value);
        }

        public override string ToString()
        {
            return this == null ? null : Value.ToString();
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is bool)
                return Value == (bool)obj;
            if (!(obj is g7bool)) return false;
            var another = obj as g7bool;
            // GetHashCode uses only Value, which agrees with both branches: objects that are equal
            // here always share Value.
            if (IsLoading)
                return Value == another.Value && Edit == another.Edit && ValidateFunc == another.ValidateFunc;
            else
                return Value == another.Value;
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator ==(g7bool a, bool b)
        {
            // A null wrapper equals neither true nor false here, although converting that same
            // null to bool yields false.
            if (a == null) return false;
            return a.Value == b;
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator !=(g7bool a, bool b)
        {
            if (a == null) return true;
            return a.Value != b;
        }
    }

    public class G7BoolJsonConvert : JsonConverter
    {
        /// <summary>
        /// With CanRead false Json.NET does not use this converter when deserializing, so ReadJson
        /// is not reached through the serializer.
        /// </summary>
        public override bool CanRead { get { return false; } } //只读覆写为false

        public override bool CanConvert(Type objectType)
        {
            return typeof(g7bool).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Emits a bare JSON boolean, for example true, instead of an object.
            writer.WriteValue((value as g7bool).Value);
        }
    }

    [JsonConverter(typeof(G7IntJsonConvert))]
    public class g7int : g7xml
    {
        [XmlIgnore]
        public int Value
        {
            get
            {
                // Parsed from the stored string on each read, with 0 passed as the fallback.
                return _value.ToSafeInt(0);
            }
            set
            {
                if (Value == value) return;
                _value = value.ToString();
                RaisePropertyChanged(nameof(Value));
            }
        }
        public g7int()
        {
            Value = 0;
        }

        public g7int(int value)
        {
            Value = value;
        }

        public static implicit operator int(g7int g7)
        {
            return g7 == null ? 0 : g7.Value;
        }
        public static implicit operator g7int(int value)
        {
            return new g7int(value);
        }
        public override string ToString()
        {
            return this == null ? null : Value.ToString();
        }
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is int)
                return Value == (int)obj;
            if (!(obj is g7int)) return false;
            var another = obj as g7int;
            if (IsLoading)
                return Value == another.Value && Edit == another.Edit && ValidateFunc == another.ValidateFunc;
            else
                return Value == another.Value;
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator ==(g7int a, int b)
        {
            // Lifted comparison: for a null wrapper a?.Value is null, so == 0 gives false and != 0
            // gives true, although the implicit conversion would turn that wrapper into 0.
            return a?.Value == b;
        }
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public static bool operator !=(g7int a, int b)
        {
            return a?.Value != b;
        }
    }

    public class G7IntJsonConvert : JsonConverter
    {
        public override bool CanRead { get { return false; } } //只读覆写为false

        public override bool CanConvert(Type objectType)
        {
            return typeof(g7int).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Emits a bare JSON number, for example 5.
            writer.WriteValue((value as g7int).Value);
        }
    }
}
