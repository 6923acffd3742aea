using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 펫 데이터.
/// </summary>
public class Pet {
    private Int32 					m_iId;					// ID
    private	string					m_strShowName;			// 이름
    private string					m_strResName;			// 리소스명
    private Int32 					m_iMaxLevel;			// 최대레벨
    private Int32					m_iLimitLevel;			// Limit 해제 레벨
    private Int32					m_iGoldPrice;			// 구매가격
    private Int32					m_iGemPrice;			// 구매가격
    private string					m_strExplain;			// 설명
    private Dictionary <Skill.SkillType, Skill> m_kSkillMap	// 스킬 목록
        = new Dictionary<Skill.SkillType, Skill>();

    /// <summary> 생성자 </summary>
    public Pet(Int32 iId, string strShowName, string strResName, Int32 iMaxLevel, Int32 iLimitLevel, Int32 iGold, Int32 iGem, Int32[] aSkills, string strExplain) {
        m_iId			= iId;
        m_strShowName	= strShowName;
        m_strResName	= strResName;
        m_iMaxLevel		= iMaxLevel;
        m_iLimitLevel	= iLimitLevel;
        m_iGoldPrice	= iGold;
        m_iGemPrice		= iGem;
        m_strExplain	= strExplain;

        // A null skill array leaves the map empty.
        if (aSkills != null) {
            for (int i = 0; i < aSkills.Length; ++i) {
                Skill pSkill = SkillManager.GetInst().GetSkill(aSkills[i]);

                // Keyed by skill type, so for duplicate types only the last skill is kept.
                m_kSkillMap[pSkill.GetSkillType()] = pSkill;
            }
        }
    }

    public Int32 GetId() {
        return m_iId;
    }

    /// <summary> 골드 구매가격을 리턴한다. </summary>
    public Int32 GetGoldPrice() {
        return m_iGoldPrice;
    }

    /// <summary> 젬 구매가격을 리턴한다. </summary>
    public Int32 GetGemPrice() {
        return m_iGemPrice;
    }

    /// <summary> 보여지는 이름을 리턴한다. </summary>
    public string GetName() {
        return m_strShowName;
    }

    /// <summary> 최대레벨을 리턴한다. </summary>
    public Int32 GetMaxLevel() {
        // Max level comes from ExpTable by pet id. The constructor's max level is not read here.
        return ExpTable.GetInst().GetPetMaxLevel(m_iId);
    }

    public string GetResName() {
        return m_strResName;
    }

    /// <summary> 설명을 리턴한다. </summary>
    public string GetExplain() {
        return m_strExplain;
    }

    /// <summary> 최대레벨 도달시 추가되는 스킬. 리턴. </summary>
    public Int32 GetLimitLevel() {
        return m_iLimitLevel;
    }

    /// <summary> 스킬목록을 리턴한다. </summary>
    public Dictionary <Skill.SkillType, Skill> GetSkillMap() {
        return m_kSkillMap;
    }

    /// <summary>
    /// Returns null when the pet has no skill of this type.
    /// </summary>
    public Skill GetSkillInfo(Skill.SkillType eSkillType) {
        if (m_kSkillMap.ContainsKey(eSkillType)) {
            return m_kSkillMap[eSkillType];
        }
        else {
            return null;
        }
    }
}
