using System;
using UnityEngine;

public class PetOwn {
    private Pet 					m_pPet = null;
    private string					m_strId;									// 펫 중복 ID
    private Int32 					m_iLevel = 0;

    public PetOwn(Pet pPet, Int32 iLevel) {
        m_iLevel 	= iLevel;

        m_pPet 		= pPet;
    }

    /// <summary> 펫 정보를 가져온다. </summary>
    public Pet GetPet() {
        return m_pPet;
    }

    /// <summary> 펫 레벨을 가져온다. </summary>
    public Int32 GetLevel() {
        return m_iLevel;
    }

	/// <summary> 펫 ID를 가져온다. </summary>
	public string GetId() {
        return m_strId;
    }

    /// <summary> 우선 선언한 펫 보유 클래스에 펫 중복 ID를 부여한다. </summary>
    public void SetId(string strId) {
        m_strId = strId;
    }

    /// <summary> 펫 레벨을 설정한다. </summary>
    public void SetLevel(Int32 iLevel) {
        m_iLevel 	= iLevel;
    }

    public Int32 GetSkillShowValue(Int32 iIndex, Skill.SkillType eSkillType) {
        Skill pSkill 		= m_pPet.GetSkillInfo(eSkillType);

        float fMin 			= pSkill.GetShowValueMin(iIndex);
        float fMax 			= pSkill.GetShowValueMax(iIndex);

        // Max level comes from ExpTable by pet id, and at least one step is kept so the divisor is
        // never zero.
        float fSkillRange 	= (fMax - fMin) / (Mathf.Max(2, GetMaxLevel()) - 1);
        float fSkillValue 	= fMin + (m_iLevel - 1) * fSkillRange;

        return (Int32)fSkillValue;
    }

    public Int32 GetMaxLevel() {
        return ExpTable.GetInst().GetPetMaxLevel(m_pPet.GetId());
    }

    // 실제로 적용하는 스킬 효과 값을 구해온다.
    public float GetSkillValue(Skill.SkillType eSkillType, Int32 iIndex) {
        float fTotalValue = 0.0f;

        Skill pSkill = m_pPet.GetSkillInfo(eSkillType);

        if (pSkill != null) {
            fTotalValue += pSkill.GetAddValue(iIndex) * GetSkillShowValue(iIndex, eSkillType);
        }

        // 프레젠트 단위
        float fRealValue 	= fTotalValue * 100.0f;

        // 소수점 이하 첫째 자리 올림.
		if (fRealValue - (Int32)fRealValue > 0.999f) {
			// Rounds up only when the fraction of a percent is above 0.999.
			fTotalValue 	= Mathf.Ceil(fRealValue) / 100.0f;
		}

        return fTotalValue;
    }

    /// <summary> 펫 판매가를 계산해서 가져온다. </summary>
    public Int32 GetSellPrice() {
        Int32 iPetPrice 	= GetPet().GetGoldPrice();

        // Gold price plus the upgrade gold of every level from 1 to level-1. Example: price 500,
        // level 3, upgrade gold 100 and 200 gives 800. At level 1 or below, only the price is
        // returned.
        for (Int32 i = 1; i <= (m_iLevel - 1); ++i) {
            iPetPrice 		+= ExpTable.GetInst().GetPetUpgradeGold(GetPet().GetId(), i);
        }

        return iPetPrice;
    }
}
