/*
 * Static skill definition with a type, a display name and per-index lists of base values, added
 * values and shown min/max pairs. Index i selects the i-th base and added value, and the pair at
 * positions 2i and 2i+1 of the shown list. The owned item classes interpolate between that pair
 * across levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skill {
    public enum SkillType {
		StunTimeReduce				= 100,
		BuffPowerUp					= 200,
		DebuffMyPowerReduce			= 300,
		GetGoldIncrease				= 400,
		HpUp						= 500,
		OpenBoxTimeReduce			= 600,
		DebuffPowerIncrease			= 700,
		GetExpIncrease				= 800,
		GetRankPointIncrease		= 900,
		NetAttackStun				= 1000,
		NetAttackMySpeedUp			= 1001,
		NetAttackSpeedReduce		= 1002,
		NetAttackSpeedReduceTime	= 1003,
		TransparentMySpeedUp		= 1100,
		SpeedItemUp					= 1200,
		TrapStunTimeUp				= 1300,
		TagHpReduce					= 1400,
		SpUp						= 1500,
		HPReduceDefence				= 1600,
		SPReduceDefence				= 1700,
		OpenItemBoxTimeZero			= 1800,
		OpenCurseBoxTimeZero		= 1900,
		NetAttackTargetStun			= 2001,
		NetAttackStrikerSpeedUp		= 2002,
		TransparentStrikerSpeedUp	= 2200,
		TrapStunTimeIncrease		= 2300,
		TrapInvalidity				= 2400,
		NetAttackInvalidity			= 2500,
		SpeedDownInvalidity			= 2600,
		ViewInverseInvalidity		= 2700,
		SightReducerInvalidity		= 2800,
		ControlInverseInvalidity	= 2900,
		ChangeTaggerInvalidity		= 3000,
		TaggerStunInvalidity		= 3100,
		ChangeTaggerStunInvalidity	= 3200,
		NetAttackSpUp				= 3300,
		SlowCurseSpUp				= 3400,
		ViewInverseSpUp				= 3500,
		SightReducerSpUp			= 3600,
		ControlInverseSpUp			= 3700,
		FirstTaggerChangeOther		= 3800,
		FirstCurseBoxEatChange		= 3900,	// Curse
		SkillEnd					= 3901
    };

    // 장비 효과를 보여줄 대상 (Equipment.GetEffectTarget)
    public static class SkillTarget {
        public const int ME = 0;
        public const int TARGET = 1;
    }
    private			SkillType 			m_eType;								// 스킬 종류
    private			List<float> 		m_kInitValList;							// 스킬 기본 값
    private			List<float> 		m_kAddValList;							// 스킬 증가 값
    /// <summary>
    /// Stored flat as min, max pairs, so it holds two entries for each value index.
    /// </summary>
    private			List<int> 			m_kShowValList;							// 스킬 최소 값, 스킬 최대 값
    private			string 				m_strShowName;							// 스킬 이름

    public Skill(SkillType eType, string strShowName, float[] aInitVal, float[] aAddVal, Int32[] aShowValue) {
        m_kInitValList 	= new List<float>();
        m_kAddValList	= new List<float>();
        m_kShowValList	= new List<Int32>();

        m_eType			= eType;
        m_strShowName	= strShowName;

        // Both the base and added lists are filled up to aInitVal's length, so aAddVal must be at
        // least that long. aShowValue is copied separately at its own length.
        for (Int32 i = 0; i < aInitVal.Length; ++i) {
            m_kInitValList.Add(aInitVal[i]);
            m_kAddValList.Add(aAddVal[i]);
        }

        for (Int32 i = 0; i < aShowValue.Length; ++i) {
            m_kShowValList.Add(aShowValue[i]);
        }
    }

    public SkillType GetSkillType() {
        return m_eType;
    }

    public float GetBaseValue(Int32 iIndex) {
        return m_kInitValList[iIndex];
    }

    public float GetAddValue(Int32 iIndex) {
        return m_kAddValList[iIndex];
    }

    public Int32 GetShowValueMin(Int32 iIndex) {
        // Example: index 1 reads element 2 as the min and element 3 as the max.
        return m_kShowValList[iIndex * 2];
    }

    public Int32 GetShowValueMax(Int32 iIndex) {
        return m_kShowValList[iIndex * 2 + 1];
    }

    public Int32 GetValueCount() {
        // Counts base values, which after construction equals the number of added values.
        return m_kInitValList.Count;
    }
}
