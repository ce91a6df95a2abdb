// Stand-in for the JSONObject library for Unity (global class JSONObject): a JSON value that parses text
// through System.Text.Json, is built up with AddField/Add, and prints back to JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// An OBJECT keeps its keys in order in keys and its values at the same places in list; an ARRAY keeps
/// its values in list. Both indexers return null for a missing entry. A number prints back as it was
/// read (or as the int, long or float it was given), so 5 prints as 5.
/// </summary>
public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public float n;

    string text;
    string number;
    bool flag;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY) list = new List<JSONObject>();
        if (t == Type.OBJECT) keys = new List<string>();
    }

    /// <summary>
    /// Text that is not JSON gives a NULL object. maxDepth, when positive, caps the nesting depth.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(str)) return;
        JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = !strict,
            CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip
        };
        // storeExcessLevels is ignored in this stub. Text nested deeper than maxDepth makes
        // JsonDocument.Parse throw, so the whole value becomes NULL. The library can instead keep
        // those deeper levels as baked text when storeExcessLevels is set.
        if (maxDepth > 0) options.MaxDepth = maxDepth;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(str, options))
            {
                Load(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list = null;
            keys = null;
        }
    }

    static JSONObject From(JsonElement element)
    {
        JSONObject o = new JSONObject();
        o.Load(element);
        return o;
    }

    void Load(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(From(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement item in element.EnumerateArray()) list.Add(From(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                text = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                number = element.GetRawText();
                double value;
                n = double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (float)value : 0f;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                flag = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (list == null || index < 0 || index >= list.Count) return null;
            return list[index];
        }
        set
        {
            if (list == null || index < 0) throw new ArgumentOutOfRangeException("index");
            if (type == Type.ARRAY && index == list.Count) list.Add(value);
            else list[index] = value;
        }
    }

    public JSONObject this[string index]
    {
        get
        {
            if (type != Type.OBJECT || keys == null) return null;
            int at = keys.IndexOf(index);
            return at < 0 ? null : list[at];
        }
        set
        {
            int at = type == Type.OBJECT && keys != null ? keys.IndexOf(index) : -1;
            if (at >= 0) list[at] = value;
            else AddField(index, value);
        }
    }

    public void Add(int val)
    {
        Append(Number(val.ToString(CultureInfo.InvariantCulture), val));
    }

    public void Add(JSONObject obj)
    {
        // In this stub a null argument is appended as a NULL value, while the library's Add skips
        // a null. On an OBJECT this stub adds the item with its index as key, while the library
        // turns the object into an ARRAY.
        Append(obj ?? new JSONObject());
    }

    public void AddField(string name, bool val)
    {
        AddField(name, new JSONObject { type = Type.BOOL, flag = val });
    }

    public void AddField(string name, float val)
    {
        AddField(name, Number(FloatText(val), val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, Number(val.ToString(CultureInfo.InvariantCulture), val));
    }

    public void AddField(string name, long val)
    {
        AddField(name, Number(val.ToString(CultureInfo.InvariantCulture), val));
    }

    public void AddField(string name, string val)
    {
        AddField(name, val == null ? new JSONObject() : new JSONObject { type = Type.STRING, text = val });
    }

    public void AddField(string name, JSONObject obj)
    {
        // When this stub turns a non-OBJECT into an OBJECT, it drops any array items; the library
        // keeps them under the keys "0", "1" and so on. A null obj is stored here as NULL, while
        // the library's AddField ignores it.
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    void Append(JSONObject obj)
    {
        if (type != Type.ARRAY && type != Type.OBJECT)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        if (type == Type.OBJECT) keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
        list.Add(obj);
    }

    static JSONObject Number(string text, float value)
    {
        return new JSONObject { type = Type.NUMBER, number = text, n = value };
    }

    static string FloatText(float value)
    {
        if (float.IsNaN(value) || float.IsInfinity(value)) return "null";
        return value.ToString("R", CultureInfo.InvariantCulture);
    }

    public string Print(bool pretty = false)
    {
        StringBuilder builder = new StringBuilder();
        Write(builder, pretty, 0);
        return builder.ToString();
    }

    public override string ToString()
    {
        return Print();
    }

    public static implicit operator bool(JSONObject o)
    {
        return !ReferenceEquals(o, null);
    }

    void Write(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                Quote(builder, text);
                break;
            case Type.NUMBER:
                builder.Append(number ?? FloatText(n));
                break;
            case Type.BOOL:
                builder.Append(flag ? "true" : "false");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObject = type == Type.OBJECT;
                builder.Append(isObject ? '{' : '[');
                int count = list == null ? 0 : list.Count;
                for (int i = 0; i < count; i++)
                {
                    if (i > 0) builder.Append(',');
                    if (pretty) Indent(builder, depth + 1);
                    if (isObject)
                    {
                        Quote(builder, keys[i]);
                        builder.Append(pretty ? " : " : ":");
                    }
                    if (list[i] == null) builder.Append("null");
                    else list[i].Write(builder, pretty, depth + 1);
                }
                if (pretty && count > 0) Indent(builder, depth);
                builder.Append(isObject ? '}' : ']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    static void Indent(StringBuilder builder, int depth)
    {
        builder.Append('\n');
        builder.Append('\t', depth);
    }

    static void Quote(StringBuilder builder, string value)
    {
        builder.Append('"');
        foreach (char c in value ?? string.Empty)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                default:
                    if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else builder.Append(c);
                    break;
            }
        }
        builder.Append('"');
    }
}
