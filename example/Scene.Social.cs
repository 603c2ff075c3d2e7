/*
 * Builds the Facebook and Parse objects: the score store and picture cache, the player marker, the
 * social buttons, the friend-icon and leaderboard-row prefabs, and the leaderboard window with its
 * views. ShowSocial then reads them back as text. It hangs objects under MapPanelObj, AAATempO,
 * Player-Obj and StageDescObj, so BuildMap must run first. A view counts as shown only when it is
 * active and left of x 5000. The whole window counts as closed at y -800 or lower. Leaderboard
 * rows come in two shapes, and Rows tells them apart by which labels they have.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static partial class Scene {
	public static GameObject SocialWindow;

	// Facebook and Parse: the score store, the picture cache, the player's name and picture on the map's
	// player marker, the friends' icons among the stage nodes, the social buttons on the map and in the
	// stage description, and the leaderboard window with its row prefabs.
	static partial void BuildSocial() {
		Add<ParseConnection>(Obj("ParseConnection", null));
		Add<UserProfileImageManager>(Obj("UserProfileImageManager", null));

		GameObject temp = MapPanelObj.transform.FindChild("AAATempO").gameObject;
		// BuildMap left Player-Obj empty; the player script, name label and picture texture are
		// added here.
		GameObject playerObj = temp.transform.FindChild("Player-Obj").gameObject;
		FacebookPlayer player = Add<FacebookPlayer>(playerObj);
		player.playerNameLabel = Label(playerObj, "PlayerName-Label", "");
		player.playerTexture = Add<UITexture>(Obj("PlayerPicture-Texture", playerObj));
		// The leaderboard panel gets this object as facebookFriendsPlayerIconObj. ShowSocial reads
		// its children as the friends shown on the map.
		GameObject friendIcons = Obj("FacebookFriends", temp);

		ConnectButton(Map, "FacebookConnect-Button");
		// One FacebookPannelButton class serves the map, the description and the window; each
		// instance carries its own action string.
		SocialButton<FacebookPannelButton>(Map, "Leaderboard-Button", "Friends").action = "Leaderboard";
		SocialButton<FacebookPannelButton>(Map, "Share-Button", "Share").action = "ShareOption";
		SocialButton<AskFriendForLifeButton>(Map, "AskLife-Button", "Ask friends for a life");
		SocialButton<FacebookPannelButton>(StageDescObj, "StageLeaderboard-Button", "Friends' scores").action = "StageLeaderboard";

		GameObject icon = Prefab("FacebookFriendIcon");
		Add<UITexture>(icon);
		Add<FriendIconItemScript>(icon);
		Label(icon, "PlayerName-Label", "");

		// Score row: Rank-Label sits under iconObj, and the name and score labels sit on the row
		// itself.
		GameObject scoreRow = Prefab("FriendScoreItem");
		Add<FriendScoreItemScript>(scoreRow);
		Add<UIDragPanelContents>(scoreRow);
		GameObject scoreIcon = Obj("iconObj", scoreRow);
		Add<UITexture>(scoreIcon);
		Label(scoreIcon, "Rank-Label", "");
		Label(scoreRow, "friendName-Label", "");
		Label(scoreRow, "friendScore-Label", "");

		// No-score row: it has only a name label, placed under iconObj, with no rank or score.
		// Rows relies on that difference.
		GameObject noScoreRow = Prefab("FriendNoScoreItem");
		Add<FriendScoreItemScript>(noScoreRow);
		Add<UIDragPanelContents>(noScoreRow);
		GameObject noScoreIcon = Obj("iconObj", noScoreRow);
		Add<UITexture>(noScoreIcon);
		Label(noScoreIcon, "friendName-Label", "");

		SocialWindow = Obj("FacebookLeaderboard", Root);
		FacebookLeaderboardPannel panel = Add<FacebookLeaderboardPannel>(SocialWindow);
		panel.facebookFriendsPlayerIconObj = friendIcons;
		panel.facebookFriendIconPrefab = icon;
		panel.friendScorePrefab = scoreRow;
		panel.friendNoScorePrefab = noScoreRow;

		panel.facebookLoginObj = Obj("FacebookLogin", SocialWindow);
		Label(panel.facebookLoginObj, "Login-Label", "Connect to Facebook to play with your friends!");
		ConnectButton(panel.facebookLoginObj, "LeaderboardConnect-Button");

		panel.facebookLoadingObj = Obj("FacebookLoading", SocialWindow);
		panel.loadingText = Label(panel.facebookLoadingObj, "Loading-Label", "");

		panel.facebookStageLeaderboardObj = Obj("StageLeaderboard", SocialWindow);
		Label(panel.facebookStageLeaderboardObj, "StageLeaderboard-Label", "Highest stage");
		panel.fStageDraggablePanel = List(panel.facebookStageLeaderboardObj, "StageLeaderboard-List");
		panel.facebookStageLeaderboardUIGrid = Grid(panel.fStageDraggablePanel.gameObject, "StageLeaderboard-Grid");

		panel.facebookStageScoreLeaderboardObj = Obj("ScoreLeaderboard", SocialWindow);
		Label(panel.facebookStageScoreLeaderboardObj, "ScoreLeaderboard-Label", "Stage scores");
		panel.fStageScoreDraggablePanel = List(panel.facebookStageScoreLeaderboardObj, "ScoreLeaderboard-List");
		panel.facebookStageScoreUIGrid = Grid(panel.fStageScoreDraggablePanel.gameObject, "ScoreLeaderboard-Grid");

		panel.inviteRewardObj = Obj("InviteReward", SocialWindow);
		Label(panel.inviteRewardObj, "InviteReward-Label", "Invite friends: 100 coins each, up to 1000 a day!");
		// Invite-Button is built without a Caption. Its text is the separate Invite-Label kept on
		// the panel, which ShowSocial prints.
		panel.inviteRewardButtonScript = SocialButton<InviteRewardButton>(panel.inviteRewardObj, "Invite-Button", null);
		panel.inviteRewardButton = panel.inviteRewardButtonScript.GetComponent<UISprite>();
		panel.inviteRewardButtonLabel = Label(panel.inviteRewardButtonScript.gameObject, "Invite-Label", "Invite");

		panel.shareObj = Obj("FacebookShare", SocialWindow);
		panel.shareTitleLabel = Label(panel.shareObj, "ShareTitle-Label", "");
		panel.shareRewardLabel = Label(panel.shareObj, "ShareReward-Label", "500");
		panel.shareCoinsSprite = Sprite(panel.shareObj, "ShareCoins-Sprite", "coin");
		SocialButton<FacebookPannelButton>(panel.shareObj, "SharePost-Button", "Share").action = "Share";
		// Only the share view starts inactive; the other views are left active here.
		panel.shareObj.SetActive(false);

		SocialButton<FacebookPannelButton>(SocialWindow, "LeaderboardClose-Button", "Close").action = "Close";
	}

	/// <summary>
	/// A null caption skips the Caption label, for buttons that get their own labels afterwards.
	/// </summary>
	static T SocialButton<T>(GameObject parent, string name, string caption) where T : Component {
		GameObject button = Obj(name, parent);
		Add<UISprite>(button).spriteName = "button";
		if(caption != null) {
			Label(button, "Caption", caption);
		}
		return Add<T>(button);
	}

	/// <summary>
	/// A connect button carries a reward label and a coin sprite instead of a caption. It is used
	/// on the map and in the leaderboard's login view.
	/// </summary>
	static void ConnectButton(GameObject parent, string name) {
		FacebookConnectButton connect = SocialButton<FacebookConnectButton>(parent, name, null);
		connect.rewardLabel = Label(connect.gameObject, "ConnectReward-Label", "");
		connect.rewardSprite = Sprite(connect.gameObject, "ConnectReward-Sprite", "coin");
	}

	// A clipped list that scrolls when its rows are dragged.
	static UIDraggablePanel List(GameObject parent, string name) {
		GameObject list = Obj(name, parent);
		// Clips to 480 by 500 around the list's centre. With the grid's 100-high rows, five rows
		// fit at a time.
		Add<UIPanel>(list).clipRange = new Vector4(0, 0, 480, 500);
		UIDraggablePanel drag = Add<UIDraggablePanel>(list);
		// A scale of 0,1,0 lets dragging move the contents only vertically.
		drag.scale = new Vector3(0, 1, 0);
		return drag;
	}

	static UIGrid Grid(GameObject parent, string name) {
		UIGrid grid = Add<UIGrid>(Obj(name, parent));
		// The 480-wide cells match the list's clip width.
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellWidth = 480;
		grid.cellHeight = 100;
		return grid;
	}

	// The player's Facebook name, friends on the map, and the leaderboard window when it is open.
	static partial void ShowSocial(StringBuilder sb) {
		FacebookPlayer player = FacebookPlayer.GetInstance();
		// Nothing is printed for the player while there is no instance or the name is still empty.
		if(player != null && player.PlayerName != "") {
			sb.AppendLine("facebook: " + player.PlayerName + Picture(player.playerTexture));
		}
		GameObject connect = Find("FacebookConnect-Button");
		if(connect != null) {
			// Newlines in the labels are flattened so the connect text stays on one line.
			sb.AppendLine("connect button: " + Labels(connect).Replace("\n", " "));
		}
		Transform temp = MapPanelObj.transform.FindChild("AAATempO");
		Transform icons = temp.FindChild("FacebookFriends");
		// Friends are listed only while the map is active and at least one icon exists.
		if(Map.activeInHierarchy && icons.childCount > 0) {
			sb.Append("friends on map:");
			for(int i = 0; i < icons.childCount; i++) {
				Transform icon = icons.GetChild(i);
				sb.Append("  " + icon.FindChild("PlayerName-Label").GetComponent<UILabel>().text + " at " + StageAt(temp, icon.localPosition)
					+ Picture(icon.GetComponent<UITexture>()));
			}
			sb.AppendLine();
		}
		// Returns with nothing more when the window is missing, inactive, or moved down to y -800
		// or lower.
		if(SocialWindow == null || !SocialWindow.activeInHierarchy || SocialWindow.transform.localPosition.y <= -800) {
			return;
		}
		FacebookLeaderboardPannel panel = SocialWindow.GetComponent<FacebookLeaderboardPannel>();
		// Each view is checked on its own, so more than one line prints if more than one view is
		// shown.
		if(Shown(panel.facebookLoginObj)) {
			sb.AppendLine("leaderboard: " + Labels(panel.facebookLoginObj).Replace("\n", " ") + "  [LeaderboardConnect-Button]");
		}
		if(Shown(panel.facebookLoadingObj)) {
			sb.AppendLine("leaderboard: " + panel.loadingText.text);
		}
		if(Shown(panel.facebookStageLeaderboardObj)) {
			Rows(sb, "leaderboard (highest stage):", panel.facebookStageLeaderboardUIGrid.transform);
		}
		if(Shown(panel.facebookStageScoreLeaderboardObj)) {
			Rows(sb, "leaderboard (stage scores):", panel.facebookStageScoreUIGrid.transform);
		}
		if(Shown(panel.inviteRewardObj)) {
			// A red channel below 1 is read as the invite button's greyed look.
			bool greyed = panel.inviteRewardButton.color.r < 1f;
			sb.AppendLine("invite: [Invite-Button: " + panel.inviteRewardButtonLabel.text + "]" + (greyed ? " (reward in countdown)" : ""));
		}
		if(Shown(panel.shareObj)) {
			// The reward amount is printed only while its label's alpha is above zero.
			sb.AppendLine("share: " + panel.shareTitleLabel.text + (panel.shareRewardLabel.alpha > 0 ? "  reward " + panel.shareRewardLabel.text + " coins" : "")
				+ "  [SharePost-Button]");
		}
		sb.AppendLine("[LeaderboardClose-Button]");
	}

	// A view of the window is shown when it is active and not moved away to 10000,10000.
	static bool Shown(GameObject view) {
		return view.activeInHierarchy && view.transform.localPosition.x < 5000;
	}

	static void Rows(StringBuilder sb, string title, Transform grid) {
		sb.AppendLine(title);
		for(int i = 0; i < grid.childCount; i++) {
			Transform row = grid.GetChild(i);
			Transform iconObj = row.FindChild("iconObj");
			Transform rank = iconObj.FindChild("Rank-Label");
			// The score row has its name on the row and the no-score row under iconObj; ?? falls
			// back to the second place.
			Transform name = row.FindChild("friendName-Label") ?? iconObj.FindChild("friendName-Label");
			Transform score = row.FindChild("friendScore-Label");
			// A row without a rank prints -, and a row without a score prints "(not playing yet)".
			sb.AppendLine("  " + (rank != null ? rank.GetComponent<UILabel>().text + "." : "-") + " " + name.GetComponent<UILabel>().text
				+ (score != null ? "  " + score.GetComponent<UILabel>().text : "  (not playing yet)") + Picture(iconObj.GetComponent<UITexture>()));
		}
	}

	static string Picture(UITexture texture) {
		// Marks a row that already has a loaded picture. A missing texture or mainTexture prints
		// nothing.
		return texture != null && texture.mainTexture != null ? " (picture)" : "";
	}

	// The stage node the icon stands under (82 below it).
	static string StageAt(Transform temp, Vector3 p) {
		for(int i = 0; i < temp.childCount; i++) {
			Transform node = temp.GetChild(i);
			// The match needs the node's exact x and exactly 82 below its y. Stage15 at 80,-725
			// matches an icon at 80,-807, and anything else gives ?. The Stage prefix skips
			// Player-Obj, map-Musk and FacebookFriends.
			if(node.name.StartsWith("Stage") && node.localPosition.x == p.x && node.localPosition.y - 82 == p.y) {
				return node.name;
			}
		}
		return "?";
	}
}
