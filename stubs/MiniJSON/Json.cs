// Stand-in for MiniJSON (JSON helper library): handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Objects -> Dictionary<string, object>, arrays -> List<object>, integers -> long, other numbers -> double; null if invalid.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (var d = JsonDocument.Parse(json)) return Read(d.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var x in e.EnumerateArray()) l.Add(Read(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var s = new MemoryStream();
			using (var w = new Utf8JsonWriter(s, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
			return Encoding.UTF8.GetString(s.ToArray());
		}

		static void Write(Utf8JsonWriter w, object o)
		{
			var t = o is IConvertible ? ((IConvertible)o).GetTypeCode() : TypeCode.Object;
			if (o == null) w.WriteNullValue();
			else if (o is bool) w.WriteBooleanValue((bool)o);
			else if (t == TypeCode.Single || t == TypeCode.Double) w.WriteNumberValue(Convert.ToDouble(o));
			else if (t >= TypeCode.SByte && t <= TypeCode.Decimal) w.WriteNumberValue(Convert.ToDecimal(o));
			else if (o is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry e in (IDictionary)o) { w.WritePropertyName(e.Key.ToString()); Write(w, e.Value); }
				w.WriteEndObject();
			}
			else if (o is IEnumerable && !(o is string))
			{
				w.WriteStartArray();
				foreach (var x in (IEnumerable)o) Write(w, x);
				w.WriteEndArray();
			}
			else w.WriteStringValue(o.ToString());
		}
	}
}
