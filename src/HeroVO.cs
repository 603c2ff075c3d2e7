/*
 * Holds one hero's stat definition and turns it into values scaled by level, with random rolls for
 * damage, critical hits and dodging. Almost every stat follows one scheme: a base value, a
 * per-level factor and a threshold level. At or below the threshold the result is the base, and
 * above it the result is base + (level - threshold) * factor. Integer stats stay in integer
 * arithmetic, while rate stats are floats read as fractions of one. The Get methods only read
 * fields, so a caller can set the properties once and then query any level.
 */
using UnityEngine;
using System;

public class HeroVO 
{
    private int heroID;
    private int heroType;
    private string name;
    private string image;
    private string detail;

    /// <summary>
    /// The base, the per-level growth and the level after which growth starts; the same set of
    /// fields repeats for each stat below.
    /// </summary>
    private int lifeBase;
    private int lifeFactor;
    private int lifeFactorLevel;

    private int attackRangeMin;
    private int attackRangeMax;
    private int attackFactor;
    private int attackFactorLevel;

    private float critRate;
    private float critAmt;
    private float critFactor;
    private int critFactorLevel;
    private bool critAll;

    private float vampireAmt;
    private float vampireFactor;
    private int vampireFactorLevel;
    private bool vampireAll;

    private float sputteringAmt;
    private float sputteringFactor;
    private int sputteringFactorLevel;
    private bool sputteringAll;

    private float dodgeRate;
    private float dodgeAmt;
    private float dodgeFactor;
    private int dodgeFactorLevel;
    private bool dodgeAll;

    private int attackSuperimposedAmt;
    private int attackSuperimposedFactor;
    private int attackSuperimposedFactorLevel;

    private float healAmt;
    private float healFactor;
    private int healFactorLevel;
    private bool healAll;

    private int attackPlusAmt;
    private int attackPlusFactor;
    private int attackPlusFactorLevel;

    private float protectionPercent;
    private float protectionFactor;
    private int protectionFactorLevel;
    private bool protectionAll;

    public HeroVO ()
    {
    }

    public int HeroID { get { return heroID;} set { heroID = value;}}
    public int HeroType { get {return heroType;} set{heroType = value;}}
    public string Name { get{return name;} set{name = value;}}
    public string Image { get{return image;} set{image = value;}}
    public string Detail { get{return detail;} set{ detail = value;}}

    public int LifeBase { get {return lifeBase;} set {lifeBase = value;}}
    /// <summary>
    /// Applies the level scaling, then a fixed 1.5 multiplier, and truncates toward zero. With base
    /// 100, factor 10, threshold 1 and level 5, the scaled value is 100 + 4 * 10 = 140, and 140 *
    /// 1.5 gives 210. Levels at or below the threshold get only lifeBase * 1.5.
    /// </summary>
    public int GetLifeCount(int level) { 
        int result = 0;
        if ( level >= lifeFactorLevel ) {
            result = lifeBase + ( level - lifeFactorLevel ) * lifeFactor;
        } else {
            result = lifeBase;
        }

        result = (int) (result * 1.5f);

        
        return result;
    }

    public string GetSpecialSkillDesc( int level ) {
        return "No";
    }

    public string GetHeroTip( int level ) {
		
        return "No";
    }

    public int LifeFactor { get{return lifeFactor;} set{lifeFactor = value;}}
    public int LifeFactorLevel { get {return lifeFactorLevel;} set{lifeFactorLevel = value;}}

    public int AttackRangeMin { get{return attackRangeMin;} set{attackRangeMin = value;}}

    /// <summary>
    /// Both bounds grow by the same amount per level, so the width of the damage range stays
    /// attackRangeMax - attackRangeMin at every level.
    /// </summary>
    public int GetAttackMin(int level) {

        if ( level >= attackFactorLevel) {
            return attackRangeMin + ( level - attackFactorLevel ) * attackFactor;
        } else {
            return attackRangeMin;
        }
    }

    public int GetAttackMax(int level) {
        if ( level >= attackFactorLevel) {
            return attackRangeMax + ( level - attackFactorLevel ) * attackFactor;
        } else {
            return attackRangeMax;
        }
    }

