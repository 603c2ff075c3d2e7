/*
 * Adds the prop bar under the board and the bullet, power and effect prefabs that the banner,
 * engine and cube prefab spawn. It reads Engine's Anchor child, the GameEngine on Engine and the
 * GameCube on CubePrefab, so BuildGame has to run first. BulletPrefab adds a script and an
 * optional root sprite, while SpritePrefab adds only a sprite.
 */
using UnityEngine;

public static partial class Scene {
	// The prop bar under the board, the power and special-cube prefabs and the cube prefab's fields for them.
	static partial void BuildPowers() {
		GameObject anchor = Engine.transform.FindChild("Anchor").gameObject;
		GameObject bar = Obj("GameBottomViewBanner", anchor);
		bar.transform.localPosition = new Vector3(0, -440, 0);
		GameBottomViewBanner banner = Add<GameBottomViewBanner>(bar);
		// Prop ids 1, 2 and 3 sit at x -160, 0 and 160 on the bar, which is 440 below the anchor.
		banner.prop1Script = PropButton(bar, "Prop1-Button", "propChui", 1, -160);
		banner.prop2Script = PropButton(bar, "Prop2-Button", "propTime", 2, 0);
		banner.prop3Script = PropButton(bar, "Prop3-Button", "propBomb", 3, 160);
		banner.chuiPropBulletPrefab = BulletPrefab<ChuiPropBulletScript>("chuiPropBullet", "propChui");
		banner.bombPropBulletPrefab = BulletPrefab<BombPropBulletScript>("bombPropBullet", "propBomb");
		banner.timePropBulletPrefab = BulletPrefab<TimePropBulletScript>("timePropBullet", "propTime");

		// This is the same GameEngine that BuildGame added to Engine.
		GameEngine engine = Engine.GetComponent(typeof(GameEngine)) as GameEngine;
		// A null sprite name leaves the piece's root without a sprite; it carries two child
		// sprites instead.
		GameObject piece = BulletPrefab<CubePowerPieceScript>("cubePowerPiece", null);
		Sprite(piece, "CubePowerPiece", "CubePowerPiece");
		Sprite(piece, "powerPiece1", "powerPiece1");
		engine.cubePowerPiecePrefab = piece;

		GameCube cube = CubePrefab.GetComponent(typeof(GameCube)) as GameCube;
		// Fills the field only when BuildGame has not already set it, so the coin bullet built
		// there is kept.
		if(cube.coinsBulletPrefab == null) {
			cube.coinsBulletPrefab = BulletPrefab<CoinsBulletScript>("coinsBullet", "coin");
		}
		cube.cubePowerPrefab = BulletPrefab<CubePowerScript>("cubePower", "cubePower");
		cube.bombSplashPrefab = BulletPrefab<BombPowerScript>("bombSplash", "bombSplash");
		cube.EggBulletPrefab = BulletPrefab<EggBulletScript>("eggBullet", "cubeEgg1");
		// Its clones' name, "cubeTrappedBullet(Clone)", is what the engine looks for while credits fly.
		cube.fruitTrappedBulletPrefab = BulletPrefab<FruitTrappedBulletScript>("cubeTrappedBullet", "trappedBullet");
		// gatherBullet has no root sprite, and its only child sprite, s, starts with an empty
		// sprite name.
		GameObject gather = BulletPrefab<GatherBullet>("gatherBullet", null);
		Sprite(gather, "s", "");
		cube.GatherBulletPrefab = gather;

		// These three are a filled sprite and two labels, so they are built with Prefab directly
		// rather than SpritePrefab.
		cube.TrappedPrefab = Add<UIFilledSprite>(Prefab("cubeTrapped")).gameObject;
		cube.TrappedLabelPrefab = Add<UILabel>(Prefab("cubeTrappedLabel")).gameObject;
		cube.blackHoleNumPrefab = Add<UILabel>(Prefab("blackHoleNum")).gameObject;
		cube.FruitChainPrefab = SpritePrefab("fruitChain", "Chain1");
		cube.caseNumPrefab = SpritePrefab("caseNum", "");
		cube.skullDeathPrefab = SpritePrefab("skullDeath", "skullDeath");
		cube.mineParticlePrefab = SpritePrefab("mineParticle", "mineParticle");
		cube.DestroyRockEffectPrefab = SpritePrefab("DestroyRockEffect", "rockEffect");
		cube.DestroyRockEffectPrefab1 = SpritePrefab("DestroyRockEffect1", "rockEffect1");
		cube.DestroyIceEffectPrefab = SpritePrefab("DestroyIceEffect", "iceEffect");
		cube.mushroomDowngradePrefab = SpritePrefab("mushroomDowngrade", "mushroomDowngrade");
		cube.TrappedEffectPrefab = SpritePrefab("TrappedEffect", "trappedEffect");
		cube._powerBombPrefab = SpritePrefab("powerBomb", "powerBomb");
		cube._powerDestroyRowPrefab = SpritePrefab("powerDestroyRow", "powerDestroyRow");
		cube._powerDestroyColumPrefab = SpritePrefab("powerDestroyColum", "powerDestroyColum");
		// This power uses FruitSuper as its sprite, while the other powers use their own names.
		cube._powerDestroyThisTypePrefab = SpritePrefab("powerDestroyThisType", "FruitSuper");
	}

	static PropButtonScript PropButton(GameObject bar, string name, string spriteName, int propId, float x) {
		UISprite sprite = Sprite(bar, name, spriteName);
		sprite.transform.localPosition = new Vector3(x, 0, 0);
		PropButtonScript button = Add<PropButtonScript>(sprite.gameObject);
		button.propId = propId;
		return button;
	}

	/// <summary>
	/// A null spriteName adds no UISprite to the root. Callers pass null when the sprites go on
	/// children.
	/// </summary>
	static GameObject BulletPrefab<T>(string name, string spriteName) where T : Component {
		GameObject prefab = Prefab(name);
		if(spriteName != null) {
			Add<UISprite>(prefab).spriteName = spriteName;
		}
		Add<T>(prefab);
		return prefab;
	}

	/// <summary>
	/// The sprite name may differ from the prefab name; caseNum is given an empty one.
	/// </summary>
	static GameObject SpritePrefab(string name, string spriteName) {
		GameObject prefab = Prefab(name);
		Add<UISprite>(prefab).spriteName = spriteName;
		return prefab;
	}
}
