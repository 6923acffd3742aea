using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 캐릭터 Data
/// </summary>
public class Character {
    private Int32				m_iId;												// ID
    private Int32				m_iType;											// Type
    private string				m_strImgName;										// ImageFileName
    private string				m_strShowName;										// 이름
    private string				m_strExplain;										// 보이스
    private Int32				m_iClass;											// 등급
    private Int32				m_iMaxSlot;											// 최대 획득 수
    private Int32				m_iMaxLevel;										// 최대 레벨
    private	bool				m_isMaterial;										// 네임드인지
    private float				m_fPriceByGoogle;									// 구글 가격
    private float		  		m_fPriceByApple;									// 애플 가격

    private Dictionary<Skill.SkillType, Skill> m_kSkillMap = new Dictionary<Skill.SkillType, Skill>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="iId">ID</param>
    /// <param name="iType">형태</param>
    /// <param name="strImgName">이미지 이름</param>
    /// <param name="strShowName">보여질 이름</param>
    /// <param name="strExplain">설명</param>
    /// <param name="iClass">등급</param>
    /// <param name="iMaxSlot">최대 획득 수</param>
    /// <param name="aSkills">스킬</param>
    public Character(Int32 iId, Int32 iType, string strImgName, string strShowName, string strExplain, Int32 iClass, Int32 iMaxSlot, Int32 iMaxLevel, Int32[] aSkills, float fPriceByGoogle, float fPriceByApple) {
    	m_iId			= iId;
    	m_iType			= iType;
    	m_strImgName	= strImgName;
    	m_strShowName	= strShowName;
    	m_strExplain	= strExplain;
    	m_iClass		= iClass;
    	m_iMaxSlot		= iMaxSlot;
    	m_iMaxLevel		= iMaxLevel;
    	m_isMaterial	= false;
        m_fPriceByApple = fPriceByApple;
        m_fPriceByGoogle = fPriceByGoogle;

		// A null skill array marks the character as material (IsMaterial returns true). An empty
		// array does not.
		if (aSkills != null) {
            for (int i = 0; i < aSkills.Length; ++i) {
                Skill pSkill = SkillManager.GetInst().GetSkill(aSkills[i]);

                // The map is keyed by skill type, so when two skill ids share a type only the last
                // one is kept.
                m_kSkillMap[pSkill.GetSkillType()] = pSkill;
			}
		}
		else {
			m_isMaterial = true;
		}
    }

    /// <summary> 아이디를 리턴한다. </summary>
    public Int32 GetId() {
        return m_iId;
    }

    /// <summary>
    /// 애플 구매 가격을 리턴한다.
    /// </summary>
    public float GetPriceByApple() {
        return m_fPriceByApple;
    }
    /// <summary>
    /// 구글 구매 가격을 리턴한다.
    /// </summary>
    public float GetPriceByGoogle() {
        return m_fPriceByGoogle;
    }

    /// <summary> 리소스명을 리턴한다.(CHAR_YURI_00001) </summary>
    public string GetName() {
        return m_strImgName;
    }

    /// <summary> 보여지는 이름을 리턴한다. </summary>
    public string GetShowName() {
        // The shown name is looked up with the key "CHARNAME_" plus the id. The name passed to the
        // constructor is not read here.
        return LanguageManager.GetInst().GetText("CHARNAME_" + m_iId);
    }

    /// <summary> 최대 레벨을 가져온다. </summary>
    public Int32 GetMaxLevel() {
        return m_iMaxLevel;
    }

    /// <summary> 최대 획득 수를 리턴한다. </summary>
    public Int32 GetMaxSlot() {
        return m_iMaxSlot;
    }

    /// <summary> 등급을 리턴한다. </summary>
    public Int32 GetClass() {
        return m_iClass;
    }

    /// <summary> 설명을 리턴한. </summary>
    public string GetExplain() {
        // Uses the key "CHARVOICE_" plus the id. The constructor's explain text is not read here.
        return LanguageManager.GetInst().GetText("CHARVOICE_" + m_iId);
    }

    /// <summary> 네임드 여부를 리턴한다. </summary>
    public bool IsMaterial() {
        return m_isMaterial;
    }

    /// <summary> 스킬 목록을 리턴한다. </summary>
    public Dictionary<Skill.SkillType, Skill> GetSkillMap() {
        return m_kSkillMap;
    }

    /// <summary>
    /// Returns null when the character has no skill of this type.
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
