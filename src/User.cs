/*
 * Describes one match participant: profile fields, owned character, equipment and pet, ready
 * items, and the Unit it controls in play. SetBriefInfo and SetUserShare fill it from server JSON
 * and resolve ids through the character, equipment, pet and ready-item managers. During play,
 * skill values are summed across the character, equipment and pet, and a used ready item is
 * removed from the list. GameEndSetReward computes ranking points for the local user only and
 * updates the win-streak counters in PlayerManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Net.Json;

public class User {
	public string m_strUniqueId;
	public string m_strId;
	public int m_iLevel;
	public bool m_isReady;
	public int m_iSequence;
	public float m_fGamePlayTime;
	public string m_strNationCode;
	public int m_iGradeBadge;

	public CharacterOwn		m_pCharInfo;
	public List<EquipmentOwn>	m_kEquipList;
	public PetOwn		m_pPetInfo;
	public int m_iRank;
	public List<ReadyItem> m_kReadyItemList;
	public Unit m_pUnit;
	public bool m_isCom;
	
	public User()
	{
		m_isCom = false;
		m_isReady = false;
		m_iRank = 1;
		m_kEquipList = new List<EquipmentOwn>();
		m_kReadyItemList = new List<ReadyItem>();
	}
	
	public void SetUserShare(JsonObjectCollection pShare)
	{
		m_kReadyItemList.Clear();
		// The list is cleared first, so a message without itemCsvIds leaves the user with no ready
		// items.
		if ( pShare["itemCsvIds"] != null )
		{
			JsonArrayCollection csvArr = ( JsonArrayCollection )pShare["itemCsvIds"];
			foreach (JsonObject vItem in csvArr)
			{
				int iId = int.Parse(vItem.GetValue().ToString());
				
				ReadyItem kItem = ReadyItemManager.GetInst().GetReadyItem(iId);
				m_kReadyItemList.Add(kItem);
			}
		}
	}
	
	public void SetBriefInfo(JsonObjectCollection pBrief)
	{
		m_strId = pBrief["_id"].GetValue().ToString();
		m_iLevel = int.Parse(pBrief["_level"].GetValue().ToString());
		if ( pBrief["gradeBadge"] != null )
		{
			 m_iGradeBadge = int.Parse(pBrief["gradeBadge"].GetValue().ToString());
		}
		else
		{
			m_iGradeBadge = 0;
		}
		
		m_strNationCode = pBrief["country"].GetValue().ToString();
		JsonObjectCollection charInfo = (JsonObjectCollection)pBrief["charInfo"];
		int iCharId = int.Parse(charInfo["charId"].GetValue().ToString());
		// An id missing from the character table falls back to id 100. The
		// GetCharInfo(...).GetName() call and the CharacterOwn construction below then receive a
		// record, provided 100 is in the table.
		if ( CharManager.GetInst().GetCharInfo(iCharId) == null ) {
			iCharId = 100;
		}
		int iCharLevel = int.Parse(charInfo["level"].GetValue().ToString());
		m_pCharInfo = new CharacterOwn(CharManager.GetInst().GetCharInfo(iCharId), iCharLevel, 0);
		// Called only to load the character prefab into CharManager's cache; the returned Object
		// is discarded.
		CharManager.GetInst().GetCharObj(CharManager.GetInst().GetCharInfo(iCharId).GetName());
		
		m_kEquipList.Clear();
		JsonArrayCollection equipList = (JsonArrayCollection)pBrief["equipList"];
		foreach (JsonObject elem in equipList) {
			JsonObjectCollection equipInfo = (JsonObjectCollection)elem;
			int iEquipId = int.Parse(equipInfo["equipId"].GetValue().ToString());
			int iLevel = int.Parse(equipInfo["level"].GetValue().ToString());
			EquipmentOwn equip = new EquipmentOwn(EquipManager.GetInst().GetEquipInfo(iEquipId), iLevel);
			m_kEquipList.Add(equip);
		}
		
		JsonObjectCollection petInfo = (JsonObjectCollection)pBrief["petInfo"];
		// Without a pet entry, m_pPetInfo is left unchanged and keeps any value from an earlier
		// call.
		if ( petInfo != null && petInfo.GetValue() != null )
		{
			int iPetId = int.Parse(petInfo["petId"].GetValue().ToString());
			int iLevel = int.Parse(petInfo["level"].GetValue().ToString());
			m_pPetInfo = new PetOwn(PetManager.GetInst().GetPetInfo(iPetId), iLevel);
		}
	}
	
	public float GetSkillValuePer(Skill.SkillType eSkillType, int iIndex, Unit pTarget)
	{
		// The index-0 total is scaled by 100 and compared with the roll, so a total of 0.3 lets
		// rolls up to 30 pass. The check passes isActivated false, so no equipment is shown unless
		// the roll succeeds. After a success, indices 0 and 1 are read again with activation,
		// which shows the contributing equipment.
		int iRandom = Chemi.Random.Range(1, 100);		
		if (  iRandom <= GetSkillValue(eSkillType, 0, pTarget, false) * 100 )
		{
			if ( iIndex == 0 || iIndex == 1 )
			{
				return GetSkillValue(eSkillType, iIndex, pTarget, true);
			}
			else
			{
				return GetSkillValue(eSkillType, iIndex, pTarget, false);
			}
		}
		return 0;
	}
	
	public float GetSkillValue(Skill.SkillType eSkillType, int iIndex, Unit pTarget)
	{
		// Only index 0 counts as an activation, so only that index triggers the equipment display.
		if ( iIndex == 0 )
		{
			return GetSkillValue(eSkillType, iIndex, pTarget, true);
		}
		else
		{
			return GetSkillValue(eSkillType, iIndex, pTarget, false);
		}
	}
	
	public float GetSkillValue(Skill.SkillType eSkillType, int iIndex, Unit pTarget, bool isActivated)
	{
		// Sums the character, every equipment piece and the pet, if there is one. With isActivated
		// true, each piece that adds a positive value is also shown. ME-targeted pieces are shown
		// on this user's unit, with an explanation added only for the local user. TARGET-targeted
		// pieces are shown on pTarget when a target is given.
		float fTotalValue = 0;
		// character
		float fCharValue = m_pCharInfo.GetSkillValue(eSkillType, iIndex);
		fTotalValue += fCharValue;
		
		foreach (EquipmentOwn equip in m_kEquipList) {
			float fEquipValue = equip.GetSkillValue(eSkillType, iIndex);
			if ( fEquipValue > 0 && isActivated )
			{
				if ( equip.GetEquip().GetEffectTarget() == Skill.SkillTarget.ME )
				{
					m_pUnit.AddEquipShow( equip.GetEquip() );
					
					if ( this == UserManager.GetInst().m_pMe )
					{
						m_pUnit.m_pGameScene.AddEquipExplain(equip);
					}
				}
				else if ( equip.GetEquip().GetEffectTarget() == Skill.SkillTarget.TARGET
					&& pTarget != null )
				{
					pTarget.AddEquipShow( equip.GetEquip() );
				}
			}
			fTotalValue += fEquipValue;
		}
		
		if ( m_pPetInfo != null )
		{
			float fPetValue = m_pPetInfo.GetSkillValue(eSkillType, iIndex);
			fTotalValue += fPetValue;
		}
		
		return fTotalValue;
	}
	
	public bool ReadyItemActive(ReadyItem.ItemType eType)
	{
		foreach (ReadyItem pItem in m_kReadyItemList) {
			if ( pItem.GetItemType() == eType )
			{
				pItem.Active(m_pUnit);
				if ( this == UserManager.GetInst().m_pMe )
				{
					m_pUnit.m_pGameScene.AddEquipExplain(pItem);
				}
				// Returning right after Remove is required: continuing the foreach over the
				// modified List would throw InvalidOperationException.
				m_kReadyItemList.Remove(pItem);
				return true;
			}
		}
		return false;
	}
	
	public void GameEndSetReward(int iRank, out int iGold, out int iRankingPoint, out int iWinCntBonus)
	{
		iGold = 0;
		iRankingPoint = 0;
		// For other users or while the tutorial is on, the early return leaves ranking points at 0
		// and the win bonus at 1.
		iWinCntBonus = 1;
		
		if ( this != UserManager.GetInst().m_pMe || Tutorial.GetInst().IsEnable() )
		{
			return ;
		}
	
		// The streak is updated before the bonus is computed, so a win counts toward its own
		// bonus: the first win in a row gives 500. On a loss, the streak is saved to
		// m_iOldWinRepeatCnt and then reset.
		if( iRank == 1 )
		{
			PlayerManager.GetInst().WinRepeatCnt++;
			if( PlayerManager.GetInst().WinRepeatCntMax < PlayerManager.GetInst().WinRepeatCnt )
			{
				PlayerManager.GetInst().WinRepeatCntMax = PlayerManager.GetInst().WinRepeatCnt;
			}
		}
		else
		{
			PlayerManager.GetInst().m_iOldWinRepeatCnt = PlayerManager.GetInst().WinRepeatCnt;
			PlayerManager.GetInst().WinRepeatCnt = 0;
		}
		
		m_fGamePlayTime = Time.realtimeSinceStartup - MatchServer.GetInst().m_fGamePlayTime;
				
		int iRankPoint = ExpTable.GetInst().GetRankRankPoint(iRank);
		int iHp = (int)m_pUnit.GetHp();
		int iKillScore = m_pUnit.m_iKillCount;
		int iSpScore = m_pUnit.GetAcquireSp();
		int iWinRepeatCnt = PlayerManager.GetInst().WinRepeatCnt;
		iWinCntBonus = iWinRepeatCnt * 500;
		
		// Example: 100 rank points, 50 hp, 2 kills, 30 sp and a streak of 3 give 100 + 50 + 200 +
		// 30 + 1500 = 1880.
		int iRankingPointSum = iRankPoint + iHp + (iKillScore * 100) + iSpScore + iWinCntBonus;
		
		iRankingPoint = iRankingPointSum;
		
		PlayerManager.GetInst().OffsetTotalScore(iRankingPoint);
	}
}
