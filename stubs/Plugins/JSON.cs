// Stands in for the JSON class bundled with UnityHTTP: objects decode to Hashtable, arrays to ArrayList, integers to int (long when too big), decimals to float.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSON
{
	public static object JsonDecode(string json)
	{
		bool success = true;
		return JsonDecode(json, ref success);
	}

	// A null text gives null and leaves success true; empty or malformed text sets it false.
	public static object JsonDecode(string json, ref bool success)
	{
		success = true;
		if (json == null) return null;
		object value;
		success = new Parser(json).ParseAll(out value);
		return success ? value : null;
	}

	// Gives null for a value that is not a dictionary, list, string, number, bool or null.
	public static string JsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		return Encode(json, builder, -1, 0) ? builder.ToString() : null;
	}

	// Writes value as JSON; indent < 0 writes it compact.
	internal static bool Encode(object value, StringBuilder b, int indent, int depth)
	{
		if (value == null) { b.Append("null"); return true; }
		if (value is string) { Quote((string)value, b); return true; }
		if (value is bool) { b.Append((bool)value ? "true" : "false"); return true; }
		if (value is IDictionary)
		{
			IDictionary table = (IDictionary)value;
			List<object> keys = new List<object>();
			List<object> values = new List<object>();
			foreach (DictionaryEntry e in table) { keys.Add(e.Key.ToString()); values.Add(e.Value); }
			return Container(keys, values, '{', '}', b, indent, depth);
		}
		if (value is IList)
		{
			List<object> values = new List<object>();
			foreach (object o in (IList)value) values.Add(o);
			return Container(null, values, '[', ']', b, indent, depth);
		}
		if (value is float) { b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture)); return true; }
		if (value is double) { b.Append(((double)value).ToString("R", CultureInfo.InvariantCulture)); return true; }
		if (value is int || value is long || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte || value is decimal)
		{
			b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			return true;
		}
		return false;
	}

	internal static bool Container(List<object> keys, List<object> values, char open, char close, StringBuilder b, int indent, int depth)
	{
		b.Append(open);
		for (int i = 0; i < values.Count; i++)
		{
			if (i > 0) b.Append(',');
			if (indent >= 0) b.Append('\n').Append(' ', indent * (depth + 1));
			if (keys != null) { Quote(keys[i].ToString(), b); b.Append(indent >= 0 ? ": " : ":"); }
			if (!Encode(values[i], b, indent, depth + 1)) return false;
		}
		if (indent >= 0 && values.Count > 0) b.Append('\n').Append(' ', indent * depth);
		b.Append(close);
		return true;
	}

	internal static void Quote(string s, StringBuilder b)
	{
		b.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
			case '"': b.Append("\\\""); break;
			case '\\': b.Append("\\\\"); break;
			case '\n': b.Append("\\n"); break;
			case '\r': b.Append("\\r"); break;
			case '\t': b.Append("\\t"); break;
			case '\b': b.Append("\\b"); break;
			case '\f': b.Append("\\f"); break;
			default:
				if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
				else b.Append(c);
				break;
			}
		}
		b.Append('"');
	}

	// Reads one JSON text; the Make* methods decide what each value becomes.
	internal class Parser
	{
		string s;
		int i;

		public Parser(string text) { s = text; }

		public bool ParseAll(out object value)
		{
			value = null;
			if (!Value(out value)) return false;
			Skip();
			// The text must end after the one value, with only whitespace after it, or decoding
			// fails. The library's JSON class stops after the first value and ignores anything
			// that follows it.
			return i == s.Length;
		}

		protected virtual object MakeObject(List<string> keys, List<object> values)
		{
			Hashtable table = new Hashtable();
			for (int k = 0; k < keys.Count; k++) table[keys[k]] = values[k];
			return table;
		}

		protected virtual object MakeArray(List<object> values) { return new ArrayList(values); }
		protected virtual object MakeString(string value) { return value; }
		protected virtual object MakeBool(bool value) { return value; }
		protected virtual object MakeNull() { return null; }

		protected virtual object MakeNumber(string text, bool integral)
		{
			int n;
			long l;
			// This stub gives an integer as an int, or as a long when it is too big for an int,
			// and gives any other number as a float. The library's JSON class parses every number
			// to a double.
			if (integral && int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)) return n;
			if (integral && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		void Skip()
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		bool Word(string w)
		{
			if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
			i += w.Length;
			return true;
		}

		bool Value(out object value)
		{
			value = null;
			Skip();
			if (i >= s.Length) return false;
			char c = s[i];
			if (c == '{') return Object(out value);
			if (c == '[') return Array(out value);
			if (c == '"')
			{
				string str;
				if (!String(out str)) return false;
				value = MakeString(str);
				return true;
			}
			if (Word("true")) { value = MakeBool(true); return true; }
			if (Word("false")) { value = MakeBool(false); return true; }
			if (Word("null")) { value = MakeNull(); return true; }
			return Number(out value);
		}

		bool Object(out object value)
		{
			value = null;
			List<string> keys = new List<string>();
			List<object> values = new List<object>();
			i++;
			Skip();
			if (i < s.Length && s[i] == '}') { i++; value = MakeObject(keys, values); return true; }
			while (true)
			{
				Skip();
				string key;
				object v;
				if (i >= s.Length || s[i] != '"' || !String(out key)) return false;
				Skip();
				if (i >= s.Length || s[i] != ':') return false;
				i++;
				if (!Value(out v)) return false;
				keys.Add(key);
				values.Add(v);
				Skip();
				if (i >= s.Length) return false;
				if (s[i] == ',') { i++; continue; }
				if (s[i] != '}') return false;
				i++;
				value = MakeObject(keys, values);
				return true;
			}
		}

		bool Array(out object value)
		{
			value = null;
			List<object> values = new List<object>();
			i++;
			Skip();
			if (i < s.Length && s[i] == ']') { i++; value = MakeArray(values); return true; }
			while (true)
			{
				object v;
				if (!Value(out v)) return false;
				values.Add(v);
				Skip();
				if (i >= s.Length) return false;
				if (s[i] == ',') { i++; continue; }
				if (s[i] != ']') return false;
				i++;
				value = MakeArray(values);
				return true;
			}
		}

		bool String(out string value)
		{
			value = null;
			StringBuilder b = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"') { value = b.ToString(); return true; }
				if (c != '\\') { b.Append(c); continue; }
				if (i >= s.Length) return false;
				c = s[i++];
				switch (c)
				{
				case 'n': b.Append('\n'); break;
				case 'r': b.Append('\r'); break;
				case 't': b.Append('\t'); break;
				case 'b': b.Append('\b'); break;
				case 'f': b.Append('\f'); break;
				case 'u':
					int code;
					if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) return false;
					b.Append((char)code);
					i += 4;
					break;
				default: b.Append(c); break;
				}
			}
			return false;
		}

		bool Number(out object value)
		{
			value = null;
			int start = i;
			bool integral = true;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0)
			{
				if (s[i] == '.' || s[i] == 'e' || s[i] == 'E') integral = false;
				i++;
			}
			string text = s.Substring(start, i - start);
			double check;
			if (text.Length == 0 || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out check)) return false;
			value = MakeNumber(text, integral);
			return true;
		}
	}
}
