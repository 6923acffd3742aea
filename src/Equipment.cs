using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 장비 데이터.
/// </summary>
public class Equipment {
    private int 				m_iId;								// ID
    private	int					m_iImgId;							// 이미지 Id
    private	string				m_strShowName;						// 이름
    private	int					m_iClass;							// 등급
    private int 				m_iMaxLevel;						// 최대레벨
    private	string				m_strExplain;						// 설명
    private	string				m_strSkillView;						// SkillView
    private	int					m_iEffectTarget;					// 이펙트 타겟
    private	int					m_iSeriesNo;						// 시리즈 장비 번호
    private	Dictionary <Skill.SkillType, Skill> m_kSkillMap			// 스킬 목록
                = new Dictionary<Skill.SkillType, Skill>();

    /// <summary> 생성자 </summary>
    public Equipment(Int32 iId, Int32 iImgId, string strShowName, Int32 iClass, Int32 iSeriesNo, Int32 iMaxLevel, Int32[] aSkills, string strExplain, string strSkillView, Int32 iEffectTarget) {
        m_iId				= iId;
        m_iImgId			= iImgId;
        m_strShowName		= strShowName;
        m_iClass			= iClass;
        m_iMaxLevel			= iMaxLevel;
        m_strExplain		= strExplain;
        m_strSkillView		= strSkillView;
        m_iEffectTarget		= iEffectTarget;
        m_iSeriesNo			= iSeriesNo;

        // A null skill array leaves the map empty. Unlike Character, no material flag is set.
        if (aSkills != null) {
            for (int i = 0; i < aSkills.Length; ++i) {
                Skill pSkill = SkillManager.GetInst().GetSkill(aSkills[i]);

                // Keyed by skill type, so a later id of the same type replaces an earlier one.
                m_kSkillMap[pSkill.GetSkillType()] = pSkill;
            }
        }
    }

    /// <summary> 아이디를 리턴한다. </summary>
    public Int32 GetId() {
        return m_iId;
    }

    public Int32 GetEffectTarget() {
        return m_iEffectTarget;
    }

    /// <summary> 보여지는 이름을 리턴한다. </summary>
    public string GetName() {
        return m_strShowName;
    }

    public string GetSkillView() {
        return m_strSkillView;
    }

    /// <summary> 설명을 리턴한다. </summary>
    public string GetExplain() {
        return m_strExplain;
    }

    /// <summary> 이미지 ID 를 리턴한다. </summary>
    public Int32 GetImgId() {
        return m_iImgId;
    }

    /// <summary> 최대 레벨을 리턴한다. </summary>
    public Int32 GetMaxLevel() {
        // Max level comes from ExpTable by class. m_iMaxLevel is not read here.
        return ExpTable.GetInst().GetEquipMaxLevel(m_iClass);
    }

    /// <summary> 시리즈 장비 번호를 리턴한다. </summary>
    public Int32 GetSeriesNo() {
        return m_iSeriesNo;
    }


    /// <summary> 등급을 리턴한다. </summary>
    public Int32 GetClass() {
        return m_iClass;
    }

    public Skill GetSkillInfo(Skill.SkillType eSkillType) {
        if (m_kSkillMap.ContainsKey(eSkillType)) {
            return m_kSkillMap[eSkillType];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Returns whichever entry the dictionary enumerates first, or null when there are no skills.
    /// Dictionary does not define that order.
    /// </summary>
    public Skill GetFirstSkill() {
        foreach (KeyValuePair<Skill.SkillType, Skill> kSkillKV in m_kSkillMap) {
            return kSkillKV.Value;
        }

        return null;
    }
}
