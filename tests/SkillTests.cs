/*
 * Exercises SkillManager's queue of added types and HeroVO's per-level stat formulas. A skill
 * firing is seen as one more instantiated effect object in the host. The queue keeps at most seven
 * types, a skill must match the newest entries, and AddTypeEx drops a repeat that comes within 100
 * ms.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class SkillTests {
	static int Effects(string name) {
		// Instantiated prefabs carry the "(Clone)" suffix, so this counts the live instances of
		// one effect prefab; destroyed objects compare equal to null in Unity and are skipped.
		return Host.Objects().Count(go => go != null && go.name == name + "(Clone)");
	}

	[Fact]
	public void TwoOfOneTypeInvokeThatSkillsEffect() {
		TestScene.Start();
		SkillManager.GetInstance().AddType(3);
		Assert.Equal(0, Effects("SkillEffectWood"));
		SkillManager.GetInstance().AddType(3);
		Assert.Equal(1, Effects("SkillEffectWood"));
		Assert.Equal(0, Effects("SkillEffectFire"));
	}

	[Fact]
	public void SkillsFitOnTheNewestTypesOnly() {
		TestScene.Start();
		SkillManager skills = SkillManager.GetInstance();
		skills.AddType(1);
		skills.AddType(2);
		skills.AddType(1);
		Assert.Equal(0, Effects("SkillEffectFire"));
		// Types 1, 2, 1 hold no run that fits, since the 2 breaks the newest run of 1s.
		Assert.False(skills.CheckSkillsEx());
		skills.AddType(1);
		Assert.True(skills.CheckSkillsEx());
		Assert.Equal(1, Effects("SkillEffectFire"));
	}

	[Fact]
	public void QueueKeepsSevenAndRepeatCountsTheNewestRun() {
		TestScene.Start();
		SkillManager skills = SkillManager.GetInstance();
		// An empty queue already reports a run of 1.
		Assert.Equal(1, skills.GetRepeatCount());
		for(int i = 0; i < 9; i++) {
			skills.AddType(5);
		}
		// Nine adds of one type leave seven in the queue, so the run is capped at 7.
		Assert.Equal(7, skills.GetRepeatCount());
		skills.AddType(4);
		Assert.Equal(1, skills.GetRepeatCount());
	}

	[Fact]
	public void AddTypeExIgnoresATypeWithin100Ms() {
		TestScene.Start();
		SkillManager skills = SkillManager.GetInstance();
		Assert.False(skills.AddTypeEx(2));
		Assert.False(skills.AddTypeEx(2));
		Assert.Equal(1, skills.GetRepeatCount());
		// Sleeping past the 100 ms window lets the next add through.
		Thread.Sleep(150);
		Assert.True(skills.AddTypeEx(2));
		Assert.Equal(0, Effects("SkillEffectWater"));
	}

	[Fact]
	public void HeroStatsGrowOnlyFromTheirFactorLevel() {
		HeroVO hero = new HeroVO();
		hero.LifeBase = 100; hero.LifeFactor = 10; hero.LifeFactorLevel = 5;
		Assert.Equal(150, hero.GetLifeCount(3));
		Assert.Equal(180, hero.GetLifeCount(7));
		hero.AttackRangeMin = 10; hero.AttackRangeMax = 20; hero.AttackFactor = 3; hero.AttackFactorLevel = 2;
		Assert.Equal(10, hero.GetAttackMin(1));
		// Attack max grows by AttackFactor for each level past AttackFactorLevel: 20 + 3 × (5 − 2)
		// = 29. Level 1 is below the factor level, so the minimum stays 10.
		Assert.Equal(29, hero.GetAttackMax(5));
		hero.CritRate = 0.1f; hero.CritFactor = 0.05f; hero.CritFactorLevel = 4;
		Assert.Equal(0.1f, hero.GetCriticalRate(4), 5);
		// 0.1 + 0.05 × (6 − 4) = 0.2; at level 4, the factor level itself, the rate is unchanged.
		Assert.Equal(0.2f, hero.GetCriticalRate(6), 5);
	}

	[Fact]
	public void SputteringIsBoundedByZeroAndOne() {
		HeroVO hero = new HeroVO();
		hero.SputteringFactor = 0.1f; hero.SputteringFactorLevel = 1;
		Assert.Equal(0f, hero.GetSputteringAmt(10));
		hero.SputteringAmt = 1.5f;
		// With SputteringAmt at 0 the result stays 0 at any level, and 1.5 is clamped down to 1.
		Assert.Equal(1f, hero.GetSputteringAmt(10));
		hero.SputteringAmt = 0.2f;
		Assert.Equal(0.2f, hero.GetSputteringAmt(0), 5);
		// 0.2 + 0.1 × (3 − 1) = 0.4, while level 0 leaves the base 0.2.
		Assert.Equal(0.4f, hero.GetSputteringAmt(3), 5);
	}

	[Fact]
	public void CriticalAmountNeedsRateAndAmount() {
		HeroVO hero = new HeroVO();
		hero.CritAmt = 2f;
		// With no CritRate the multiplier stays 1. With rate 1, an amount below 1 still gives 1,
		// so only an amount above 1 counts.
		Assert.Equal(1f, hero.GetCriticalAmt(1));
		hero.CritRate = 1f;
		hero.CritAmt = 0.5f;
		Assert.Equal(1f, hero.GetCriticalAmt(1));
		hero.CritAmt = 2f;
		Assert.Equal(2f, hero.GetCriticalAmt(1));
	}
}
