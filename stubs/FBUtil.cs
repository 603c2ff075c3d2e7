// Stand-in for FBUtil, the helper from the Facebook SDK's samples: a plain stand-in that reads the player's profile and
// friends out of the JSON answer to a "/me?fields=id,first_name,friends..." query.
using System.Collections.Generic;

public static class FBUtil {
	// The top-level string fields of the answer ("id", "first_name", ...).
	public static Dictionary<string, string> DeserializeJSONProfile(string response) {
		var profile = new Dictionary<string, string>();
		var answer = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		if (answer != null)
			foreach (var p in answer)
				if (p.Value is string) profile[p.Key] = (string)p.Value;
		return profile;
	}

	// The "friends.data" list, each friend a Dictionary<string, object>; empty when the answer has no friends.
	public static List<object> DeserializeJSONFriends(string response) {
		var answer = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		object friends, data;
		if (answer != null && answer.TryGetValue("friends", out friends) && friends is Dictionary<string, object>
				&& ((Dictionary<string, object>)friends).TryGetValue("data", out data) && data is List<object>)
			return (List<object>)data;
		return new List<object>();
	}
}
