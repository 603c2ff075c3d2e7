// Stand-in for the Facebook Unity SDK 5.x/6.0 (FB, FBResult, and in namespace Facebook the delegates and HttpMethod):
// a plain stand-in, sign-in and the Graph API are not rebuilt. Accounts, requests, posts and the kept session are rows
// of a JSON file (FBStandIn.AccountsFile), read and written on every call:
// { "accounts": [ { "id": "1001", "first_name": "Ann", "name": "Ann Lee", "installed": true, "friends": ["1002"] } ],
//   "requests": [ { "id": "7_1001", "application": "<app id>", "from": "1002", "to": "1001", "message": "...", "data": "..." } ],
//   "posts": [], "session": { "id": "1001", "access_token": "..." } }
// Answers reach the callbacks on a later frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Facebook;

namespace Facebook {
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public enum HttpMethod { GET, DELETE }
}

// Stand-in only: settings.
public static class FBStandIn {
	public static string AccountsFile = Environment.GetEnvironmentVariable("FB_ACCOUNTS_FILE") ?? "fb-accounts.json";
	public static string Account = Environment.GetEnvironmentVariable("FB_ACCOUNT") ?? "";   // "" = the first account
	public static string AppId = Environment.GetEnvironmentVariable("FB_APP_ID") ?? "YOUR_FACEBOOK_APP_ID";  // application of the requests sent
	/// <summary>
	/// In this stub HideUnity is stored and never called, while the Facebook SDK calls this
	/// delegate when its dialogs hide or show the game.
	/// </summary>
	public static HideUnityDelegate HideUnity;   // kept from FB.Init

	internal static JsonObject Load() {
		var db = JsonNode.Parse(File.ReadAllText(AccountsFile)).AsObject();
		foreach (var k in new[] { "accounts", "requests", "posts" })
			if (!(db[k] is JsonArray)) db[k] = new JsonArray();
		return db;
	}
	internal static void Save(JsonObject db) {
		File.WriteAllText(AccountsFile, db.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
	}
}

public class FBResult {
	internal FBResult(string text, string error) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
	/// <summary>
	/// Texture is always null in this stub, while the SDK fills it when a request, such as a
	/// profile picture, answers with an image.
	/// </summary>
	public UnityEngine.Texture2D Texture { get; private set; }
}

public static class FB {
	static string _user = "", _token = "";
	public static bool IsLoggedIn { get { return _user != ""; } }
	public static string UserId { get { return _user; } }
	public static string AccessToken { get { return _token; } }

	class Fail : Exception { public Fail(string m) : base(m) { } }
	class Field { public string Name; public List<Field> Sub; public int? Limit; }

	// The SDK keeps the session on the device: a login kept in the file is restored when Init completes.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse) {
		// This stub ignores the authResponse argument.
		_user = _token = "";
		FBStandIn.HideUnity = onHideUnity;
		UnityEngine.Host.Later(() => {
			try {
				if (FBStandIn.Load()["session"] is JsonObject s) { _user = (string)s["id"] ?? ""; _token = (string)s["access_token"] ?? ""; }
			} catch (IOException) { }
			onInitComplete?.Invoke();
		});
	}

	public static void Login(string scope, FacebookDelegate callback) {
		// This stub shows no login dialog and ignores the scope; it signs the chosen account in at
		// once. The SDK asks the player to sign in and approve the requested permissions.
		Answer(callback, true, db => {
			var me = FBStandIn.Account == "" ? Accounts(db).FirstOrDefault() : Acc(db, FBStandIn.Account);
			if (me == null) throw new Fail("No account '" + FBStandIn.Account + "' in " + FBStandIn.AccountsFile);
			_user = (string)me["id"];
			_token = Guid.NewGuid().ToString("N");
			me["installed"] = true;
			db["session"] = new JsonObject { ["id"] = _user, ["access_token"] = _token };
			return new JsonObject { ["is_logged_in"] = true, ["user_id"] = _user, ["access_token"] = _token };
		});
	}

	public static void Logout() {
		_user = _token = "";
		try { var db = FBStandIn.Load(); if (db.Remove("session")) FBStandIn.Save(db); } catch (IOException) { }
	}

