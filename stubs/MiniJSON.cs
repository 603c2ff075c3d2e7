// Stand-in for MiniJSON (the small public-domain JSON helper shipped with the Facebook SDK): a small working
// replacement on System.Text.Json, not the library. Objects -> Dictionary<string,object>, arrays -> List<object>,
// integers -> long, reals -> double, strings, bool, null; invalid JSON -> null. Serialize turns them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement i in e.EnumerateArray()) l.Add(ToObject(i));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long n;
					// Unlike MiniJSON, which reads any number without a '.' as a long, this stub
					// turns a number with an exponent, such as 1e5, into a double.
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj) {
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, object v) {
			if (v == null) { w.WriteNullValue(); return; }
			switch (v) {
				case string s: w.WriteStringValue(s); return;
				case char c: w.WriteStringValue(c.ToString()); return;
				case bool b: w.WriteBooleanValue(b); return;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry kv in dict) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
					w.WriteEndObject();
					return;
				case IList list:
					w.WriteStartArray();
					foreach (object i in list) Write(w, i);
					w.WriteEndArray();
					return;
				case float f when float.IsFinite(f): w.WriteNumberValue(f); return;
				case double dbl when double.IsFinite(dbl): w.WriteNumberValue(dbl); return;
				case decimal m: w.WriteNumberValue(m); return;
				case ulong ul: w.WriteNumberValue(ul); return;
				case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(Convert.ToInt64(v)); return;
				default: w.WriteStringValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return;
			}
		}
	}
}
