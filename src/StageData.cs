using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage file (Resources/stages.json): a legend of cell characters, a default entry and one entry per
/// shipped stage. A stage without an entry, or an entry without a key, takes the default's value.
/// The current stage is the one StageManager.ReInitStageData last selected.
/// </summary>
public class StageData {

	private static StageData _instance;

	private Dictionary<string, object> _legend;
	private Dictionary<string, object> _default;
	private Dictionary<string, object> _stages;

	private int _currentStage = 1;
	private int _mineNum;

	public static StageData GetInstance() {
		if(_instance == null) {
			_instance = new StageData();
		}
		return _instance;
	}

	private StageData() {
		TextAsset asset = Resources.Load("stages") as TextAsset;
		Dictionary<string, object> root = MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>;
		_legend = root["legend"] as Dictionary<string, object>;
		_default = root["default"] as Dictionary<string, object>;
		_stages = root["stages"] as Dictionary<string, object>;
	}

	public bool HaveEntry(int stage) {
		return _stages.ContainsKey(stage.ToString());
	}

	public object GetValue(int stage, string key) {
		object entry;
		if(_stages.TryGetValue(stage.ToString(), out entry)) {
			Dictionary<string, object> e = entry as Dictionary<string, object>;
			if(e.ContainsKey(key)) {
				return e[key];
			}
		}
		return _default.ContainsKey(key) ? _default[key] : null;
	}

	public int GetInt(int stage, string key) {
		object v = GetValue(stage, key);
		return v == null ? 0 : System.Convert.ToInt32(v);
	}

	public string GetString(int stage, string key) {
		object v = GetValue(stage, key);
		return v == null ? string.Empty : v.ToString();
	}

	public List<object> GetList(int stage, string key) {
		List<object> v = GetValue(stage, key) as List<object>;
		return v ?? new List<object>();
	}

	/// <summary>
	/// The stage's rows of cell characters, top row first.
	/// </summary>
	public string[] GetGrid(int stage) {
		List<object> rows = GetList(stage, "grid");
		string[] grid = new string[rows.Count];
		for(int i = 0; i < rows.Count; i++) {
			grid[i] = rows[i].ToString();
		}
		return grid;
	}

	/// <summary>
	/// The feature name the legend gives a cell character ("plain" for one it doesn't know).
	/// </summary>
	public string CellName(char c) {
		object name;
		if(_legend.TryGetValue(c.ToString(), out name)) {
			return name.ToString();
		}
		Debug.Log("StageData  unknown cell '" + c + "'");
		return "plain";
	}

	// The score needed for one, two and three stars.
	public int[] GetStarScores(int stage) {
		List<object> s = GetList(stage, "stars");
		int[] scores = new int[3];
		for(int i = 0; i < 3 && i < s.Count; i++) {
			scores[i] = System.Convert.ToInt32(s[i]);
		}
		return scores;
	}

	public void SelectStage(int stage) {
		_currentStage = stage;
		_mineNum = 0;
		foreach(string line in GetGrid(stage)) {
			foreach(char c in line) {
				if(CellName(c) == "whiteMine") {
					_mineNum ++;
				}
			}
		}
	}

	public int GetStageMineNum() {
		return _mineNum;
	}

	public int GetCubeTypeCount() {
		return GetInt(_currentStage, "types");
	}
}
