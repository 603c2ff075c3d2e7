// Stand-in for the Parse Unity SDK (namespace Parse: ParseObject, ParseQuery<T>): a plain stand-in, the cloud is not
// rebuilt. Rows are kept in a JSON file (ParseStandIn.DataFile), one array per class:
// { "JQSScore": [ { "objectId": "aB3dE5fG7h", "facebookId": "1001", "level1": 1200, ... } ] }
// Tasks run on worker threads, as the SDK's do; numbers come back as long or double, as in the SDK.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

// Stand-in only: settings.
public static class ParseStandIn {
	public static string DataFile = Environment.GetEnvironmentVariable("PARSE_DATA_FILE") ?? "parse-data.json";
	static readonly object Gate = new object();

	// Reads the file, lets work change it, writes it back when asked; one caller at a time.
	internal static T Use<T>(Func<JsonObject, T> work, bool write) {
		lock (Gate) {
			var db = File.Exists(DataFile) ? JsonNode.Parse(File.ReadAllText(DataFile)).AsObject() : new JsonObject();
			T result = work(db);
			if (write) File.WriteAllText(DataFile, db.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			return result;
		}
	}
}

namespace Parse {
	public class ParseObject {
		static readonly string[] Own = { "objectId", "createdAt", "updatedAt" };
		readonly string _class;
		readonly Dictionary<string, object> _data = new Dictionary<string, object>();

		public ParseObject(string className) { _class = className; }

		public string ObjectId { get; set; }
		public object this[string key] { get { return _data[key]; } set { _data[key] = value; } }
		public bool ContainsKey(string key) { return _data.ContainsKey(key); }

		public T Get<T>(string key) {
			object v = _data[key];
			return v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

		// Inserts a row with a new ObjectId, or updates the row whose ObjectId is set (faults when there is none).
		public Task SaveAsync() {
			return Task.Run(() => ParseStandIn.Use(db => {
				var rows = db[_class] as JsonArray;
				if (rows == null) db[_class] = rows = new JsonArray();
				string now = DateTime.UtcNow.ToString("o");
				JsonObject row;
				if (string.IsNullOrEmpty(ObjectId)) {
					row = new JsonObject { ["objectId"] = NewId(), ["createdAt"] = now };
					rows.Add(row);
				} else {
					row = rows.OfType<JsonObject>().FirstOrDefault(r => (string)r["objectId"] == ObjectId);
					if (row == null) throw new InvalidOperationException("Object not found for update: " + _class + " " + ObjectId);
				}
				foreach (var p in _data) row[p.Key] = JsonSerializer.SerializeToNode(p.Value);
				row["updatedAt"] = now;
				ObjectId = (string)row["objectId"];
				return true;
			}, true));
		}

		internal static ParseObject FromRow(string className, JsonObject row) {
			var o = new ParseObject(className) { ObjectId = (string)row["objectId"] };
			foreach (var p in row)
				if (!Own.Contains(p.Key)) o._data[p.Key] = Value(p.Value);
			return o;
		}

		static object Value(JsonNode n) {
			if (n == null) return null;
			var e = n.GetValue<JsonElement>();
			switch (e.ValueKind) {
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return e.GetString();
			}
		}

		static string NewId() {
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			return new string(Enumerable.Range(0, 10).Select(i => chars[Random.Shared.Next(chars.Length)]).ToArray());
		}
	}

	// Queries are immutable: each Where/Limit gives a new query. Without Limit at most 100 rows come back, as in Parse.
	public class ParseQuery<T> where T : ParseObject {
		readonly string _class;
		readonly List<Func<ParseObject, bool>> _where;
		readonly int _limit;

		internal ParseQuery(string className) : this(className, new List<Func<ParseObject, bool>>(), 100) { }
		ParseQuery(string className, List<Func<ParseObject, bool>> where, int limit) { _class = className; _where = where; _limit = limit; }

		ParseQuery<T> Where(Func<ParseObject, bool> test) { return new ParseQuery<T>(_class, new List<Func<ParseObject, bool>>(_where) { test }, _limit); }

		public ParseQuery<T> WhereEqualTo(string key, object value) { return Where(o => o.ContainsKey(key) && Same(o[key], value)); }
		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values) {
			var list = values.Cast<object>().ToList();
			return Where(o => o.ContainsKey(key) && list.Any(v => Same(o[key], v)));
		}
		public ParseQuery<T> Limit(int count) { return new ParseQuery<T>(_class, _where, count); }

		public Task<IEnumerable<T>> FindAsync() { return Task.Run(() => Find(_limit)); }
		public Task<T> FirstAsync() {
			return Task.Run(() => {
				var first = Find(1).FirstOrDefault();
				if (first == null) throw new InvalidOperationException("No results matched the query.");
				return first;
			});
		}

		IEnumerable<T> Find(int limit) {
			return ParseStandIn.Use(db => (db[_class] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
				.Select(r => ParseObject.FromRow(_class, r)).Where(o => _where.All(w => w(o))).Take(limit).Cast<T>().ToList(), false);
		}

		static bool Same(object a, object b) {
			return IsNumber(a) && IsNumber(b) ? Convert.ToDouble(a) == Convert.ToDouble(b) : Equals(a, b);
		}
		static bool IsNumber(object v) { return v is int || v is long || v is double || v is float; }
	}
}
