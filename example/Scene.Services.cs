/*
 * Creates the top-level ad, billing and skill objects, fills the skill manager's seven effect
 * prefabs, and writes one line on the ad banner's state.
 */
using System.Text;
using UnityEngine;

public static partial class Scene {
	// Ads, billing and the skill queue, each on its own object as the game's scene holds them.
	static partial void BuildServices() {
		// Each service object is built with a null parent rather than under Root.
		Add<AdBannerManager>(Obj("AdBannerManager", null));
		Add<AdVideoManager>(Obj("AdVideoManager", null));
		GameObject iab = Obj("GoogleIABManager", null);
		Add<MyGoogleIABEventListener>(iab);
		Add<GoogleIABInit>(iab);
	}

	static partial void BuildSkills() {
		SkillManager skills = Add<SkillManager>(Obj("SkillManager", null));
		skills.skillEffectFirePrefab = Prefab("SkillEffectFire");
		skills.skillEffectWaterPrefab = Prefab("SkillEffectWater");
		skills.skillEffectWoodPrefab = Prefab("SkillEffectWood");
		skills.skillEffectStonePrefab = Prefab("SkillEffectStone");
		skills.skillEffectMetalPrefab = Prefab("SkillEffectMetal");
		skills.skillEffectBlackPrefab = Prefab("SkillEffectBlack");
		skills.skillEffectWhitePrefab = Prefab("SkillEffectWhite");
	}

	static partial void ShowServices(StringBuilder sb) {
		// The list of shown ads is added, joined with commas, only when it has entries.
		sb.AppendLine("ads: banner " + (AdsStandIn.BannerVisible ? "shown" : "hidden") + (AdsStandIn.Shown.Count > 0 ? "  shown so far: " + string.Join(", ", AdsStandIn.Shown) : ""));
	}
}
