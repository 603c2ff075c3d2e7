using UnityEngine;

/// <summary>
/// A leaderboard row: the friend's picture goes on the UITexture of its "iconObj", as a map icon's does.
/// </summary>
public class FriendScoreItemScript : FriendIconItemScript {
	protected override UITexture Icon(){
		return transform.FindChild("iconObj").GetComponent(typeof(UITexture)) as UITexture;
	}
}
