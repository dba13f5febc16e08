// Stand-in for the SimpleJSON library: nodes, classes, arrays and data as the scripts use them.
// Parsing is handed on to System.Text.Json; a missing key reads as a node equal to null whose
// AsInt is 0 and Value "".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>
        /// Assigning through a missing node is dropped here; SimpleJSON's lazy node adds the key to
        /// its parent when it is assigned.
        /// </summary>
        public virtual JSONNode this[string key] { get => new JSONMissing(); set { } }
        public virtual JSONNode this[int index] { get => new JSONMissing(); set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual IEnumerable<string> Keys => Enumerable.Empty<string>();
        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) => Add("", item);

        public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i
            : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
        /// <summary>
        /// Text other than true or false counts as true here only if it reads as a nonzero number,
        /// so "0" and "yes" are both false; SimpleJSON counts any non-empty text as true.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool b) ? b : AsInt != 0;
        public JSONArray AsArray => this as JSONArray;

        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        public static implicit operator JSONNode(string s) => new JSONData(s);
        public static implicit operator string(JSONNode n) => n == null ? null : n.Value;
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a is JSONMissing;
            if (b == null || b is JSONMissing) return aNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object o) => this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static JSONNode Parse(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var c = new JSONClass();
                    foreach (var p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
                    return c;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var v in e.EnumerateArray()) a.Add(From(v));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Null: return new JSONData("null");
                default: return new JSONData(e.GetRawText());
            }
        }

        internal static void Quote(StringBuilder sb, string s) => sb.Append(JsonSerializer.Serialize(s ?? ""));
    }

    /// <summary>What a missing key reads as: equal to null, AsInt 0, Value "".</summary>
    class JSONMissing : JSONNode
    {
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    /// <summary>
    /// this[int] is not overridden here, so reading a JSONClass by position gives the missing node,
    /// where SimpleJSON gives its n-th value.
    /// </summary>
    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> m_dict = new Dictionary<string, JSONNode>();
        public override JSONNode this[string key]
        {
            get => m_dict.TryGetValue(key, out var n) ? n : new JSONMissing();
            set => m_dict[key] = value;
        }
        public override int Count => m_dict.Count;
        public override IEnumerable<string> Keys => m_dict.Keys;
        public override void Add(string key, JSONNode item) => m_dict[key] = item;
        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var p in m_dict)
            {
                if (!first) sb.Append(',');
                first = false;
                Quote(sb, p.Key);
                sb.Append(':');
                p.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_list = new List<JSONNode>();
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < m_list.Count ? m_list[index] : new JSONMissing();
            // Setting an index past the end throws here; SimpleJSON appends the value instead.
            set => m_list[index] = value;
        }
        public override int Count => m_list.Count;
        public override void Add(string key, JSONNode item) => m_list.Add(item);
        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                m_list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONData : JSONNode
    {
        string m_data;
        public JSONData(string value) { m_data = value; }
        public JSONData(int value) { m_data = value.ToString(CultureInfo.InvariantCulture); }
        public override string Value { get => m_data; set => m_data = value; }
        internal override void Write(StringBuilder sb) => Quote(sb, m_data);
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }
}
