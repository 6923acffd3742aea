using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 맵 위의 캐릭터 (ComUnit의 기반)
/// </summary>
public class Unit : MonoBehaviour
{
	public game_sceneMaker	m_pGameScene;
	public User				m_pUser;
	public CNJoystick		m_pJoyStick;
	public tk2dTileMap		m_pTileMap;
	public UIProgressBar	m_pStatusHPBar;
	public UILabel			m_pStatusNameLabel;
	public tk2dSprite		m_pShadow;
	public tk2dSprite		m_pLeftIcon;
	public tk2dTextMesh		m_strNameLabel;
	public tk2dUIProgressBar m_pMiniHpBar;

	public Vector3			m_kStartNetPos;
	public Vector3			m_kStartSinglePos;
	public Vector3			m_kTargetPos;
	public Vector3			m_kCurArrow;
	public Vector3			m_kNetOldJoyStickVec;

	protected float			m_fHp;
	protected float			m_fHpMax;
	protected float			m_fSp;
	protected float			m_fSpMax;
	public int				m_iKillCount;
	public bool				m_isOut;
	public bool				m_isNetOutUser;
	public bool				m_isWin;
	public int				m_iTagType;
	public bool				m_isOnChangeNotMe;
	public bool				m_bStun;
	public bool				m_bItemUsePress;
	public Buff				m_kOwnItem;
	public bool				m_isEatCurseBox;
	public ItemBox_obj		m_pMyItemBox;
	public int				m_iBushGroup;
	public Bush_obj			m_pBush;
	public bool				m_isSecretHide;
	public float			m_fAlpha = 1.0f;

	protected List<Buff>	m_kBuffList = new List<Buff>();

	protected void Start()
	{
	}

	public void SetPosition(Vector3 kPos)
	{
		transform.localPosition = kPos;
		m_kStartNetPos = kPos;
		m_kStartSinglePos = kPos;
	}

	public void SendMovingData() { }
	public void RecvNetPos(Vector3 kPos, Vector3 kDir, bool bSkill1, bool bSkill2, bool bItemUse, int iEmoticonId, int iDdt) { }
	public void RecvSingleData(Vector3 kTargetPos, Vector3 kDir, int iDdt) { }
	public float GetNetDeldu() { return 0.1f; }
	public void AnimationUpdate(Vector3 kDir) { }
	public void SetMovingLock(bool isLock) { }
	public void UseEmoticon(Emoticon pEmoticon) { }

	public float GetHp() { return m_fHp; }
	public float GetHpMax() { return m_fHpMax; }
	public void SetHpMax(float fHpMax) { m_fHpMax = fHpMax; }
	public void OffsetHp(float fHp) { m_fHp += fHp; }
	public void OffsetSp(float fSp) { m_fSp += fSp; }
	public void SpMaxFill() { m_fSp = m_fSpMax; }
	public int GetAcquireSp() { return 0; }
	public void CheckHP() { }
	public void Win() { m_isWin = true; }

	public bool IsTagger() { return false; }
	public virtual void TagMe() { }
	public virtual void ChangeTagger(Unit pFrom, Unit pTarget) { }
	public void TaggerCheck() { }
	public void UpdateIconState() { }

	public virtual void EatItem(Buff pBuff) { }
	public void AddBuff(Buff pBuff) { }
	public bool IsOnBuff(Buff.BuffType eType) { return false; }
	public bool IsOnTransparent() { return false; }
	public bool IsOnCamouflage() { return false; }
	public void RemoveTransparent() { }
	public List<Buff> GetBuffList() { return m_kBuffList; }
	public void UpdateBuffs(float fDeldu) { }
	public void UpdateAllBuffEvent(float fDeldu) { }
	public void UpdateEffectsTime(float fTime) { }
	public void SetStunTime(float fTime) { }
	public void SetLockItemUse(bool isLock) { }
	public void AddEquipShow(Equipment pEquip) { }
	public bool RemoveKey() { return false; }
	public void SetVisible(bool isVisible) { }
	public void OnAlphaUpdate(float fAlpha) { }
}
