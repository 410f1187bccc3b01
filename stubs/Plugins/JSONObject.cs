// Stands in for the JSONObject library (a JSON tree with ordered fields) and the Lookup helpers the project added to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	// For an OBJECT the field values in document order, parallel to keys; for an ARRAY the elements.
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public float n;
	public bool b;
	double number;

	JSONObject() { }

	// Text that is empty, "null" or does not parse gives a NULL object.
	public JSONObject(string json)
	{
		object parsed;
		if (json == null || !new TreeParser(json).ParseAll(out parsed)) return;
		JSONObject o = (JSONObject)parsed;
		type = o.type; list = o.list; keys = o.keys; str = o.str; n = o.n; b = o.b; number = o.number;
	}

	// Null when the field is missing or this is not an OBJECT.
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public string print(bool pretty)
	{
		StringBuilder builder = new StringBuilder();
		Print(builder, pretty ? 2 : -1, 0);
		return builder.ToString();
	}

	void Print(StringBuilder builder, int indent, int depth)
	{
		switch (type)
		{
		case Type.STRING: JSON.Quote(str, builder); break;
		case Type.NUMBER: builder.Append(number.ToString("R", CultureInfo.InvariantCulture)); break;
		case Type.BOOL: builder.Append(b ? "true" : "false"); break;
		case Type.NULL: builder.Append("null"); break;
		default:
			builder.Append(type == Type.OBJECT ? '{' : '[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) builder.Append(',');
				if (indent >= 0) builder.Append('\n').Append(' ', indent * (depth + 1));
				if (type == Type.OBJECT) { JSON.Quote(keys[i], builder); builder.Append(indent >= 0 ? ": " : ":"); }
				list[i].Print(builder, indent, depth + 1);
			}
			if (indent >= 0 && list.Count > 0) builder.Append('\n').Append(' ', indent * depth);
			builder.Append(type == Type.OBJECT ? '}' : ']');
			break;
		}
	}

	// The Lookup helpers read one field of obj; a null obj, a missing field or an unusable value gives the default.
	public static string Lookup(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		if (field == null || field.type == Type.NULL) return null;
		if (field.type == Type.STRING) return field.str;
		return field.print(false);
	}

	public static int LookupInt(JSONObject obj, string key)
	{
		return (int)LookupNumber(obj, key);
	}

	public static float LookupFloat(JSONObject obj, string key)
	{
		return (float)LookupNumber(obj, key);
	}

	public static bool LookupBool(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		if (field == null) return false;
		if (field.type == Type.BOOL) return field.b;
		if (field.type == Type.NUMBER) return field.number != 0;
		if (field.type == Type.STRING) return field.str.Equals("true", StringComparison.OrdinalIgnoreCase) || field.str == "1";
		return false;
	}

	// NUMBER as is, BOOL as 1 or 0, a numeric STRING parsed; anything else 0.
	static double LookupNumber(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		if (field == null) return 0;
		if (field.type == Type.NUMBER) return field.number;
		if (field.type == Type.BOOL) return field.b ? 1 : 0;
		double value;
		if (field.type == Type.STRING && double.TryParse(field.str, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
		return 0;
	}

	// Builds JSONObject nodes with the shared JSON parser.
	class TreeParser : JSON.Parser
	{
		public TreeParser(string text) : base(text) { }

		protected override object MakeObject(List<string> keys, List<object> values)
		{
			JSONObject o = new JSONObject { type = Type.OBJECT, keys = keys };
			foreach (object v in values) o.list.Add((JSONObject)v);
			return o;
		}

		protected override object MakeArray(List<object> values)
		{
			JSONObject o = new JSONObject { type = Type.ARRAY };
			foreach (object v in values) o.list.Add((JSONObject)v);
			return o;
		}

		protected override object MakeString(string value) { return new JSONObject { type = Type.STRING, str = value }; }
		protected override object MakeBool(bool value) { return new JSONObject { type = Type.BOOL, b = value }; }
		protected override object MakeNull() { return new JSONObject(); }

		protected override object MakeNumber(string text, bool integral)
		{
			double value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			return new JSONObject { type = Type.NUMBER, number = value, n = (float)value };
		}
	}
}
