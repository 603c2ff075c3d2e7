/*
 * Builds the stage map: 110 stage nodes along a snaking path, 20 fog clouds, the stage description
 * popup, and the UIManager that holds both screens. ShowMap later finds the same objects again by
 * name and writes the map state as text. BuildMap's names and counts therefore have to match
 * ShowMap's loops, which also assume 110 stages and 20 clouds. MapPanelObj and StageDescObj stay
 * as statics for BuildSocial, which hangs its own objects under them.
 */
using System.Text;
using UnityEngine;

public static partial class Scene {
	public static GameObject MapPanelObj;
	public static GameObject StageDescObj;

	// The map screen: the map panel with its stage nodes and fog clouds, the stage description popup,
	// and the screen switcher.
	static partial void BuildMap() {
		Add<MainView>(Map);

		MapPanelObj = Obj("MapPanel", Map);
		Add<UIPanel>(MapPanelObj);
		// AAATempO holds the nodes, the player marker and the cloud group. ShowMap and BuildSocial
		// look it up by this name.
		GameObject temp = Obj("AAATempO", MapPanelObj);
		// The path snakes up and down in columns of ten stages, left to right.
		for(int i = 1; i <= 110; i++) {
			GameObject node = Obj("Stage" + i, temp);
			// col is the group of ten and step the place inside it, and odd columns count
			// downwards. Stage 15 gives col 1 and step 4, flipped to 5, so x = -150 + 230 = 80 and
			// y = -1600 + 875 = -725. Stage 10 ends column 0 at y -25, and stage 11 starts column
			// 1 at that same height.
			int col = (i - 1) / 10, step = (i - 1) % 10;
			if(col % 2 == 1) {
				step = 9 - step;
			}
			node.transform.localPosition = new Vector3(-150 + col * 230, -1600 + step * 175, 0);
			StageClickScript click = Add<StageClickScript>(node);
			click.stage = i;
			click.stageSprite = Add<UISprite>(node);
			// Every node starts with the stageLocked sprite and an empty number label.
			click.stageSprite.spriteName = "stageLocked";
			click.stageLabel = Label(node, "Num-Label", "");
		}
		Obj("Player-Obj", temp);
		GameObject musk = Obj("map-Musk", temp);
		// ShowMap reports the clouds out of 20, so this count and that text must change together.
		for(int i = 1; i <= 20; i++) {
			Sprite(musk, "muskCloud" + i, "cloud");
		}
		MapPanel map = Add<MapPanel>(MapPanelObj);
		map.contentWrapperObj = Obj("contentWrapper", MapPanelObj);

		StageDescObj = Obj("StageDesc", Map);
		Add<StageDescBlankClick>(Sprite(StageDescObj, "StageDesc-Blank", "blank").gameObject);
		StageDescPanel desc = Add<StageDescPanel>(StageDescObj);
		desc.stageLabel = Label(StageDescObj, "Stage-Label", "");
		desc.modeLabel = Label(StageDescObj, "Mode-Label", "");
		desc.movesLabel = Label(StageDescObj, "Moves-Label", "");
		GameObject targetObj = Obj("StageTarget", StageDescObj);
		StageTargetObj target = Add<StageTargetObj>(targetObj);
		target.targetSprites = new UISprite[4];
		target.targetLabels = new UILabel[4];
		for(int i = 0; i < 4; i++) {
			target.targetSprites[i] = Sprite(targetObj, "Target" + (i + 1), "");
			target.targetLabels[i] = Label(target.targetSprites[i].gameObject, "Count-Label", "");
		}
		Add<StageDescPlayButton>(Sprite(StageDescObj, "Play-Button", "playButton").gameObject);
		// MainView gets the description popup through stageViewObj. The popup starts hidden.
		Map.GetComponent<MainView>().stageViewObj = StageDescObj;
		StageDescObj.SetActive(false);

		UIManager ui = Add<UIManager>(Obj("UIManager", Root));
		ui.mapView = Map;
		ui.gameView = Engine;
	}

	// The map: the stage it is centred on, the nodes near it, the clouds left and the description if open.
	static partial void ShowMap(StringBuilder sb) {
		// The centre is the node nearest the panel's clipRange centre by squared distance. Because
		// the test is strict, a tie keeps the lower stage. A clip centre at 80,-700 picks Stage15
		// at 80,-725, at a distance of 625.
		Transform temp = MapPanelObj.transform.FindChild("AAATempO");
		UIPanel panel = MapPanelObj.GetComponent<UIPanel>();
		int centre = 1;
		float best = float.MaxValue;
		for(int i = 1; i <= 110; i++) {
			Vector3 p = temp.FindChild("Stage" + i).localPosition;
			float d = (p.x - panel.clipRange.x) * (p.x - panel.clipRange.x) + (p.y - panel.clipRange.y) * (p.y - panel.clipRange.y);
			if(d < best) {
				best = d;
				centre = i;
			}
		}
		int clouds = 0;
		foreach(UISprite cloud in temp.FindChild("map-Musk").GetComponentsInChildren<UISprite>()) {
			// A cloud counts while its alpha is above zero, so fully faded clouds drop out of the
			// count.
			if(cloud.alpha > 0) {
				clouds++;
			}
		}
		sb.AppendLine("map: centred on Stage" + centre + "  highest stage " + StageManager.HighestStage + "  clouds " + clouds + "/20");
		sb.Append("stages:");
		// Prints up to seven nodes around the centre, clamped to 1..110. A centre of 2 lists
		// Stage1 to Stage5, and a centre of 110 lists Stage107 to Stage110.
		for(int i = System.Math.Max(1, centre - 3); i <= System.Math.Min(110, centre + 3); i++) {
			StageClickScript s = temp.FindChild("Stage" + i).GetComponent<StageClickScript>();
			// Stars take precedence over Unlocked: a cleared stage shows its star count, and an
			// open stage not yet cleared shows open.
			string status = s.Stars > 0 ? "cleared " + s.Stars + "*" : s.Unlocked ? "open" : "locked";
			sb.Append("  Stage" + i + " " + status);
		}
		sb.AppendLine();
		if(MainView.GetInstance().IsStageViewShow()) {
			StageDescPanel desc = StageDescObj.GetComponent<StageDescPanel>();
			sb.Append("description: " + desc.stageLabel.text + "  " + desc.modeLabel.text + "  " + desc.movesLabel.text + "  targets:");
			StageTargetObj target = StageDescObj.GetComponentInChildren<StageTargetObj>();
			for(int i = 0; i < target.targetSprites.Length; i++) {
				// Only active target sprites are printed, so unused slots of the four stay out.
				if(target.targetSprites[i].gameObject.activeSelf) {
					sb.Append(" " + target.targetSprites[i].spriteName + " " + target.targetLabels[i].text);
				}
			}
			sb.AppendLine("  [Play-Button] [StageDesc-Blank]");
		}
	}
}
