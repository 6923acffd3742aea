/*
 * Holds one owned copy of an Equipment with its level and an id, and takes the maximum level and
 * upgrade price from ExpTable by the equipment's class. Skill values use the same linear level
 * scaling and percent rounding as the other owned item classes. The first-skill helpers read
 * whichever skill Equipment.GetFirstSkill yields. The new badge is kept in PlayerPrefs under a key
 * built from the id, so SetId must run before the badge is read or written.
 */
using System;
using UnityEngine;

public class EquipmentOwn {
    private Equipment 					m_pEquip = null;
    private string						m_strId;										// 장비 중복 ID
    private Int32 						m_iLevel = 0;

    public EquipmentOwn(Equipment pEquip, Int32 iLevel) {
        m_iLevel 	= iLevel;

        m_pEquip 	= pEquip;
    }

    // 장비 정보를 가져온다.
    public Equipment GetEquip() {
        return m_pEquip;
    }

    // 장비 레벨을 가져온다.
    public Int32 GetLevel() {
        return m_iLevel;
    }

	public void SetLevel(Int32 iLevel) {
		m_iLevel = iLevel;
	}

    public string GetId() {
        return m_strId;
    }

    /// <summary> 우선 선언한 장비 보유 클래스에 장비 중복 ID를 부여한다. </summary>
    public void SetId(string strId) {
        m_strId = strId;
    }

    public Int32 GetMaxLevel() {
        return ExpTable.GetInst().GetEquipMaxLevel(m_pEquip.GetClass());
    }

    public Int32 GetSkillShowValue(Int32 iIndex, Skill.SkillType eSkillType) {
        Skill pSkill = m_pEquip.GetSkillInfo(eSkillType);

        float fMin = pSkill.GetShowValueMin(iIndex);
        float fMax = pSkill.GetShowValueMax(iIndex);

        // Level 1 gives the skill's shown min and the class's maximum level gives its max; the
        // result is truncated to an integer.
        float fSkillRange = (fMax - fMin) / (Mathf.Max(2, GetMaxLevel()) - 1);
        float fSkillValue = fMin + (m_iLevel - 1) * fSkillRange;

        return (Int32)fSkillValue;
    }

    // 실제로 적용하는 스킬 효과 값을 구해온다.
    public float GetSkillValue(Skill.SkillType eSkillType, Int32 iIndex) {
        float fTotalValue = 0.0f;

        Skill pSkill = m_pEquip.GetSkillInfo(eSkillType);

        if (pSkill != null) {
            fTotalValue += pSkill.GetAddValue(iIndex) * GetSkillShowValue(iIndex, eSkillType);
        }

        // 프레젠트 단위
        float fRealValue 	= fTotalValue * 100.0f;

        // 소수점 이하 첫째 자리 올림.
		if (fRealValue - (Int32)fRealValue > 0.999f) {
			fTotalValue 	= Mathf.Ceil(fRealValue) / 100.0f;
		}

        return fTotalValue;
    }

    // 신규표시
    public void SetNewBadge(bool isEnable) {
        Int32 iVal = isEnable == true ? 1 : 0;
        // The key holds 1 for shown and 0 for cleared, and IsNewBadge reads a missing key as 0.
        // Save flushes the change at once.
        PlayerPrefs.SetInt("Equip(isNew):" + GetId(), iVal);
        PlayerPrefs.Save();
    }

    // 신규표시
    public bool IsNewBadge() {
        Int32 iVal = PlayerPrefs.GetInt("Equip(isNew):" + GetId(), 0);

        return iVal == 0 ? false : true;
    }

    // 대표 스킬 값을 리턴한다.
    public float GetFirstSkillValue(Int32 iIndex) {
        return GetSkillValue(m_pEquip.GetFirstSkill().GetSkillType(), iIndex);
    }

    // Value 테이블에 정의된 Value 개수를 가져온다.
    public Int32 GetFirstSkillValueCount() {
        return m_pEquip.GetFirstSkill().GetValueCount();
    }

    // 업그레이드 가격을 가져온다.
    public Int32 GetUpgradePrice() {
        return ExpTable.GetInst().GetEquipUpgradeGold(GetEquip().GetClass(), m_iLevel);
    }
}