	public int GetAttackDamage( int level ) {

		// The integer Random.Range excludes its upper bound, hence the + 1 so that attackRangeMax
		// itself can be rolled. Min 5 and max 8 roll 5 to 8, and at level 3 with factor 2 and
		// threshold 1 the roll gets 4 added, giving 9 to 12.
		int rdDamage = UnityEngine.Random.Range(attackRangeMin,attackRangeMax+1);
	
		int result = 0;
		if ( level >= attackFactorLevel ) {
			result = rdDamage + ( level - attackFactorLevel ) * attackFactor;
		} else {
			result = rdDamage;
		}
		
		return result;
	}

    public int AttackRangeMax { get{return attackRangeMax;} set{attackRangeMax = value;}}

    public int AttackFactor { get{return attackFactor;} set{attackFactor = value;}}
    public int AttackFactorLevel { get{return attackFactorLevel;} set{attackFactorLevel = value;}}

    // 暴击参数
    public float CritRate { get {return critRate;} set {critRate = value;}}

    /// <summary>
    /// Returns a damage multiplier, not a rate: critAmt when the roll succeeds, otherwise 1. The
    /// early exits test the base critRate and critAmt, so a hero with a base rate of zero never
    /// crits whatever its level adds, and a critAmt below 1 is never applied.
    /// </summary>
    public float GetCriticalAmt( int level ) {
        if ( critRate <= 0 ) {
            return 1;
        }
        if ( critAmt < 1 ) {
            return 1;
        }

		// The roll is 0 to 999 and succeeds when it is at most rate * 1000, so a levelled rate of
		// 0.25 lets rolls 0 through 250 succeed.
		if ( UnityEngine.Random.Range(0,1000) <= GetCriticalRate( level ) * 1000) {
			return critAmt;
		} else {
			return 1f;
		}
    }
	
    /// <summary>
    /// The float stats compare with &lt;= instead of &gt;=, which gives the same result because the
    /// bonus at the threshold level is zero either way.
    /// </summary>
    public float GetCriticalRate( int level ) {
        float result = 0f;

        if ( level <= critFactorLevel ) {
            result = critRate;
        } else {
            result = critRate + ( level - critFactorLevel ) * critFactor;
        }

        return result;
    }

    public float CritAmt { get {return critAmt;} set {critAmt = value;}}
    public float CritFactor { get {return critFactor;} set {critFactor = value;}}
    public int CritFactorLevel { get {return critFactorLevel;} set {critFactorLevel = value;}}
    public bool CritAll { get{return critAll;} set{critAll = value;}}

    // 吸血参数
    public float VampireAmt { get {return vampireAmt;} set {vampireAmt = value;}}

    public float GetVampireAmt( int level ) {
        float result = 0f;

        if ( level <= vampireFactorLevel ) {
            result = vampireAmt;
        } else {
            result = vampireAmt + ( level - vampireFactorLevel ) * vampireFactor;
        }

        return result;
    }


    public float VampireFactor { get {return vampireFactor;} set {vampireFactor = value;}}
    public int VampireFactorLevel { get {return vampireFactorLevel;} set {vampireFactorLevel = value;}}
    public bool VampireAll { get{return vampireAll;} set{vampireAll = value;}}

    // 飞溅伤害
    public float SputteringAmt { get {return sputteringAmt;} set {sputteringAmt = value;}}
    /// <summary>
    /// Clamps the result to the range 0 to 1. A base of 0 or less returns 0 and a base of 1 or more
    /// returns 1 before any scaling; otherwise the scaled value is capped at 1, so base 0.2, factor
    /// 0.1 and threshold 1 at level 10 gives 1.1, returned as 1.
    /// </summary>
    public float GetSputteringAmt( int level ) {

        if ( SputteringAmt <= 0 ) {
            return 0f;
        }
        
        if ( SputteringAmt >= 1 ) {
            return 1f;
        }

        if ( level >= sputteringFactorLevel ) {
            return Mathf.Min( 1f, sputteringAmt + ( level - sputteringFactorLevel ) * sputteringFactor );
        } else {
            return sputteringAmt;
        }
    }

    public float SputteringFactor { get {return sputteringFactor;} set {sputteringFactor = value;}}
    public int SputteringFactorLevel { get {return sputteringFactorLevel;} set {sputteringFactorLevel = value;}}
    public bool SputteringAll { get{return sputteringAll;} set{sputteringAll = value;}}