	// GET "/me", "/<user id>" or "/me/<friends|apprequests>", with ?fields=a,b,friends.limit(n).fields(c,d);
	// DELETE "/<request id>" of a request to or from the player.
	public static void API(string query, HttpMethod method, FacebookDelegate callback) {
		Answer(callback, method == HttpMethod.DELETE, db => {
			Me(db);
			int q = query.IndexOf('?');
			string path = (q < 0 ? query : query.Substring(0, q)).Trim('/'), id = path == "me" ? _user : path;
			string fields = (q < 0 ? "" : query.Substring(q + 1)).Split('&').Where(a => a.StartsWith("fields="))
				.Select(a => Uri.UnescapeDataString(a.Substring(7))).FirstOrDefault();
			if (method == HttpMethod.DELETE) {
				var request = Requests(db).FirstOrDefault(r => (string)r["id"] == id && ((string)r["to"] == _user || (string)r["from"] == _user));
				if (request == null) throw new Fail("Unsupported delete request.");
				Requests(db).Remove(request);
				return new JsonObject { ["success"] = true };
			}
			var node = id.Split('/');
			var user = Acc(db, node[0] == "me" ? _user : node[0]);
			if (user == null || node.Length > 2) throw new Fail("Unsupported get request: " + query);
			var sub = fields == null ? null : Fields(fields);
			return node.Length == 1 ? User(db, user, sub) : Edge(db, user, new Field { Name = node[1], Sub = sub });
		});
	}

