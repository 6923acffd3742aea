/*
 * A map character whose state every client advances the same way from each tick's shared input.
 * SendMovingData predicts my unit's next step with RecvSingleData and sends it, or hands it to the
 * tutorial when offline. RecvNetPos applies each tick's position, run, item and emoticon. It then
 * checks collisions and HP, and for my own unit sends the next input. HP, SP, stun and a list of
 * timed Buffs are kept here: AddBuff spreads ...All_ curses to the other units, and
 * UpdateEffectsTime ends expired ones. Start needs m_pUser and the scene fields set first, and
 * RefreshVisible decides whether each unit shows on my screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Json;

/// <summary>
/// 맵 위의 캐릭터 (ComUnit의 기반)
/// 0.1초 틱마다 evt:sync 로 받은 위치를 적용한다. 다음 위치는 보내는 쪽이 계산한다(내 캐릭터는 조이스틱, 컴퓨터는 AI).
/// </summary>
public class Unit : MonoBehaviour
{
	const float		WALK_SPEED			= 2.0f;		// 초당 이동 거리
	const float		RUN_SPEED			= 3.0f;		// 질주(skill1) 초당 이동 거리
	const float		RUN_SP_PER_SEC		= 10.0f;	// 질주할 때 초당 드는 SP
	const float		HP_MAX				= 100.0f;
	const float		SP_MAX				= 30.0f;
	const float		TAGGER_HP_PER_SEC	= 2.0f;		// 술래는 시간이 지나면 HP가 줄어든다
	const float		TAG_RANGE			= 0.4f;		// 술래가 이 거리 안에 닿으면 술래가 넘어간다
	const float		TAG_STUN_TIME		= 2.0f;		// 잡혀서 술래가 된 유닛은 잠시 기절
	const float		SHOW_TIME			= 2.0f;		// 이모티콘, 장비 효과를 보여주는 시간

	public game_sceneMaker	m_pGameScene;
	public User				m_pUser;
	[System.NonSerialized]	// 이하 다섯은 게임 씬이 정한다 (프리팹에 없음)
	public CNJoystick		m_pJoyStick;
	[System.NonSerialized]
	public tk2dTileMap		m_pTileMap;
	[System.NonSerialized]
	public UIProgressBar	m_pStatusHPBar;
	[System.NonSerialized]
	public UILabel			m_pStatusNameLabel;
	[System.NonSerialized]
	public tk2dSprite		m_pShadow;
	public tk2dSprite		m_pLeftIcon;
	public tk2dTextMesh		m_strNameLabel;
	public tk2dUIProgressBar m_pMiniHpBar;
	public tk2dSprite		m_pEmoticon;

	/// <summary>
	/// Position last applied by RecvNetPos or SetPosition; tagging, net and trap checks all measure
	/// from it.
	/// </summary>
	public Vector3			m_kStartNetPos;
	/// <summary>
	/// Position predicted by RecvSingleData; SendMovingData sends it as pos, and the next
	/// RecvNetPos makes it the net position.
	/// </summary>
	public Vector3			m_kStartSinglePos;
	public Vector3			m_kTargetPos;			// 내 입력이 데려가는 위치 : 놓일 때와 한 걸음마다
	public Vector3			m_kCurArrow;
	/// <summary>
	/// Last nonzero input direction from a tick; a thrown net flies along it.
	/// </summary>
	public Vector3			m_kNetOldJoyStickVec;

	protected float			m_fHp;
	protected float			m_fHpMax;
	protected float			m_fSp;
	protected float			m_fSpMax;
	/// <summary>
	/// Sum of SP gained only, never lowered by spending; GetAcquireSp truncates it to an int.
	/// </summary>
	float					m_fAcquireSp;
	public int				m_iKillCount;
	public bool				m_isOut;
	public bool				m_isNetOutUser;
	public bool				m_isWin;
	public int				m_iTagType;
	public bool				m_isOnChangeNotMe;
	public bool				m_bStun;
	float					m_fStunTime;
	bool					m_isMovingLock;
	bool					m_isRun;
	/// <summary>
	/// Length of the last applied tick in seconds, taken from its iDdt in milliseconds.
	/// </summary>
	float					m_fNetDeldu = Globals.NET_DELDU;
	public bool				m_bItemUsePress;
	bool					m_isLockItemUse;
	int						m_iEmoticonId;
	float					m_fEmoticonTime;
	game_equipEffect		m_pEquipEffect;
	float					m_fEquipShowTime;
	public int				m_iKeyCount = 1;	// 워프 열쇠 : 워프 한 번에 하나
	/// <summary>
	/// The one held item, not active until used; null when nothing is held.
	/// </summary>
	public Buff				m_kOwnItem;
	public bool				m_isEatCurseBox;
	[System.NonSerialized]
	public ItemBox_obj		m_pMyItemBox;
	public int				m_iBushGroup;
	[System.NonSerialized]
	public Bush_obj			m_pBush;
	public bool				m_isSecretHide;
	public float			m_fAlpha = 1.0f;

	protected List<Buff>	m_kBuffList = new List<Buff>();

	protected void Start()
	{
		// HpUp adds a fraction of the base: a skill value of 0.2 gives 100 * 1.2 = 120. SP starts
		// empty.
		m_fHpMax	= HP_MAX * (1.0f + m_pUser.GetSkillValue(Skill.SkillType.HpUp, 0, this));
		m_fHp		= m_fHpMax;
		m_fSpMax	= SP_MAX * (1.0f + m_pUser.GetSkillValue(Skill.SkillType.SpUp, 0, this));
		m_fSp		= 0.0f;

		m_strNameLabel.text = m_pUser.m_strId;
		m_pEmoticon.gameObject.SetActive(false);
		RefreshHpBar();

		// 레디 화면에서 산 아이템 (방어막은 막을 때 쓴다)
		foreach (ReadyItem pItem in m_pUser.m_kReadyItemList.ToArray())
		{
			ReadyItem.ItemType eType = pItem.GetItemType();
			if (eType != ReadyItem.ItemType.DefenceDebuff && eType != ReadyItem.ItemType.DefenceTrap && eType != ReadyItem.ItemType.DefenceChange)
				m_pUser.ReadyItemActive(eType);
		}
		UpdateIconState();
		AnimationUpdate(Vector3.zero);

		// Called last, once HP, bars, icon and animation are set.
		m_pGameScene.UnitReadyed(this);
	}

	/// <summary>
	/// All three positions start equal. Without this, the first RecvNetPos would compare against a
	/// stale net position and could charge run SP.
	/// </summary>
	public void SetPosition(Vector3 kPos)
	{
		transform.localPosition = kPos;
		m_kStartNetPos = kPos;
		m_kStartSinglePos = kPos;
		m_kTargetPos = kPos;
	}

	// 내 입력을 보낸다 : 조이스틱 방향과 그 방향으로 한 틱 움직인 위치
	public void SendMovingData()
	{
		Vector3 kDir = m_pJoyStick.direction;
		bool bRun = kDir.magnitude >= 0.99f;	// 조이스틱을 끝까지 밀면 질주
		// Moves m_kStartSinglePos one 100 ms step before the packet is built, so the pos sent is
		// where the unit will be after this step.
		RecvSingleData(m_kTargetPos, kDir, 100);

		JsonObjectCollection pShare = new JsonObjectCollection("share");
		pShare.Add(new JsonBooleanValue("skill1", bRun));
		pShare.Add(new JsonBooleanValue("skill2", false));
		pShare.Add(new JsonBooleanValue("itemUse", m_bItemUsePress));
		// The item press and the emoticon are cleared once added, so each goes out in one packet
		// only.
		m_bItemUsePress = false;
		pShare.Add(new JsonNumericValue("emoticonUse", m_iEmoticonId));
		m_iEmoticonId = 0;
		JsonArrayCollection pPos = new JsonArrayCollection("pos");
		pPos.Add(new JsonNumericValue(m_kStartSinglePos.x));
		pPos.Add(new JsonNumericValue(m_kStartSinglePos.y));
		pShare.Add(pPos);
		JsonArrayCollection pDir = new JsonArrayCollection("dir");
		pDir.Add(new JsonNumericValue(kDir.x));
		pDir.Add(new JsonNumericValue(kDir.y));
		pShare.Add(pDir);

		// In single games and the tutorial, the share object goes straight to Tutorial. Otherwise
		// it is wrapped as {api: sync, ref: {share}} and sent to MatchServer.
		if (PlayerManager.GetInst().SingleGame || Tutorial.GetInst().IsEnable())
		{
			Tutorial.GetInst().RecvMovingData(pShare);
		}
		else
		{
			JsonObjectCollection pRoot = new JsonObjectCollection();
			pRoot.Add(new JsonStringValue("api", "sync"));
			JsonObjectCollection pRef = new JsonObjectCollection("ref");
			pRef.Add(pShare);
			pRoot.Add(pRef);
			MatchServer.GetInst().Send(pRoot.ToString());
		}
	}

	// 한 틱의 입력을 적용한다 (모든 클라이언트가 같은 순서로 같은 값을 적용)
	public void RecvNetPos(Vector3 kPos, Vector3 kDir, bool bSkill1, bool bSkill2, bool bItemUse, int iEmoticonId, int iDdt)
	{
		// iDdt is in milliseconds: 100 gives 0.1 s.
		m_fNetDeldu = iDdt / 1000.0f;

		if (!m_isOut)
		{
			bool isMoved = kPos != m_kStartNetPos;
			// Run SP is charged for the run state chosen on the previous tick, and only if the
			// position changed. At 100 ms that costs 10 * 0.1 = 1 SP. The new run state then needs
			// skill1 and SP above zero.
			if (m_isRun && isMoved)
				OffsetSp(-RUN_SP_PER_SEC * m_fNetDeldu);
			m_isRun = bSkill1 && m_fSp > 0.0f;
			m_kCurArrow = isMoved ? kDir : Vector3.zero;

			// An item is used only when one is held and use isn't locked.
			if (bItemUse && m_kOwnItem != null && !m_isLockItemUse)
				UseItem();
			if (kDir != Vector3.zero)
				m_kNetOldJoyStickVec = kDir;		// 그물을 던질 방향

			// Map objects may change the position before it becomes the net position; the
			// transform keeps its own z.
			kPos = CollisionCheck(kPos);
			m_kStartNetPos = kPos;
			transform.localPosition = new Vector3(kPos.x, kPos.y, transform.localPosition.z);
		}
		// Runs for out units too, so they show die.
		AnimationUpdate(m_kCurArrow);
		if (iEmoticonId != 0)
		{
			m_pEmoticon.SetSprite(EmoticonManager.GetInst().GetEmoticonInfo(iEmoticonId).GetSpriteName(1));
			m_pEmoticon.gameObject.SetActive(true);
			m_fEmoticonTime = SHOW_TIME;
		}

		// Checkpoints and HP are checked every tick, even for units already out.
		MapManager.GetInst().CheckPointCheck(this);
		CheckHP();

		// Only my unit answers each applied tick with its next input, giving one packet per tick.
		if (this == m_pGameScene.m_pMe)
			SendMovingData();
	}

	// 서 있는 타일의 맵 오브젝트에 닿고, 다른 오브젝트에서는 떨어진다
	Vector3 CollisionCheck(Vector3 kTargetPos)
	{
		// Walks every tile prefab on the object layer. Objects on the unit's tile may shift the
		// position through CollisionEvent, each one seeing the previous result, and every other
		// object gets NotCollisionEvent.
		int iTileX, iTileY;
		MapManager.GetInst().GetIsoTilePos(kTargetPos, out iTileX, out iTileY);

		int iX = 0, iY = 0, iLayer = 0;
		GameObject pObj = null;
		for (int i = 0; i < m_pTileMap.GetTilePrefabsListCount(); ++i)
		{
			m_pTileMap.GetTilePrefabsListItem(i, ref iX, ref iY, ref iLayer, ref pObj);
			if (iLayer != MapManager.m_iObjLayerNum || !pObj)
				continue;
			ObjBase pObjScript = ObjManager.GetInst().GetObjCache(pObj).m_pBaseScript;
			if (pObjScript == null)
				continue;

			if (iX == iTileX && iY == iTileY)
				kTargetPos = pObjScript.CollisionEvent(i, iX, iY, this, kTargetPos);
			else
				pObjScript.NotCollisionEvent(this);
		}
		return kTargetPos;
	}

	// 보낼 쪽(내 캐릭터, 컴퓨터)이 한 틱 움직인 위치를 계산한다 : 벽이면 타일 모서리 방향으로 미끄러지거나 멈춘다
	public void RecvSingleData(Vector3 kTargetPos, Vector3 kDir, int iDdt)
	{
		// When blocked, m_kStartSinglePos stays put and the next packet resends the same position.
		if (m_isOut || m_bStun || m_isMovingLock || kDir == Vector3.zero || IsOnCamouflage())	// 위장은 엎드려 있다
			return;
		if (IsOnBuff(Buff.BuffType.CtrlReverseAll_S))
			kDir = -kDir;

		// Buff rates add to 1: Acceleration (+0.3) and SpeedMinusAll_S (-0.3) together give 1.0.
		float fSpeedRate = 1.0f;
		foreach (Buff pBuff in m_kBuffList)
			fSpeedRate += pBuff.GetSpeedRate();
		// Walking with no buffs for 100 ms gives 2 * 1 * 100 / 1000 = 0.2 units along kDir.
		Vector3 kMove = kDir.normalized * ((m_isRun ? RUN_SPEED : WALK_SPEED) * fSpeedRate * iDdt / 1000.0f);
		// Projects the move onto two diagonal directions, (0.41, 0.3) and (0.41, -0.3); the longer
		// projection is tried first.
		Vector3 kEdge1 = new Vector3(0.41f, 0.3f, 0.0f).normalized;
		Vector3 kEdge2 = new Vector3(0.41f, -0.3f, 0.0f).normalized;
		Vector3 kSlide1 = kEdge1 * Vector3.Dot(kMove, kEdge1);
		Vector3 kSlide2 = kEdge2 * Vector3.Dot(kMove, kEdge2);
		if (kSlide2.sqrMagnitude > kSlide1.sqrMagnitude)
		{
			Vector3 kTemp = kSlide1;
			kSlide1 = kSlide2;
			kSlide2 = kTemp;
		}
		// Tries the full move, then the longer slide, then the shorter one. The first that lands
		// on a way tile is taken; a zero slide is skipped, and if none fits the unit stays.
		Vector3[] kTryList = { kMove, kSlide1, kSlide2 };
		foreach (Vector3 kTry in kTryList)
		{
			int iX, iY;
			MapManager.GetInst().GetIsoTilePos(m_kStartSinglePos + kTry, out iX, out iY);
			if (kTry != Vector3.zero && MapManager.GetInst().IsWay(iX, iY))
			{
				m_kStartSinglePos += kTry;
				m_kTargetPos = m_kStartSinglePos;
				return;
			}
		}
	}

	public float GetNetDeldu() { return m_fNetDeldu; }

	public void AnimationUpdate(Vector3 kDir)
	{
		// Priority runs die, win, stun, camouflage, then run or walk when moving, else idle.
		string strAni = "idle";
		if (m_isOut)
			strAni = "die";
		else if (m_isWin)
			strAni = "win";
		else if (m_bStun)
			strAni = "stun";
		else if (IsOnCamouflage())
			strAni = "camouflage";
		else if (kDir != Vector3.zero)
			strAni = m_isRun ? "run" : "walk";

		GetComponent<SmoothMoves.BoneAnimation>().Play(strAni);
	}

	public void SetMovingLock(bool isLock) { m_isMovingLock = isLock; }
	// 다음 입력에 실어 보내고, 돌아오면 모두의 화면에서 유닛 위에 보인다
	public void UseEmoticon(Emoticon pEmoticon) { m_iEmoticonId = pEmoticon.GetId(); }

	public float GetHp() { return m_fHp; }
	public float GetHpMax() { return m_fHpMax; }

	public void SetHpMax(float fHpMax)
	{
		// Current HP shifts by the same amount as the max: 80/100 raised to 120 gives 100/120.
		m_fHp += fHpMax - m_fHpMax;
		m_fHpMax = fHpMax;
		RefreshHpBar();
	}

	public void OffsetHp(float fHp)
	{
		m_fHp = Mathf.Clamp(m_fHp + fHp, 0.0f, m_fHpMax);
		RefreshHpBar();
	}

	// 얻은 SP는 점수가 된다
	public void OffsetSp(float fSp)
	{
		float fOldSp = m_fSp;
		m_fSp = Mathf.Clamp(m_fSp + fSp, 0.0f, m_fSpMax);
		if (m_fSp > fOldSp)
			m_fAcquireSp += m_fSp - fOldSp;
	}

	public void SpMaxFill() { m_fSp = m_fSpMax; }
	public int GetAcquireSp() { return (int)m_fAcquireSp; }

	void RefreshHpBar()
	{
		m_pMiniHpBar.Value = m_fHp / m_fHpMax;
		m_pStatusHPBar.value = m_fHp / m_fHpMax;
	}

	// HP가 다 떨어지면 탈락
	public void CheckHP()
	{
		// m_isOut makes this act once. If the tutorial is on and OnCheckHp returns true, the unit
		// stays in.
		if (m_fHp > 0.0f || m_isOut)
			return;
		if (Tutorial.GetInst().IsEnable() && Tutorial.GetInst().OnCheckHp(this))
			return;

		m_isOut = true;
		AnimationUpdate(Vector3.zero);
		m_pGameScene.GameOver(this);
	}

	public void Win() { m_isWin = true; }

	public bool IsTagger() { return m_pUser != null && MapManager.GetInst().m_pTagger == m_pUser; }

	// 술래가 된다 (m_iTagType 0:처음 뽑힘 1:잡힘 2:넘겨받음 3:술래가 쓰러짐)
	public virtual void TagMe()
	{
		// The tagger changes before the icon refresh, so IsTagger already reflects the new tagger.
		MapManager.GetInst().SetTagger(m_pUser);
		UpdateIconState();
		m_pGameScene.NoticeText(this, LanguageManager.GetInst().GetText("TAGGER_NOTICE_" + m_iTagType));

		// Only a first-picked tagger with FirstTaggerChangeOther gets m_isOnChangeNotMe.
		if (m_iTagType == 0 && m_pUser.GetSkillValuePer(Skill.SkillType.FirstTaggerChangeOther, 0, this) > 0.0f)
			m_isOnChangeNotMe = true;
	}

	public virtual void ChangeTagger(Unit pFrom, Unit pTarget)
	{
		pTarget.TagMe();
		// pFrom's icon refreshes after the target takes the tag, so it hides; a transparent tagger
		// also loses transparency.
		pFrom.UpdateIconState();
		if (pFrom.IsOnTransparent())
			pFrom.RemoveTransparent();
	}

	// 술래만 매 틱 불린다 : HP가 줄고, 닿은 도망자에게 술래를 넘긴다
	public void TaggerCheck()
	{
		if (m_isOut || m_isWin)
			return;

		// Loses 2 HP per second over the fixed Globals.NET_DELDU tick, scaled by 1 minus
		// TagHpReduce: a value of 0.5 halves the loss.
		OffsetHp(-TAGGER_HP_PER_SEC * Globals.NET_DELDU * (1.0f - m_pUser.GetSkillValue(Skill.SkillType.TagHpReduce, 0, this, false)));
		CheckHP();
		// A stunned tagger still loses HP but can't tag.
		if (m_isOut || m_bStun)
			return;

		// Only the first unit in range, in list order, is tagged on a tick.
		foreach (GameObject pCharObj in m_pGameScene.m_kCharList)
		{
			Unit pUnit = pCharObj.GetComponent<Unit>();
			if (pUnit == this || pUnit.m_isOut)
				continue;
			if (Vector2.Distance(AABB.V2(m_kStartNetPos), AABB.V2(pUnit.m_kStartNetPos)) > TAG_RANGE)
				continue;

			if (Tutorial.GetInst().IsEnable())
			{
				Tutorial.GetInst().TagEvent(this, pUnit);
				return;
			}

			m_iKillCount++;
			pUnit.m_iTagType = 1;
			ChangeTagger(this, pUnit);
			// The caught unit is stunned unless its ChangeTaggerStunInvalidity value is above
			// zero.
			if (pUnit.m_pUser.GetSkillValuePer(Skill.SkillType.ChangeTaggerStunInvalidity, 0, this) <= 0.0f)
				pUnit.SetStunTime(TAG_STUN_TIME);
			return;
		}
	}

	public void UpdateIconState()
	{
		m_pLeftIcon.SetSprite("game_tagger_icon");
		m_pLeftIcon.gameObject.SetActive(IsTagger());
	}

	// 아이템을 든다 (하나만)
	public virtual void EatItem(Buff pBuff)
	{
		// Replaces any item already held. On my screen, child 0 of the item button shows its icon.
		m_kOwnItem = pBuff;
		if (this == m_pGameScene.m_pMe)
		{
			m_pGameScene.m_pItemUseBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = "game_item_" + pBuff.GetType();
			m_pGameScene.StartCoroutine(m_pGameScene.PlayItemEatAni());
		}
	}

	// 든 아이템을 쓴다 : 아이템이 버프가 된다
	void UseItem()
	{
		Buff pItem = m_kOwnItem;
		// Cleared before the buff begins, so the unit holds nothing while the item takes effect.
		m_kOwnItem = null;
		if (this == m_pGameScene.m_pMe)
			m_pGameScene.m_pItemUseBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = null;
		if (Tutorial.GetInst().IsEnable())
			Tutorial.GetInst().ItemUse(this, pItem);
		AddBuff(pItem);
	}

	// 저주는 다른 모든 유닛에게 걸린다 (디버프 방어막이 있으면 막는다)
	public void AddBuff(Buff pBuff)
	{
		// A buff on the owner is kept in the list only if it has a duration; instant ones such as
		// HPPlus_S just Begin.
		if (!pBuff.IsAll())
		{
			if (pBuff.m_fDuringTime > 0.0f)
				m_kBuffList.Add(pBuff);
			pBuff.Begin();
			return;
		}

		foreach (GameObject pCharObj in m_pGameScene.m_kCharList)
		{
			Unit pUnit = pCharObj.GetComponent<Unit>();
			// Skips the caster, units already out, and units with DefenceDebuff active.
			if (pUnit == this || pUnit.m_isOut || pUnit.m_pUser.ReadyItemActive(ReadyItem.ItemType.DefenceDebuff))
				continue;
			// Each target gets its own Buff with the same type, duration and amount, so each curse
			// ends on that unit's own timer.
			Buff pCurse = new Buff(pUnit, pBuff.GetType());
			pCurse.m_fDuringTime = pBuff.m_fDuringTime;
			pCurse.m_fAmountValue = pBuff.m_fAmountValue;
			if (pCurse.m_fDuringTime > 0.0f)
				pUnit.m_kBuffList.Add(pCurse);
			pCurse.Begin();
		}
	}

	public bool IsOnBuff(Buff.BuffType eType)
	{
		foreach (Buff pBuff in m_kBuffList)
			if (pBuff.GetType() == eType)
				return true;
		return false;
	}

	public bool IsOnTransparent() { return IsOnBuff(Buff.BuffType.Transparent); }
	public bool IsOnCamouflage() { return IsOnBuff(Buff.BuffType.Camouflage); }

	public void RemoveTransparent()
	{
		// Zeroing the time and passing 0 ends the buff at once through the usual path: it is
		// removed and End is called.
		foreach (Buff pBuff in m_kBuffList)
			if (pBuff.GetType() == Buff.BuffType.Transparent)
				pBuff.m_fDuringTime = 0.0f;
		UpdateEffectsTime(0.0f);
	}

	public List<Buff> GetBuffList() { return m_kBuffList; }

	public void UpdateBuffs(float fDeldu)
	{
		// Stun counts down only while stunned. Reaching zero goes through SetStunTime(0), which
		// clears the flag and the animation.
		if (m_bStun && m_fStunTime > 0.0f)
		{
			m_fStunTime -= fDeldu;
			if (m_fStunTime <= 0.0f)
				SetStunTime(0.0f);
		}
		UpdateEffectsTime(fDeldu);
	}

	public void UpdateAllBuffEvent(float fDeldu)
	{
		foreach (Buff pBuff in m_kBuffList.ToArray())
			pBuff.Update(fDeldu);
	}

	// 버프, 이모티콘, 장비 효과의 시간을 흘린다 : 시간이 다 된 것은 사라진다
	public void UpdateEffectsTime(float fTime)
	{
		// A copy is walked so expired buffs can be removed inside the loop.
		foreach (Buff pBuff in m_kBuffList.ToArray())
		{
			// A buff ends at zero or below: a 5 s buff with 0.1 s ticks lasts about 50 ticks.
			pBuff.m_fDuringTime -= fTime;
			if (pBuff.m_fDuringTime > 0.0f)
				continue;
			m_kBuffList.Remove(pBuff);
			pBuff.End();
		}

		// Both timers keep falling; each object is hidden whenever its timer is at or below zero.
		m_fEmoticonTime -= fTime;
		if (m_fEmoticonTime <= 0.0f)
			m_pEmoticon.gameObject.SetActive(false);
		m_fEquipShowTime -= fTime;
		if (m_pEquipEffect != null && m_fEquipShowTime <= 0.0f)
			m_pEquipEffect.gameObject.SetActive(false);
	}

	public void SetStunTime(float fTime)
	{
		m_fStunTime = fTime;
		// The reduction applies only to positive times: 2 s with StunTimeReduce 0.25 gives 1.5 s.
		// Zero clears the stun.
		if (fTime > 0.0f)
			m_fStunTime *= 1.0f - m_pUser.GetSkillValue(Skill.SkillType.StunTimeReduce, 0, this);
		m_bStun = m_fStunTime > 0.0f;
		AnimationUpdate(m_kCurArrow);
	}

	public void SetLockItemUse(bool isLock) { m_isLockItemUse = isLock; }

	// 장비 스킬이 발동하면 유닛 위에 장비 효과를 잠시 보여준다
	public void AddEquipShow(Equipment pEquip)
	{
		// The effect object is made once, on first use, and reused after.
		if (m_pEquipEffect == null)
		{
			GameObject pEffect = Instantiate(EffectManager.GetInst().GetEffectObj("equipEffect")) as GameObject;
			pEffect.transform.parent = transform;
			pEffect.transform.localPosition = Vector3.zero;
			m_pEquipEffect = pEffect.GetComponent<game_equipEffect>();
		}
		m_pEquipEffect.gameObject.SetActive(true);
		m_pEquipEffect.RefreshEffect(pEquip);
		// The effect shows only if the unit's own renderer is showing.
		m_pEquipEffect.SetVisible(GetComponent<Renderer>().enabled);
		m_fEquipShowTime = SHOW_TIME;
	}

	public bool RemoveKey()
	{
		// Returns false when no key is left; otherwise one key is spent.
		if (m_iKeyCount <= 0)
			return false;
		m_iKeyCount--;
		return true;
	}

	public void SetVisible(bool isVisible)
	{
		// Includes inactive children, so renderers stay in step when they reactivate.
		foreach (Renderer pRenderer in GetComponentsInChildren<Renderer>(true))
			pRenderer.enabled = isVisible;
	}

	public void OnAlphaUpdate(float fAlpha)
	{
		foreach (tk2dBaseSprite pSprite in GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			Color kColor = pSprite.color;
			kColor.a = fAlpha;
			pSprite.color = kColor;
		}
	}

	// 내 화면에서 : 투명하거나 다른 부쉬에 숨은 (같은 부쉬라도 위장한) 유닛은 스캐너가 없으면 안 보인다
	public void RefreshVisible()
	{
		Unit pMe = m_pGameScene.m_pMe;
		bool isInBush = m_iBushGroup != 0 && !MapManager.GetInst().IsTrainMap();
		bool isHide = IsOnTransparent() || (m_iBushGroup != 0 && (m_iBushGroup != pMe.m_iBushGroup || IsOnCamouflage()));
		SetVisible(this == pMe || pMe.IsOnBuff(Buff.BuffType.Scanner) || !isHide);
		// Half alpha when transparent or in a bush on a map other than the train map; otherwise
		// m_fAlpha.
		OnAlphaUpdate(IsOnTransparent() || isInBush ? 0.5f : m_fAlpha);
	}
}