    // 闪避参数
    public float DodgeRate { get {return dodgeRate;} set {dodgeRate = value;}}
    public float DodgeAmt { get {return dodgeAmt;} set {dodgeAmt = value;}}
	
    /// <summary>
    /// Rolls 0 to 999 and dodges when the roll is strictly below rate * 1000. A levelled rate of
    /// 0.1 dodges on 100 of the 1000 values, and a rate of 1 or more always dodges.
    /// </summary>
    public bool Dodge( int level ) {
        float rate = GetDodgeAmt( level );
        if (UnityEngine.Random.Range(0,1000) < rate * 1000 ) {
            return true;
        } else {
            return false;
        }            
    }
	
    public float GetDodgeAmt( int level ) {
        float result = 0f;
		
        if ( level <= dodgeFactorLevel ) {
            result = dodgeRate;
        } else {
            result = dodgeRate + ( level - dodgeFactorLevel ) * dodgeFactor;
        }
        return result;
    }

    public float DodgeFactor { get {return dodgeFactor;} set {dodgeFactor = value;}}
    public int DodgeFactorLevel { get {return dodgeFactorLevel;} set {dodgeFactorLevel = value;}}
    public bool DodgeAll { get{return dodgeAll;} set{dodgeAll = value;}}

    // 攻击叠加参数
    public int AttackSuperimposedAmt { get {return attackSuperimposedAmt;} set {attackSuperimposedAmt = value;}}
    public int GetAttackSuperimposedAmt( int level ) {
        if ( level >= attackSuperimposedFactorLevel ) {
            return attackSuperimposedAmt + (level - attackSuperimposedFactorLevel) * attackSuperimposedFactor;
        } else {
            return attackSuperimposedAmt;
        }
    }

    public int AttackSuperimposedFactor { get {return attackSuperimposedFactor;} set {attackSuperimposedFactor = value;}}
    public int AttackSuperimposedFactorLevel { get {return attackSuperimposedFactorLevel;} set {attackSuperimposedFactorLevel = value;}}

    // 治愈能力参数
    public float HealAmt { get {return healAmt;} set {healAmt = value;}}
    /// <summary>
    /// The float sum is cast to int, which drops any fraction: base 10, factor 0.4 and threshold 1
    /// at level 3 gives 10.8, returned as 10.
    /// </summary>
    public int GetHealAmt( int level ) {    
        if ( level >= healFactorLevel ) {
            return (int)( HealAmt + ( level - healFactorLevel) * healFactor);
        } else {
            return (int)HealAmt;
        }
    }

    public float HealFactor { get {return healFactor;} set {healFactor = value;}}
    public int HealFactorLevel { get {return healFactorLevel;} set {healFactorLevel = value;}}
    public bool HealAll { get {return healAll;} set {healAll = value;}}

    // 攻击提升参数
    public int AttackPlusAmt { get { return attackPlusAmt; } set { attackPlusAmt = value; } }
    public int GetAttackPlusAmt( int level ) {
        
        if ( level >= attackPlusFactorLevel) {
            return attackPlusAmt + ( level - attackPlusFactorLevel ) * attackPlusFactor;
        } else {
            return attackPlusAmt;
        }
    }

    public int AttackPlusFactor { get { return attackPlusFactor; } set { attackPlusFactor = value; } }
    public int AttackPlusFactorLevel { get { return attackPlusFactorLevel; } set { attackPlusFactorLevel = value; } }

    // 防护参数
    public float ProtectionPercent { get {return protectionPercent;} set {protectionPercent = value;}}
    public float ProtectionFactor { get {return protectionFactor;} set {protectionFactor = value;}}
    public int ProtectionFactorLevel { get {return protectionFactorLevel;} set {protectionFactorLevel = value;}}
    /// <summary>
    /// Unlike sputtering, the levelled protection value is not capped, so a large factor or level
    /// can push it past 1.
    /// </summary>
    public float GetProtectionAmt( int level ) { 
        
        if ( level >= protectionFactorLevel ) {
            return protectionPercent + ( level - protectionFactorLevel ) * ProtectionFactor;
        }
        return protectionPercent;
    }
    public bool ProtectionAll { get {return protectionAll;} set {protectionAll = value;}}
}
