using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Points the stand-ins at a save folder: PlayerPrefs, the Facebook accounts and the Parse rows live
/// there (the last two copied from data/ the first time), and friends' pictures are served from data/pictures.
/// </summary>
public static class Settings {
	public static void Apply(string saveDir) {
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		Directory.CreateDirectory(saveDir);
		Host.PlayerPrefsFile = Path.Combine(saveDir, "playerprefs.json");
		FBStandIn.AccountsFile = Keep(data, saveDir, "fb-accounts.json");
		ParseStandIn.DataFile = Keep(data, saveDir, "parse-data.json");
		Host.UrlFolders["https://graph.facebook.com/"] = Path.Combine(data, "pictures");
	}

	static string Keep(string data, string saveDir, string file) {
		string path = Path.Combine(saveDir, file);
		if(!File.Exists(path)) {
			File.Copy(Path.Combine(data, file), path);
		}
		return path;
	}
}
