/*
 * Holds one owned copy of a Character with its level, experience and count, and derives values
 * through CharManager grade data and ExpTable. The level and experience setters keep the previous
 * value in the public Old fields, which the constructor seeds with the starting values. Skill
 * values scale linearly with level between a skill's shown min and max. Upgrade and sell prices
 * add up the experience of all completed levels.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 유저가 보유한 캐릭터 데이터
/// </summary>
public class CharacterOwn {
    private Character					m_pChar = null;
    private string						m_strId = null;								// 유저가 가지고 있는 ID | PK
    private Int32						m_iLevel = 0;
    private Int32						m_iExp = 0;
    private Int32           			m_iCount = 0;

    public Int32						m_iOldExp = 0;
    public Int32						m_iOldLevel = 0;

    public CharacterOwn(Character pChar, Int32 iLevel, Int32 iExp) {
        m_pChar	 = pChar;
        m_iLevel = iLevel;
        m_iExp = iExp;
        m_iOldLevel = iLevel;
        m_iOldExp = iExp;
    }

    public void SetId(string strId) {
        m_strId = strId;
    }
    public string GetId() {
        return m_strId;
    }

    /// <summary>
    /// Each call overwrites m_iOldLevel, so two calls in a row keep only the value from before the
    /// second one; SetExp treats m_iOldExp the same way.
    /// </summary>
    public void SetLevel(Int32 iLevel) {
        m_iOldLevel = m_iLevel;
        m_iLevel	= iLevel;
    }

    public Int32 Count {
        set {m_iCount = value;}
        get {return m_iCount;}
    }
    public void SetExp(Int32 iExp) {
        m_iOldExp = m_iExp;
        m_iExp = iExp;
    }

    public Int32 GetExp() {
        return m_iExp;
    }

    public Int32 GetLevel() {
        return m_iLevel;
    }

    // 캐릭터 등급의 최대 레벨을 가져온다.
    public Int32 GetMaxLevel() {
        return CharManager.GetInst().GetCharGradeData(GetChar().GetClass()).m_iMaxLevel;
    }

    // 현재 캐릭터 레벨의 최대 경험치를 가져온다.
    public Int32 GetMaxExp() {
        return ExpTable.GetInst().GetCharLevelMaxExp(m_pChar.GetClass(), m_iLevel);
    }

    public float GetExpRate(Int32 iExp, Int32 iLevel) {
        Int32 iMaxExp = ExpTable.GetInst().GetCharLevelMaxExp(m_pChar.GetClass(), iLevel);

        // Clamp01 keeps the rate in 0..1, so experience above the level's maximum shows as a full
        // rate.
        return Mathf.Clamp01((float)iExp / (float)iMaxExp);
    }

    // 캐릭터 정보를 가져온다.
    public Character GetChar() {
        return m_pChar;
    }

    public Int32 GetSkillShowValue(Int32 iIndex, Skill.SkillType eSkillType) {
        Skill pSkill = m_pChar.GetSkillInfo(eSkillType);

        float fMin = pSkill.GetShowValueMin(iIndex);
        float fMax = pSkill.GetShowValueMax(iIndex);

        // Interpolates from the min at level 1 to the max at GetMaxLevel, and Max(2, ...) keeps
        // the divisor at least 1. Example: min 10, max 30 and max level 5 give a step of 5, so
        // level 3 yields 10 + 2*5 = 20; the cast truncates any fraction.
        float fSkillRange = (fMax - fMin) / (Mathf.Max(2, GetMaxLevel()) - 1);
        float fSkillValue = fMin + (m_iLevel - 1) * fSkillRange;

        return (Int32)fSkillValue;
    }

    // 실제로 적용하는 스킬 효과 값을 구해온다.
    public float GetSkillValue(Skill.SkillType eSkillType, Int32 iIndex) {
        float fTotalValue = 0.0f;

        Skill pSkill = m_pChar.GetSkillInfo(eSkillType);

        if (pSkill != null) {
            fTotalValue += pSkill.GetAddValue(iIndex) * GetSkillShowValue(iIndex, eSkillType);
        }

        // 프레젠트 단위
        float fRealValue 	= fTotalValue * 100.0f;

        // 소수점 이하 첫째 자리 올림.
        if (fRealValue - (Int32)fRealValue > 0.999f) {
            // Rounding up happens only when the percent value's fraction exceeds 0.999: 0.129995
            // becomes 12.9995 percent and then 0.13. Any other fraction is returned unchanged.
            fTotalValue 	= Mathf.Ceil(fRealValue) / 100.0f;
        }

        return fTotalValue;
    }

    // 리소를 강화하거나 판매했을 때 받을 골드를 리턴한다.
    public Int32 GetUpgradePrice() {
        Character pChar = GetChar();

        // 네임드라면 별도로 처리한다.
        if (!pChar.IsMaterial()) {
            // 등급 기본 골드
            Int32 iCharBase = CharManager.GetInst().GetCharGradeData(pChar.GetClass()).m_iExp;

            // 경험치 획득
            Int32 iSumCharExp = 0;
            float fCharValue = 0.08f;
            // Sums the maximum experience of each completed level 1..level-1, then adds the
            // current experience. Example: base 100, level 3, level maxima 50 and 80 and
            // experience 20 give a sum of 150; 150*0.08 = 12 and (100+12)*4 = 448.
            for (Int32 i = 1; i <= (m_iLevel - 1); ++i) {
                Int32 iLevelMaxExp = ExpTable.GetInst().GetCharLevelMaxExp(pChar.GetClass(), i);
                iSumCharExp += iLevelMaxExp;
            }

            iSumCharExp += m_iExp;

            return (iCharBase + (Int32)(iSumCharExp * fCharValue)) * 4;
        }
        // 네임드라면
        else {
            return CharManager.GetInst().GetMaterialGradeData(pChar.GetClass()).m_iUpgradeGold;
        }
    }

    // 캐릭터 판매가
    public Int32 GetSellPrice() {
        Character pChar 		= GetChar();

        // 네임드라면 별도로 처리한다.
        if (!pChar.IsMaterial()) {
            // 등급 기본 골드
            Int32 iCharBase 	= CharManager.GetInst().GetCharGradeData(pChar.GetClass()).m_iSellGold;

            // 경험치 획득
            Int32 iSumCharExp 	= 0;
            float fCharValue 	= 0.05f;

            for (Int32 i = 1; i <= (m_iLevel - 1); ++i) {
                Int32 iLevelMaxExp = ExpTable.GetInst().GetCharLevelMaxExp(pChar.GetClass(), i);
                iSumCharExp += iLevelMaxExp;
            }

            iSumCharExp += m_iExp;

            // Uses the same experience sum weighted by 0.05, plus 10% of the base per level.
            // Example: base 100, level 3 and sum 150 give 100 + 30 + 7 = 137, with each term
            // truncated separately.
            return iCharBase + (Int32)(iCharBase * 0.1f * m_iLevel) + (Int32)(iSumCharExp * fCharValue);
        }
        // 네임드라면
        else {
            return CharManager.GetInst().GetMaterialGradeData(pChar.GetClass()).m_iSellGold;
        }
    }
}
