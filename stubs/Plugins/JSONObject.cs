// Stand-in for JSONObject: a JSON tree (type, keys, list, str) parsed by System.Text.Json and printed compactly.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public ArrayList keys = new ArrayList();
	public ArrayList list = new ArrayList();
	public string str;

	// The JSON text of a NUMBER or BOOL.
	string literal;

	public JSONObject()
	{
		type = Type.OBJECT;
	}

	public JSONObject(Type t)
	{
		type = t;
	}

	// Text that is not JSON gives a NULL node.
	public JSONObject(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				Fill(doc.RootElement);
		}
		catch (JsonException)
		{
		}
		catch (ArgumentException)
		{
		}
	}

	static JSONObject Literal(Type t, string text)
	{
		JSONObject node = new JSONObject(t);
		node.literal = text;
		return node;
	}

	void Fill(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(FromElement(p.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(FromElement(item));
				// An empty array reads as one empty object, so callers see a list, not a dictionary.
				if (list.Count == 0)
					list.Add(new JSONObject(Type.OBJECT));
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			// Numbers and bools keep only their raw text, which is printed back as is; the
			// plug-in's JSONObject also exposes them as its fields n and b, which this stub lacks.
			case JsonValueKind.Number:
				type = Type.NUMBER;
				literal = e.GetRawText();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				literal = e.GetRawText();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	static JSONObject FromElement(JsonElement e)
	{
		JSONObject node = new JSONObject(Type.NULL);
		node.Fill(e);
		return node;
	}

	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return i < 0 ? null : (JSONObject)list[i];
	}

	public void AddField(string name, string val)
	{
		JSONObject node = new JSONObject(Type.STRING);
		node.str = val;
		type = Type.OBJECT;
		keys.Add(name);
		list.Add(node);
	}

	// Appends a number to an array.
	public void AddField(int val)
	{
		Add(Literal(Type.NUMBER, val.ToString(CultureInfo.InvariantCulture)));
	}

	public void Add(JSONObject obj)
	{
		if (type == Type.NULL)
			type = Type.ARRAY;
		list.Add(obj);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING:
				Quote(sb, str);
				break;
			case Type.NUMBER:
			case Type.BOOL:
				sb.Append(literal);
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					Quote(sb, keys[i].ToString());
					sb.Append(':');
					((JSONObject)list[i]).Print(sb);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					((JSONObject)list[i]).Print(sb);
				}
				sb.Append(']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		if (s == null)
		{
			sb.Append("null");
			return;
		}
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
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
