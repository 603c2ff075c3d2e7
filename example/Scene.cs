using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the game's scene in code, as the game's scene and prefabs hold it, and prints what the
/// screen shows. Each area of the game builds its own objects in its own Scene.*.cs file.
/// </summary>
public static partial class Scene {
	public static GameObject Root;
	public static GameObject Engine;
	public static GameObject Map;

	public static void Build() {
		Host.Reset();
		Host.SetScreen(640, 1136);
		BuildCore();
		BuildManagers();
		BuildMap();
		BuildGame();
		BuildPowers();
		BuildWindows();
		BuildSocial();
		BuildServices();
		BuildSkills();
		Host.Frame();
	}

	static partial void BuildManagers();
	static partial void BuildMap();
	static partial void BuildGame();
	static partial void BuildPowers();
	static partial void BuildWindows();
	static partial void BuildSocial();
	static partial void BuildServices();
	static partial void BuildSkills();
	static partial void ShowMap(StringBuilder sb);
	static partial void ShowGame(StringBuilder sb);
	static partial void ShowWindows(StringBuilder sb);
	static partial void ShowSocial(StringBuilder sb);
	static partial void ShowServices(StringBuilder sb);

	// The UI root with its camera, the game screen's "GameEngine" object and the map screen.
	static void BuildCore() {
		Root = new GameObject("UI Root");
		Add<UIRoot>(Root).manualHeight = 960;
		Add<Camera>(Obj("Camera", Root));
		Engine = Obj("GameEngine", Root);
		Obj("Anchor", Engine);
		Map = Obj("MainView", Root);
		Add<MyUIRoot>(Root);
	}

	public static GameObject Obj(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if(parent != null) {
			go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
		}
		return go;
	}

	public static GameObject Prefab(string name) {
		return Host.Prefab(name);
	}

	public static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text) {
		UILabel label = Add<UILabel>(Obj(name, parent));
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName) {
		UISprite sprite = Add<UISprite>(Obj(name, parent));
		sprite.spriteName = spriteName;
		return sprite;
	}

	// The newest active scene object of that name; a trailing "(Clone)" may be left off.
	public static GameObject Find(string name) {
		List<GameObject> all = Host.Objects();
		for(int i = all.Count - 1; i >= 0; i--) {
			GameObject go = all[i];
			if(go != null && go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)")) {
				return go;
			}
		}
		return null;
	}

	public static string Show() {
		StringBuilder sb = new StringBuilder();
		int view = UIManager.GetInstance() != null ? UIManager.GetInstance().CurrentView() : 1;
		sb.AppendLine("view: " + (view == 2 ? "game" : "map"));
		sb.AppendLine("coins: " + UserManager.GetInstance().Corns + "  lives: " + LifeManager.GetInstance().CurrentLives + "/" + LifeManager.GetInstance().MaxLives);
		if(view == 2) {
			ShowGame(sb);
		} else {
			ShowMap(sb);
		}
		ShowWindows(sb);
		ShowSocial(sb);
		ShowServices(sb);
		return sb.ToString();
	}

	// Labels under an object, as "name: text", for the windows' lines.
	public static string Labels(GameObject go) {
		StringBuilder sb = new StringBuilder();
		foreach(UILabel label in go.GetComponentsInChildren<UILabel>()) {
			if(label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text)) {
				sb.Append(sb.Length > 0 ? "  " : "").Append(label.text);
			}
		}
		return sb.ToString();
	}
}
