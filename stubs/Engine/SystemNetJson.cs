// Stand-in for the System.Net.Json library (a JSON object model: named values in object and array collections).
// ToString writes compact JSON; JsonTextParser hands parsing on to System.Text.Json and converts the result.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace System.Net.Json
{
    public abstract class JsonObject
    {
        protected JsonObject(string name) { Name = name; }
        public string Name { get; set; }
        public abstract object GetValue();
        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        internal static void WriteString(StringBuilder sb, string s)
        {
            if (s == null) { sb.Append("null"); return; }
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JsonStringValue : JsonObject
    {
        public JsonStringValue() : base(null) { }
        public JsonStringValue(string name, string value) : base(name) { Value = value; }
        public string Value { get; set; }
        public override object GetValue() { return Value; }
        internal override void Write(StringBuilder sb) { WriteString(sb, Value); }
    }

    public class JsonNumericValue : JsonObject
    {
        public JsonNumericValue(double value) : base(null) { Value = value; }
        public JsonNumericValue(string name, double value) : base(name) { Value = value; }
        public double Value { get; set; }
        // A boxed double: whole numbers ToString() as plain integers ("5").
        public override object GetValue() { return Value; }
        internal override void Write(StringBuilder sb) { sb.Append(Value.ToString("R", CultureInfo.InvariantCulture)); }
    }

    public class JsonBooleanValue : JsonObject
    {
        public JsonBooleanValue(string name, bool value) : base(name) { Value = value; }
        public bool Value { get; set; }
        // A boxed bool: ToString() gives "True"/"False", as the callers compare.
        public override object GetValue() { return Value; }
        internal override void Write(StringBuilder sb) { sb.Append(Value ? "true" : "false"); }
    }

    public class JsonNullValue : JsonObject
    {
        public JsonNullValue(string name) : base(name) { }
        public override object GetValue() { return null; }
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    public abstract class JsonCollection : JsonObject, IEnumerable<JsonObject>
    {
        protected readonly List<JsonObject> Items = new List<JsonObject>();
        protected JsonCollection(string name, IEnumerable<JsonObject> items) : base(name) { if (items != null) Items.AddRange(items); }
        public int Count { get { return Items.Count; } }
        public JsonObject this[int index] { get { return Items[index]; } }
        public void Add(JsonObject item) { Items.Add(item); }
        // The collection itself (never null; callers only test for null).
        public override object GetValue() { return this; }
        public IEnumerator<JsonObject> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JsonObjectCollection : JsonCollection
    {
        public JsonObjectCollection() : base(null, null) { }
        public JsonObjectCollection(string name) : base(name, null) { }
        // The first member with that name, or null when there is none.
        public JsonObject this[string name] { get { return Items.Find(o => o.Name == name); } }
        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, Items[i].Name ?? "");
                sb.Append(':');
                Items[i].Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JsonArrayCollection : JsonCollection
    {
        public JsonArrayCollection() : base(null, null) { }
        public JsonArrayCollection(string name) : base(name, null) { }
        public JsonArrayCollection(string name, IEnumerable<JsonObject> items) : base(name, items) { }
        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JsonTextParser
    {
        // Null for text that is not JSON (an empty or HTML error body); SubUtil.FailCheckLog treats null as a failure.
        public JsonObject Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, options))
                    return Convert(doc.RootElement, null);
            }
            catch (JsonException) { return null; }
        }

        static JsonObject Convert(JsonElement e, string name)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObjectCollection(name);
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(Convert(p.Value, p.Name));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JsonArrayCollection(name);
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item, null));
                    return arr;
                case JsonValueKind.String: return new JsonStringValue(name, e.GetString());
                case JsonValueKind.Number: return new JsonNumericValue(name, e.GetDouble());
                case JsonValueKind.True: return new JsonBooleanValue(name, true);
                case JsonValueKind.False: return new JsonBooleanValue(name, false);
                default: return new JsonNullValue(name);
            }
        }
    }
}
