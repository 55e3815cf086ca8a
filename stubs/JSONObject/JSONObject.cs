// Replacement for the Unity "JSONObject" library: a JSON tree (object, array, string, number,
// bool, null) parsed and written with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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

    private Type type;

    /// <summary>
    /// Object: the field names, in the same order as list.
    /// </summary>
    private readonly List<string> keys = new List<string>();

    /// <summary>
    /// Object: the field values in key order. Array: the elements.
    /// </summary>
    public List<JSONObject> list = new List<JSONObject>();

    /// <summary>
    /// The value of a STRING, else null.
    /// </summary>
    public string str;

    /// <summary>
    /// The value of a NUMBER, else 0.
    /// </summary>
    public float n;

    private bool b;

    public JSONObject(Type t)
    {
        this.type = t;
    }

    /// <summary>
    /// Parses JSON text. Date-like strings stay strings. Text that is not JSON throws a
    /// JsonReaderException.
    /// </summary>
    public JSONObject(string text)
    {
        JToken token;
        using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
        {
            reader.DateParseHandling = DateParseHandling.None;
            token = JToken.ReadFrom(reader);
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    throw new JsonReaderException("Additional text after the JSON value.");
                }
            }
        }
        this.SetFrom(token);
    }

    private JSONObject(JToken token)
    {
        this.SetFrom(token);
    }

    private void SetFrom(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                this.type = Type.OBJECT;
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    this.keys.Add(property.Name);
                    this.list.Add(new JSONObject(property.Value));
                }
                break;
            case JTokenType.Array:
                this.type = Type.ARRAY;
                foreach (JToken element in (JArray)token)
                {
                    this.list.Add(new JSONObject(element));
                }
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                this.type = Type.NUMBER;
                this.n = (float)token;
                break;
            case JTokenType.Boolean:
                this.type = Type.BOOL;
                this.b = (bool)token;
                break;
            case JTokenType.Null:
            case JTokenType.Undefined:
                this.type = Type.NULL;
                break;
            default:
                this.type = Type.STRING;
                this.str = (string)token;
                break;
        }
    }

    public void AddField(string name, string value)
    {
        JSONObject field = new JSONObject(value == null ? Type.NULL : Type.STRING);
        field.str = value;
        this.AddField(name, field);
    }

    public void AddField(string name, int value)
    {
        JSONObject field = new JSONObject(Type.NUMBER);
        field.n = value;
        this.AddField(name, field);
    }

    /// <summary>
    /// Adds the object itself, not a copy, so later changes to it show in this object.
    /// </summary>
    public void AddField(string name, JSONObject value)
    {
        if (this.type != Type.OBJECT)
        {
            throw new InvalidOperationException("AddField needs an OBJECT, this is " + this.type);
        }
        this.keys.Add(name);
        this.list.Add(value ?? new JSONObject(Type.NULL));
    }

    /// <summary>
    /// Appends an element to an ARRAY (by reference).
    /// </summary>
    public void Add(JSONObject element)
    {
        if (this.type != Type.ARRAY)
        {
            throw new InvalidOperationException("Add needs an ARRAY, this is " + this.type);
        }
        this.list.Add(element ?? new JSONObject(Type.NULL));
    }

    /// <summary>
    /// The value of the first field with that name, or null when there is none.
    /// </summary>
    public JSONObject GetField(string name)
    {
        if (this.type != Type.OBJECT)
        {
            return null;
        }
        int index = this.keys.IndexOf(name);
        return index < 0 ? null : this.list[index];
    }

    public override string ToString()
    {
        return this.ToString(false);
    }

    public string ToString(bool pretty)
    {
        using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
        {
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = pretty ? Formatting.Indented : Formatting.None;
                this.Write(writer);
            }
            return text.ToString();
        }
    }

    private void Write(JsonTextWriter writer)
    {
        switch (this.type)
        {
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int i = 0; i < this.list.Count; i++)
                {
                    writer.WritePropertyName(this.keys[i]);
                    this.list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject element in this.list)
                {
                    element.Write(writer);
                }
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteValue(this.str);
                break;
            case Type.NUMBER:
                // Whole numbers are written without a fraction (5, not 5.0).
                if (this.n == Math.Floor(this.n) && Math.Abs(this.n) < 1e15f)
                {
                    writer.WriteValue((long)this.n);
                }
                else if (float.IsNaN(this.n) || float.IsInfinity(this.n))
                {
                    writer.WriteNull();
                }
                else
                {
                    writer.WriteRawValue(this.n.ToString("R", CultureInfo.InvariantCulture));
                }
                break;
            case Type.BOOL:
                writer.WriteValue(this.b);
                break;
            default:
                writer.WriteNull();
                break;
        }
    }
}