	// Sends to the given ids, else to the friends the filter keeps ("app_users", "app_non_users" or all), up to the maximum.
	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients,
			string data, string title, FacebookDelegate callback) {
		// This stub shows no request dialog; it picks the recipients itself from the arguments.
		// With the SDK, the player chooses recipients in a dialog.
		Answer(callback, true, db => {
			var me = Me(db);
			filters = filters ?? "";
			var ids = to != null && to.Length > 0 ? to.Where(i => i != _user && Acc(db, i) != null)
				: me["friends"].AsArray().Select(f => (string)f).Where(i => {
					var a = Acc(db, i);
					bool plays = a != null && (bool?)a["installed"] == true;
					return a != null && (filters.Contains("app_non_users") ? !plays : !filters.Contains("app_users") || plays);
				});
			var picked = ids.Except(excludeIds ?? new string[0]).Distinct().Take(maxRecipients ?? int.MaxValue).ToList();
			if (picked.Count == 0) return new JsonObject { ["cancelled"] = true };
			string requestId = NewId();
			foreach (var i in picked)
				Requests(db).Add(new JsonObject { ["id"] = requestId + "_" + i, ["application"] = FBStandIn.AppId, ["from"] = _user,
					["to"] = i, ["message"] = message, ["data"] = data, ["title"] = title, ["created_time"] = Now() });
			return new JsonObject { ["request"] = requestId, ["to"] = new JsonArray(picked.Select(i => (JsonNode)i).ToArray()) };
		});
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
			string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties,
			FacebookDelegate callback) {
		// This stub writes the post at once without the SDK's feed dialog. It drops picture,
		// caption, media source, actions, reference and properties.
		Answer(callback, true, db => {
			Me(db);
			string target = string.IsNullOrEmpty(toId) ? _user : toId, postId = target + "_" + NewId();
			db["posts"].AsArray().Add(new JsonObject { ["id"] = postId, ["from"] = _user, ["to"] = target, ["link"] = link,
				["name"] = linkName, ["description"] = linkDescription, ["created_time"] = Now() });
			return new JsonObject { ["id"] = postId };
		});
	}

	static void Answer(FacebookDelegate callback, bool writes, Func<JsonObject, JsonNode> work) {
		UnityEngine.Host.Later(() => {
			FBResult result;
			try {
				var db = FBStandIn.Load();
				string text = work(db).ToJsonString();
				if (writes) FBStandIn.Save(db);
				result = new FBResult(text, null);
			} catch (Exception e) when (e is Fail || e is IOException || e is JsonException || e is InvalidOperationException || e is FormatException) {
				result = new FBResult(new JsonObject { ["error"] = new JsonObject { ["message"] = e.Message } }.ToJsonString(), e.Message);
			}
			callback?.Invoke(result);
		});
	}

	static IEnumerable<JsonObject> Accounts(JsonObject db) { return db["accounts"].AsArray().OfType<JsonObject>(); }
	static JsonArray Requests(JsonObject db) { return db["requests"].AsArray(); }
	static JsonObject Acc(JsonObject db, string id) { return Accounts(db).FirstOrDefault(a => (string)a["id"] == id); }
	static JsonObject Me(JsonObject db) {
		if (!IsLoggedIn) throw new Fail("An active access token must be used to query information about the current user.");
		return Acc(db, _user) ?? throw new Fail("The logged-in account " + _user + " is not in " + FBStandIn.AccountsFile);
	}
	static string NewId() { return Random.Shared.NextInt64(100000000000000L, 999999999999999L).ToString(); }
	static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'"); }

	static JsonObject User(JsonObject db, JsonObject a, List<Field> fields) {
		var o = new JsonObject();
		foreach (var f in fields ?? Fields("id,name")) {
			switch (f.Name) {
				case "id": case "first_name": case "name": o[f.Name] = (string)a[f.Name]; break;
				case "installed": if ((bool?)a["installed"] == true) o["installed"] = true; break;   // Graph leaves it out when false
				case "picture": o["picture"] = new JsonObject { ["data"] = new JsonObject {
					["url"] = "https://graph.facebook.com/" + (string)a["id"] + "/picture", ["is_silhouette"] = false } }; break;
				default: o[f.Name] = Edge(db, a, f); break;
			}
		}
		return o;
	}

	static JsonObject Edge(JsonObject db, JsonObject a, Field f) {
		IEnumerable<JsonNode> items;
		if (f.Name == "friends")
			items = (a["friends"] as JsonArray ?? new JsonArray()).Select(i => Acc(db, (string)i)).Where(x => x != null).Select(x => User(db, x, f.Sub));
		else if (f.Name == "apprequests" && (string)a["id"] == _user)
			items = Requests(db).Where(r => (string)r["to"] == _user).Select(r => Request(db, r));
		else throw new Fail("(#100) Tried accessing nonexisting field (" + f.Name + ")");
		return new JsonObject { ["data"] = new JsonArray(items.Take(f.Limit ?? int.MaxValue).ToArray()) };
	}

	static JsonObject Request(JsonObject db, JsonNode r) {
		Func<string, JsonObject> user = k => new JsonObject { ["id"] = (string)r[k], ["name"] = (string)Acc(db, (string)r[k])?["name"] };
		return new JsonObject { ["id"] = (string)r["id"], ["application"] = new JsonObject { ["id"] = (string)r["application"] }, ["from"] = user("from"),
			["to"] = user("to"), ["message"] = (string)r["message"], ["data"] = (string)r["data"], ["created_time"] = (string)r["created_time"] };
	}

	// "a,b.limit(5).fields(c,d)" -> fields with their limit and sub-fields.
	static List<Field> Fields(string s) {
		var list = new List<Field>();
		int depth = 0, start = 0;
		for (int i = 0; i <= s.Length; i++) {
			char c = i < s.Length ? s[i] : ',';
			if (c == '(') depth++;
			else if (c == ')') depth--;
			else if (c == ',' && depth == 0) {
				string[] parts = s.Substring(start, i - start).Trim().Split('.', 2);
				start = i + 1;
				if (parts[0] == "") continue;
				var f = new Field { Name = parts[0] };
				for (string mods = parts.Length > 1 ? parts[1] : ""; mods != "";) {
					int open = mods.IndexOf('('), close = open, d = 0;
					if (open < 0) throw new Fail("Syntax error in fields: " + s);
					do { d += mods[close] == '(' ? 1 : mods[close] == ')' ? -1 : 0; } while (d > 0 && ++close < mods.Length);
					if (d > 0) throw new Fail("Syntax error in fields: " + s);
					string arg = mods.Substring(open + 1, close - open - 1);
					if (mods.StartsWith("fields(")) f.Sub = Fields(arg);
					else if (mods.StartsWith("limit(")) f.Limit = int.Parse(arg);
					mods = mods.Substring(close + 1).TrimStart('.');
				}
				list.Add(f);
			}
		}
		return list;
	}
}
