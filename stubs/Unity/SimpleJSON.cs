// Replacement for SimpleJSON on System.Text.Json, with the members src/ calls. Parse gives null for
// empty or malformed text. A node indexes by key and by position; a missing key or a JSON null
// compares equal to null; comparing a node with a number or a string compares values. ToString()
// is the value's text for strings and numbers and JSON for objects and arrays.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }

    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool missing;

        JSONNode(JsonElement element) { this.element = element; }
        JSONNode() { missing = true; }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try { return new JSONNode(JsonDocument.Parse(aJSON).RootElement.Clone()); }
            catch (JsonException) { return null; }
        }

        JsonValueKind Kind { get { return missing ? JsonValueKind.Undefined : element.ValueKind; } }

        public JSONNode this[string aKey]
        {
            get
            {
                if (Kind == JsonValueKind.Object && element.TryGetProperty(aKey, out var v)) return new JSONNode(v);
                return new JSONNode();
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex >= 0 && aIndex < Count)
                {
                    if (Kind == JsonValueKind.Array) return new JSONNode(element[aIndex]);
                    return new JSONNode(element.EnumerateObject().ElementAt(aIndex).Value);
                }
                return new JSONNode();
            }
        }

        public int Count
        {
            get
            {
                if (Kind == JsonValueKind.Array) return element.GetArrayLength();
                if (Kind == JsonValueKind.Object) return element.EnumerateObject().Count();
                return 0;
            }
        }

        /// <summary>The value as text: strings as they are, numbers as written, null for none.</summary>
        public string Value
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number: return element.GetRawText();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    case JsonValueKind.Object:
                    case JsonValueKind.Array: return element.GetRawText();
                    default: return null;
                }
            }
        }

        public double AsDouble
        {
            get
            {
                if (Kind == JsonValueKind.True) return 1;
                double d;
                return (Kind == JsonValueKind.Number || Kind == JsonValueKind.String)
                    && double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }
        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }
        public bool AsBool
        {
            get
            {
                if (Kind == JsonValueKind.String && bool.TryParse(Value, out var b)) return b;
                return AsDouble != 0;
            }
        }

        public override string ToString() { return Value ?? ""; }

        public static implicit operator string(JSONNode d) { return d?.Value; }
        public static implicit operator int(JSONNode d) { return d == null ? 0 : d.AsInt; }
        public static implicit operator float(JSONNode d) { return d == null ? 0 : d.AsFloat; }
        public static implicit operator double(JSONNode d) { return d == null ? 0 : d.AsDouble; }
        public static implicit operator bool(JSONNode d) { return d != null && d.AsBool; }

        static bool IsNone(JSONNode n)
        {
            return ReferenceEquals(n, null) || n.Kind == JsonValueKind.Undefined || n.Kind == JsonValueKind.Null;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null || b is JSONNode bn && IsNone(bn)) return IsNone(a);
            if (IsNone(a)) return false;
            switch (b)
            {
                case JSONNode n: return a.Kind == n.Kind && a.Value == n.Value;
                case string s: return a.Value == s;
                case bool f: return a.AsBool == f;
                case IConvertible c: return a.AsDouble == c.ToDouble(CultureInfo.InvariantCulture);
                default: return false;
            }
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return (Value ?? "").GetHashCode(); }
    }
}
