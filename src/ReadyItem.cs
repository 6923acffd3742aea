/*
 * Describes a purchasable item for the ready screen and applies its effect to a Unit. The
 * constructor fixes the effect amount and duration from the item type, and Active branches on the
 * same type. Stat items change the unit's HP maximum or SP directly. Item-granting types hand the
 * unit a new Buff through EatItem, while the timed speed item adds a buff through AddBuff. Types
 * with no branch in Active have no effect there.
 */
using System;
using UnityEngine;

/// <summary>
/// READY화면 item
/// </summary>
public class ReadyItem {
    public enum ItemType {
		RandomItemGet	= 100,				// RandomItem 한개 획득
		HPMaxPlus10		= 200,				// Hp 최대치 10 증가
		FullSP			= 300,				// SP 풀충전
		DefenceDebuff	= 400,				// 디버프 방어막

		HPMaxPlus5Spec	= 500,				// Hp 최대치 5 증가 - 5튜토리얼
		HPMaxPlus10Spec	= 600,				// Hp 최대치 10 증가 - 6튜토리얼

		SpeedUp7Sec		= 700,				// speedUp 7초간 - 7튜토리얼
		DefenceTrap		= 800,				// 함정 방어막
		DefenceChange	= 900,				// 함정 방어막

		SpeedItemGet	= 1000,				// speed Item  획득
		TransparentItemGet = 1100,				// 투명화 Item 획득
		TrapItemGet		= 1200,				// 함정 Item 획득
		NetAttackItemGet = 1300,                // 그물 Item 획득

		/// <summary>
		/// One past the largest value; the values step by 100, so the enum is not a contiguous
		/// index.
		/// </summary>
		ItemEnd         = 1301
    }

    private 		ItemType m_eType;
    private 		int 	 m_iImgId;
    private 		int 	 m_iGold;
    private 		string 	 m_strShowName;
    private 		string 	 m_strExplain;
    private 		float 	 m_fAmountValue;		// HpMax증가, SpMax증가에 사용

    private 		float 	 m_fDuringTime;			// duration time

    public ReadyItem(ItemType eType, int iImgId, string strShowName, string strExplain, int iGold) {
        m_eType 			= eType;

        m_strShowName 		= strShowName;
        m_strExplain 		= strExplain;
        m_iGold 			= iGold;
        m_iImgId			= iImgId;

        // Only these five types get an amount, and only SpeedUp7Sec gets a duration; every other
        // type keeps 0 for both.
        if(m_eType == ItemType.HPMaxPlus10) {
            m_fAmountValue 	= 0.1f;
        }
        else if(m_eType == ItemType.HPMaxPlus10Spec) {
            m_fAmountValue 	= 0.1f;
        }
        else if(m_eType == ItemType.HPMaxPlus5Spec) {
            m_fAmountValue 	= 0.05f;
        }
        else if(m_eType == ItemType.SpeedUp7Sec) {
            m_fAmountValue 	= 0.1f;
            m_fDuringTime 	= 7.0f;
        }
        else if(m_eType == ItemType.FullSP) {
            m_fAmountValue 	= 9999.0f;
        }
    }

    /// <summary> 아이템 타입을 리턴한다. </summary>
    public ItemType GetItemType() {
        return m_eType;
    }

    /// <summary> 값을 리턴한다. </summary>
    public float GetAmountValue() {
        return m_fAmountValue;
    }

    /// <summary> 보여지는 아이템 이름을 리턴한다. </summary>
    public string GetShowName() {
        return m_strShowName;
    }

    /// <summary> 설명을 리턴한다. </summary>
    public string GetExplain() {
        return m_strExplain;
    }

    /// <summary> 유지시간 </summary>
    public float GetDuringTime() {
        return m_fDuringTime;
    }


    /// <summary> 가격을 리턴한다. </summary>
    public Int32 GetGold() {
        return m_iGold;
    }

    /// <summary> 쿠폰 아이템 이미지 id리턴. </summary>
    public Int32 GetImgId() {
        return m_iImgId;
    }

    public void Active(Unit pUnit) {
        if(m_eType == ItemType.RandomItemGet) {
            System.Collections.Generic.List<Buff.BuffType> tmpList = new System.Collections.Generic.List<Buff.BuffType>();
            tmpList.Add(Buff.BuffType.NetAttack);
            tmpList.Add(Buff.BuffType.Trap);
            tmpList.Add(Buff.BuffType.Transparent);
            tmpList.Add(Buff.BuffType.Acceleration);

            // The index is drawn by Chemi.Random.Range with bounds 0 and Count-1, which is 0 and 3
            // for the four buff types listed.
            Int32 iRand = Chemi.Random.Range(0, tmpList.Count-1);

            Buff pBuff = new Buff(pUnit, tmpList[iRand]);
            pUnit.EatItem(pBuff);
        }
        else if(m_eType == ItemType.HPMaxPlus10 ||  m_eType == ItemType.HPMaxPlus5Spec ||  m_eType == ItemType.HPMaxPlus10Spec ) {
            float fHPMax 	= pUnit.GetHpMax();
            // The amount is a fraction of the current maximum: 200 HP becomes 220 with 0.1, or 210
            // with 0.05.
            fHPMax 			= fHPMax + fHPMax * m_fAmountValue;

            pUnit.SetHpMax(fHPMax);
        }
        else if(m_eType == ItemType.FullSP) {
            pUnit.OffsetSp(m_fAmountValue);
        }
        else if(m_eType == ItemType.SpeedItemGet) {
            Buff pBuff = new Buff(pUnit, Buff.BuffType.Acceleration);
            pUnit.EatItem(pBuff);
        }
        else if(m_eType == ItemType.TrapItemGet) {
            Buff pBuff = new Buff(pUnit, Buff.BuffType.Trap);
            pUnit.EatItem(pBuff);
        }
        else if(m_eType == ItemType.NetAttackItemGet) {
            Buff pBuff = new Buff(pUnit, Buff.BuffType.NetAttack);
            pUnit.EatItem(pBuff);
        }
        else if(m_eType == ItemType.TransparentItemGet) {
            Buff pBuff = new Buff(pUnit, Buff.BuffType.Transparent);
            pUnit.EatItem(pBuff);
        }
        else if(m_eType == ItemType.SpeedUp7Sec) {
            // Unlike the other buff branches, this one copies the item's 0.1 amount and 7 second
            // duration into the buff and calls AddBuff instead of EatItem.
            Buff pBuff = new Buff(pUnit, Buff.BuffType.TransparentFast);

            pBuff.m_fAmountValue = m_fAmountValue;
            pBuff.m_fDuringTime = m_fDuringTime;
            pUnit.AddBuff(pBuff);
        }
    }
}
