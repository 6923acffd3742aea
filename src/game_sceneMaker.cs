/*
 * Runs one match scene in which every user gets a spawned character, and each sync step reported
 * by the match server drives the game forward. Start spawns one character per user, links its Unit
 * to a status slot on the HUD, places it at its start tile and points the follow camera at the
 * local player. MsgProcess handles each sync packet: it applies remote movement and actions, then
 * steps map objects, AI units and buffs by Globals.NET_DELDU, settles pending tagger handovers and
 * dropped users, and advances the countdown and notice timers. GameOver ranks each eliminated unit
 * and, once the local player is out or is the last one standing, sends results and opens the
 * result panel, from which reward, share, exit and observe actions follow. Flags such as
 * m_iStartCount, m_isGameOver, m_isUserGameEnd, m_isChangeTaggerMust and m_isDisCheck link these
 * paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class game_sceneMaker : MonoBehaviour
{
	public Unit m_pMe;
	public UIPanel m_pResultPanel;
	public UIButton m_pNormalSkillBtn;
	public UISprite m_pStartCountSpr;
	/// <summary>
	/// Adds up the sync step time passed to TimeStamp, so the start countdown moves once per full
	/// second of sync time rather than frame time.
	/// </summary>
	float m_fStartDeldu;

	/// <summary>
	/// Countdown value: 3, 2 and 1 show digit sprites, 0 shows the go sprite, and -1 removes the
	/// sprite and picks the first tagger. It then stays at -1, and AddEquipExplain reads -1 as
	/// "match started".
	/// </summary>
	int m_iStartCount = 3;
	/// <summary>
	/// Set in GameOver once only one unit is still in play; after that the result buttons leave the
	/// room instead of returning to observing.
	/// </summary>
	public bool m_isGameOver;


	public GameObject	m_pNoticeBox;

	public UILabel		m_pNoticeLabel;
	/// <summary>
	/// Seconds the notice labels stay visible. NoticeBoxArrived sets it to 2, and TimeStamp counts
	/// it down by the sync step.
	/// </summary>
	float	m_fNoticeLife;

	/// <summary>
	/// Spawned character objects in user index order; the tagger draws and the game-over counts
	/// scan this list.
	/// </summary>
	public List<GameObject> m_kCharList = new List<GameObject>();

	/// <summary>
	/// Keyed by each user's unique id. MsgProcess looks units up by JSON node name, so every node
	/// name must already be a key here, or the indexer throws.
	/// </summary>
	Dictionary<string, GameObject> m_kCharMap = new Dictionary<string, GameObject>();

	/// <summary>
	/// Indexed by user index, like m_pCharHPList, so both arrays need at least GetUserCount
	/// entries.
	/// </summary>
	public UILabel[] m_pCharStatusList;
	public UIProgressBar[] m_pCharHPList;
	string	m_strNoticeText;

	public GameObject	m_pScoreBtn;

	public GameObject m_pTutorialPanel;
	public GameObject m_pUIExplain;
	public GameObject[] m_pEquipExplains;
	/// <summary>
	/// Queue of EquipmentOwn or ReadyItem objects waiting for a free explain panel; the head is
	/// always handled first.
	/// </summary>
	List<object> m_kEquipExplainRunList;
	public GameObject m_pOkPanel;
	public GameObject m_pItemUseBtn;
	public GameObject m_pEmoticonToggleBtn;
	
	/// <summary>
	/// Set when no human players are left in play; MsgProcess then switches the game to single mode
	/// once and sends the local movement data.
	/// </summary>
	bool	m_isUserGameEnd;
	bool	m_isFirstSyncRecv;
	bool	m_isLevelUp;
	/// <summary>
	/// When true, ChangeTagger ignores the target's protective skill and ready item, so the
	/// handover cannot be cancelled.
	/// </summary>
	bool	m_isChangeTaggerMust;
	

	void Start()
	{
		// The music is switched only when the muteBgm preference is 0, which is also its default.
		if (PlayerPrefs.GetInt("muteBgm", 0) == 0)
		{
			SoundManager.GetSingleton().Stop("bgm_outgame");
			SoundManager.GetSingleton().Play("bgm_ingame", true);
		}

		// The tagger name label is the notice box's second child; it has to be fetched before it
		// is disabled just below.
		m_pTaggerNameLabel = m_pNoticeBox.transform.GetChild(1).GetComponent<UILabel>();
		m_isFirstSyncRecv = false;
		m_pNoticeLabel.enabled = false;
		m_pTaggerNameLabel.enabled = false;
		m_kEquipExplainRunList = new List<object>();

		BushManager.Destroy();

		HiddenConditionManager.GetInst().GameStart();

		PlayerManager.GetInst().ClearSpecialItem();


		// The map is created before any unit, because each unit reads its tile map from
		// m_pMapInst.
		MapManager.GetInst().m_pMapInst = Instantiate(MapManager.GetInst().m_pMap, Vector3.zero, Quaternion.identity) as GameObject;
		MapManager.GetInst().m_pTileMap = MapManager.GetInst().m_pMapInst.GetComponent<tk2dTileMap>();

		// All status slots are hidden first, then one is shown per user, so any unused slots stay
		// hidden.
		foreach( var pCharStatus in m_pCharStatusList)
		{
			pCharStatus.transform.parent.gameObject.SetActive(false);
		}
		
		for(int i=0; i<UserManager.GetInst().GetUserCount(); i++)
		{
			User pUser = UserManager.GetInst().GetUser(i);
			m_pCharStatusList[i].transform.parent.gameObject.SetActive(true);

			m_pCharStatusList[i].bitmapFont = LanguageManager.GetInst().GetNguiFontDataByUser(pUser);
			m_pCharStatusList[i].text = pUser.m_strId;

			int iGrade = pUser.m_iGradeBadge;
			m_pCharStatusList[i].transform.parent.FindChild("gradeBadge").GetComponent<UISprite>().spriteName = "ui_grade_" + iGrade;

			string strCountry = pUser.m_strNationCode;
			// A nation code that has no matching flag falls back to the "none" flag sprite.
			if (SubUtil.IsExistFlag(strCountry) == false)
				strCountry = "none";

			m_pCharStatusList[i].transform.parent.FindChild("country").GetComponent<UISprite>().spriteName = "game_flag_" + strCountry;

			UnityEngine.Object obj = CharManager.GetInst().GetCharObj(pUser.m_pCharInfo.GetChar().GetName());
			GameObject charObj = Instantiate(obj) as GameObject;
			// For computer users the prefab's Unit is replaced with ComUnit, which derives from
			// Unit. DestroyImmediate is needed because Destroy is deferred to the end of the
			// frame, and the GetComponent<Unit> call below would still find the removed component.
			if( pUser.m_isCom)
			{
				DestroyImmediate(charObj.GetComponent<Unit>());

				ComUnit pCom = charObj.AddComponent<ComUnit>();

				// Single games scale AI difficulty by the player's total games: fewer than 5 gives
				// level 1, 5 to 9 gives level 2, and 10 or more keeps the ComUnit default.
				if (PlayerManager.GetInst().SingleGame)
				{
					if (PlayerManager.GetInst().GetTotalGameCount() < 5)
						pCom.SetDifficultLevel(1);
					else if (PlayerManager.GetInst().GetTotalGameCount() < 10)
						pCom.SetDifficultLevel(2);
				}
			}
			Unit pUnit = charObj.GetComponent<Unit>();
			pUnit.m_pGameScene = this;
			pUnit.m_pUser = pUser;
			pUnit.m_pJoyStick = GameObject.Find("/GUI Camera/Joystick").GetComponent<CNJoystick>();
			pUnit.m_pTileMap = MapManager.GetInst().m_pMapInst.GetComponent<tk2dTileMap>();

			pUnit.m_pStatusHPBar = m_pCharHPList[i];
			pUnit.m_pStatusNameLabel = m_pCharStatusList[i];

			m_kCharMap[pUser.m_strUniqueId] = charObj;

			GameObject pShadow = Instantiate(EffectManager.GetInst().GetEffectObj("shadow")) as GameObject;
			pShadow.transform.parent = pUnit.transform;
			pUnit.m_pShadow = pShadow.GetComponent<tk2dSprite>();

			pUser.m_pUnit = pUnit;

			// The start position comes from the user's sequence number; it is written to the
			// transform and also passed to SetPosition, keeping the prefab's z.
			Vector2 vecPos = MapManager.GetInst().GetStartPos(pUser.m_iSequence);
			charObj.transform.localPosition = new Vector3(vecPos.x, vecPos.y, charObj.transform.localPosition.z);
			pUnit.SetPosition( new Vector3(vecPos.x, vecPos.y, charObj.transform.localPosition.z) );


			// Only the local player's unit gets the follow camera, which is snapped to the unit's
			// x and y with the camera's own z kept. It also gets fixed sorting orders: 6 for icon
			// and bars, 9 for the name's children, 10 for the name.
			if (pUser == UserManager.GetInst().m_pMe)
			{
				m_pMe = charObj.GetComponent<Unit>();
				
				tk2dTileMapDemoFollowCam pCam = GameObject.Find("/tk2dCamera").GetComponent<tk2dTileMapDemoFollowCam>();
				pCam.target = charObj.transform;

				Vector3 vPos = pCam.transform.localPosition;
				vPos.x = pUnit.transform.localPosition.x;
				vPos.y = pUnit.transform.localPosition.y;
				pCam.transform.localPosition = vPos;

				m_pMe.m_pLeftIcon.SortingOrder = 6;
				m_pMe.m_strNameLabel.SortingOrder = 10;

				for( int j=0; j<m_pMe.m_strNameLabel.transform.childCount; j++)
				{
					tk2dTextMesh pTxtMesh = m_pMe.m_strNameLabel.transform.GetChild(j).GetComponent<tk2dTextMesh>();
					pTxtMesh.SortingOrder = 9;
				}
				
				charObj.transform.FindChild("hpBar").GetComponent<tk2dSprite>().SortingOrder = 6;
				m_pMe.m_pMiniHpBar.clippedSpriteBar.SortingOrder = 6;
			}

			m_kCharList.Add(charObj);
		}
		
		// The tutorial hides the emoticon toggle and is handed this scene and the local unit.
		if (Tutorial.GetInst().IsEnable())
		{
			Tutorial.GetInst().OpenGameScene(this, m_pMe);
			m_pEmoticonToggleBtn.SetActive(false);
		}

		// In single and tutorial games FirstSyncReceived runs right here, instead of being
		// triggered by the first MsgProcess call.
		if( PlayerManager.GetInst().SingleGame || Tutorial.GetInst().IsEnable())
		{
			FirstSyncReceived();
		}
	}

	/// <summary>
	/// Marks sync as started, sends the local unit's movement and stamps the play start time. It
	/// then gathers the character ids of the occupied slots up to MAX_ROOM_USER, skipping null
	/// users, and sets a hidden condition value of 3 when all three listed ids are present.
	/// </summary>
	void FirstSyncReceived()
	{
		m_isFirstSyncRecv = true;
		m_pMe.SendMovingData();
		MatchServer.GetInst().m_fGamePlayTime = Time.realtimeSinceStartup;

		var kCharIdList = new List<int>();
		for (int i = 0; i < Globals.MAX_ROOM_USER; ++i)
		{
			if (UserManager.GetInst().GetUser(i) == null)
				continue;

			Debug.Log(UserManager.GetInst().GetUser(i).m_pCharInfo.GetChar().GetId());
			kCharIdList.Add(UserManager.GetInst().GetUser(i).m_pCharInfo.GetChar().GetId());
		}
		
		if( kCharIdList.Contains(104) && kCharIdList.Contains(205) && kCharIdList.Contains(140))
		{
			HiddenConditionManager.GetInst().SetValue(HiddenConditionManager.IRONBOY, 3);
		}
	}

	/// <summary>
	/// Each child node of pRef is named after a user's unique id and holds ddt plus a "share"
	/// object. The share object holds skill1, skill2 and itemUse flags, an optional emoticonUse
	/// that defaults to 0, and two-element pos and dir arrays.
	/// </summary>
	public void MsgProcess(System.Net.Json.JsonObjectCollection pRef)
	{
		if (!m_isFirstSyncRecv)
		{
			FirstSyncReceived();
		}
		
		foreach (System.Net.Json.JsonObjectCollection node in pRef)
		{
			var shareOb = (System.Net.Json.JsonObjectCollection)node["share"];
			GameObject charObj = m_kCharMap[node.Name];
			Unit pUnit = charObj.GetComponent<Unit>();

			int iDdt = int.Parse(node["ddt"].GetValue().ToString());

			bool isSkillOn = bool.Parse(shareOb["skill1"].GetValue().ToString());
			bool isNomalSkillOn = bool.Parse(shareOb["skill2"].GetValue().ToString());
			bool isItemUse = bool.Parse(shareOb["itemUse"].GetValue().ToString());
			int emoticonUse = shareOb["emoticonUse"] != null ? int.Parse(shareOb["emoticonUse"].GetValue().ToString()) : 0;

			System.Net.Json.JsonArrayCollection pos = (System.Net.Json.JsonArrayCollection)shareOb["pos"];
			float posX = float.Parse(pos[0].GetValue().ToString());
			float posY = float.Parse(pos[1].GetValue().ToString());
			System.Net.Json.JsonArrayCollection dir = (System.Net.Json.JsonArrayCollection)shareOb["dir"];
			float dirX = float.Parse(dir[0].GetValue().ToString());
			float dirY = float.Parse(dir[1].GetValue().ToString());
			float startTime = Time.realtimeSinceStartup;
			pUnit.RecvNetPos(new Vector3(posX, posY), new Vector3(dirX, dirY), isSkillOn, isNomalSkillOn, isItemUse, emoticonUse, iDdt);
			float gapTime = Time.realtimeSinceStartup - startTime;
		}
		MapObjectTimeStamp(Globals.NET_DELDU);	// 모든 클라이언트가 싱크마다 같은 곳에서 한 번


		// AI runs only after every received position is applied and map objects are stepped;
		// computer units that are out are skipped.
		for(int i=0; i<UserManager.GetInst().GetUserCount(); ++i)
		{
			User pUser = UserManager.GetInst().GetUser(i);
			if (pUser.m_isCom == false || pUser.m_pUnit.m_isOut)
				continue;

			float startTime = Time.realtimeSinceStartup;
			((ComUnit)pUser.m_pUnit).AIRecvNetPos(Globals.NET_DELDU);
			float gapTime = Time.realtimeSinceStartup - startTime;
		}


		// Two separate passes: every unit's buffs are updated before any unit's buff events run.
		// Users without a unit are skipped by the Unity null check.
		for(int i=0; i<UserManager.GetInst().GetUserCount(); ++i)
		{
			Unit pUnit = UserManager.GetInst().GetUser(i).m_pUnit;
			if (pUnit)
				pUnit.UpdateBuffs(Globals.NET_DELDU);
		}
		for(int i=0; i<UserManager.GetInst().GetUserCount(); ++i)
		{
			Unit pUnit = UserManager.GetInst().GetUser(i).m_pUnit;
			if (pUnit)
				pUnit.UpdateAllBuffEvent(Globals.NET_DELDU);
		}


		// m_isOnChangeNotMe is set by GameOver when an eliminated tagger leaves more than one unit
		// in play. The flag is cleared here and the handover happens on this sync. The handover is
		// forced only when the unit is both out and the tagger.
		for(int i=0; i<UserManager.GetInst().GetUserCount(); ++i)
		{
			Unit pUnit = UserManager.GetInst().GetUser(i).m_pUnit;
			if (pUnit.m_isOnChangeNotMe)
			{
				pUnit.m_isOnChangeNotMe = false;

				// 술래일 경우는 술래 넘기기 강제로 진행
				if (pUnit.m_isOut && pUnit.IsTagger())
				{
					m_isChangeTaggerMust = true;
				}
				else
				{
					m_isChangeTaggerMust = false;
				}
				ChangeTagger(pUnit, true);
			}
		}
		
		// A dropped user has its HP pushed far below zero and is flagged as a network drop before
		// CheckHP, so it goes through normal elimination. A pending handover for it is always
		// forced.
		Unit outUser = UserManager.GetInst().GetOutedUser();
		if (outUser != null)
		{
			outUser.OffsetHp(-999999f);
			outUser.m_isNetOutUser = true;
			outUser.CheckHP();
			outUser.AnimationUpdate(Vector3.zero);

			if (outUser.m_isOnChangeNotMe)
			{
				outUser.m_isOnChangeNotMe = false;
				m_isChangeTaggerMust = true;
				ChangeTagger(outUser, true);
			}
			
			// Counts every non-computer user in the list, whether out or not.
			int iPlayerCount = 0;
			for (int i = 0; i < UserManager.GetInst().GetUserCount(); ++i)
			{
				User pUser = UserManager.GetInst().GetUser(i);
				if (pUser.m_isCom == false)
					iPlayerCount++;
			}
			// 내가 바로 마지막 유저일 경우
			if (iPlayerCount == 1)
			{
				m_isUserGameEnd = true;
			}
		}
		
		// The current tagger's unit runs its tagger check once per sync.
		User pTagger = MapManager.GetInst().m_pTagger;
		if (pTagger != null)
		{
			GameObject taggerObj = m_kCharMap[pTagger.m_strUniqueId];
			taggerObj.GetComponent<Unit>().TaggerCheck();
		}

		// The countdown and notice timers advance by the same fixed step as the sync, so their
		// timing follows packets, not frames.
		TimeStamp(Globals.NET_DELDU);
		
		// After the switch to single mode, Update also drives Tutorial.Update every frame.
		if (m_isUserGameEnd && !PlayerManager.GetInst().SingleGame)
		{
			m_isUserGameEnd = false;

			PlayerManager.GetInst().SingleGame = true;
			m_pMe.SendMovingData();
		}
	}

	int	m_iReadyUserCount;
	bool m_isUnitAllReady;
	/// <summary>
	/// Counts calls rather than distinct units. It needs MAX_ROOM_USER calls, or 2 in the tutorial,
	/// and every call at or past that count sends standby again. Update does nothing until the
	/// threshold is reached.
	/// </summary>
	public void UnitReadyed(Unit pUnit)
	{
		int iNeedCnt = Globals.MAX_ROOM_USER;

		if (Tutorial.GetInst().IsEnable())
			iNeedCnt = 2;
		
		m_iReadyUserCount++;
		if (m_iReadyUserCount >= iNeedCnt)
		{
			m_isUnitAllReady = true;
			MatchServer.GetInst().Send("{\"api\":\"standby\"}");
		}
	}

	void TimeStamp(float fDeldu)
	{
		// Start Count
		m_fStartDeldu += fDeldu;
		// If, for example, each step were 0.25, four calls would drop the count by one. The
		// accumulator then resets to 0, so any leftover beyond 1.0 is dropped.
		if (m_fStartDeldu >= 1.0f && m_iStartCount >= 0)
		{
			m_fStartDeldu = 0.0f;
			m_iStartCount--;
			if (m_iStartCount > 0)
			{
				m_pStartCountSpr.spriteName = "game_count" + m_iStartCount;
			}
			else if (m_iStartCount == 0)
			{
				m_pStartCountSpr.spriteName = "game_countgo";
				SoundManager.GetSingleton().PlayShot("snd_gogogo");
			}
			else
			{
				// When the count reaches -1, AddEquipExplain is called once per explain panel, so
				// up to that many queued explains start together. Destroy is deferred to the end
				// of the frame, so the MakePixelPerfect call below still reaches the sprite.
				Destroy(m_pStartCountSpr.gameObject);
				RandomPickTagger();
				for (int i = 0; i < m_pEquipExplains.Length; ++i)
				{
					AddEquipExplain(null);
				}
			}
			m_pStartCountSpr.MakePixelPerfect();
		}

		// When the notice life runs out, both notice labels are hidden; the box itself slides out
		// on its own tween.
		if (m_fNoticeLife > 0.0f)
		{
			m_fNoticeLife -= fDeldu;
			if (m_fNoticeLife <= 0.0f)
			{
				m_fNoticeLife = 0.0f;
				m_pNoticeLabel.enabled = false;
				m_pTaggerNameLabel.enabled = false;
			}
		}
	}

	/// <summary>
	/// Walks every tile prefab entry and steps only those on the object layer whose prefab name
	/// contains "sp" or "Box". Each one is stepped through the ObjBase script cached for that
	/// prefab, so an entry matching both substrings is still stepped once.
	/// </summary>
	public void MapObjectTimeStamp(float fDeldu)
	{
		int mapX = 0;
		int mapY = 0;
		int layer = 0;
		GameObject prefabOfTile = null;
		tk2dTileMap pTileMap = MapManager.GetInst().m_pTileMap;
		for (int i = 0; i < pTileMap.GetTilePrefabsListCount(); i++)
		{
			pTileMap.GetTilePrefabsListItem(i, ref mapX, ref mapY, ref layer, ref prefabOfTile);
			if (layer == MapManager.m_iObjLayerNum && prefabOfTile)
			{
				if (prefabOfTile.name.Contains("sp") || prefabOfTile.name.Contains("Box"))
				{
					ObjBase pObjScript = ObjManager.GetInst().GetObjCache(prefabOfTile).m_pBaseScript;
					pObjScript.TimeStamp(fDeldu);
				}
			}
		}
	}

	/// <summary>
	/// Coroutine for StartCoroutine. It waits to the end of the frame between resetting the tween
	/// and replaying it, so the reset scale takes effect first.
	/// </summary>
	public IEnumerator PlayItemEatAni()
	{
		m_pItemUseBtn.transform.GetChild(0).GetComponent<TweenScale>().ResetToBeginning();
		yield return new WaitForEndOfFrame();
		m_pItemUseBtn.transform.GetChild(0).GetComponent<TweenScale>().enabled = true;
		m_pItemUseBtn.transform.GetChild(0).GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// Keeps drawing indices from Chemi.Random until it hits a unit that is not out. Tag type 0
	/// marks this opening pick, and the chosen unit is tagged and given a full SP fill.
	/// </summary>
	void RandomPickTagger()
	{
		while (true)
		{
			int iNum = Chemi.Random.Range(0, m_kCharList.Count - 1);
			Unit unit = m_kCharList[iNum].GetComponent<Unit>();
			if (unit.m_isOut == false)
			{
				unit.m_iTagType = 0;
				unit.TagMe();
				unit.SpMaxFill();
				break;
			}
		}
	}

	UILabel m_pTaggerNameLabel;

	public UISprite m_pTent;
	Unit m_pCurTagger;
	/// <summary>
	/// Returns without a handover unless more than one unit is in play. With bNotMe set, pUnit
	/// itself is never chosen, and the current tagger can be chosen only when exactly two units
	/// remain. A unit that is not out ends the loop even when its skill value or DefenceChange item
	/// cancels the handover, so there is no redraw. Unforced handovers use tag type 2; a forced one
	/// from an out tagger uses 3.
	/// </summary>
	public void ChangeTagger(Unit pUnit, bool bNotMe)
	{
		Unit pTaggerUnit = MapManager.GetInst().m_pTagger.m_pUnit;

		int iUnitCount = 0;
		foreach (var kUnit in pUnit.m_pGameScene.m_kCharList)
		{
			Unit unit = kUnit.GetComponent<Unit>();
			if( unit && unit.m_isOut == false)
			{
				iUnitCount++;
			}
		}

		while (iUnitCount > 1)
		{
			int iNum = Chemi.Random.Range(0, pUnit.m_pGameScene.m_kCharList.Count - 1);
			GameObject charObj = pUnit.m_pGameScene.m_kCharList[iNum];

			if( bNotMe == true && charObj == pUnit.gameObject )
			{
				continue;
			}

			if (charObj == pTaggerUnit.gameObject && (bNotMe == false || iUnitCount > 2))
			{
				continue;
			}

			Unit unit = charObj.GetComponent<Unit>();
			if (unit.m_isOut == false)
			{
				bool isChangeStop = false;

				if (m_isChangeTaggerMust == false)
				{
					float fChangeTaggerInvalidity = unit.m_pUser.GetSkillValuePer(Skill.SkillType.ChangeTaggerInvalidity, 0, pUnit);
					if (fChangeTaggerInvalidity > 0.0f)
					{
						isChangeStop = true;
					}
					if (unit.m_pUser.ReadyItemActive(ReadyItem.ItemType.DefenceChange))
					{
						isChangeStop = true;
					}
					
					unit.m_iTagType = 2;
				}
				else
				{
					if (pUnit.m_isOut && pUnit.IsTagger())
					{
						unit.m_iTagType = 3;
					}
				}

				if (isChangeStop == false)
				{
					pUnit.ChangeTagger(pTaggerUnit, unit);
				}
				break;
			}
		}
	}

	public void TaggerChanged(Unit pUnit)
	{
	}

	/// <summary>
	/// Coroutine: after fDelay it shows the result panel, hides its loading view and moves the GUI
	/// camera to depth 1.5. The streak label shows the current win streak on a win, or the old
	/// streak plus one on a loss.
	/// </summary>
	public IEnumerator ShowGameOverUI(float fDelay, bool isWin, int iRank, int iRemainHp, int iSpCount, int iKill, int iDayBonus, int iGettedRp)
	{
		yield return new WaitForSeconds(fDelay);
		
		m_pResultPanel.gameObject.SetActive(true);
		m_pResultPanel.transform.FindChild("loading").gameObject.SetActive(false);

		GameObject.Find("/GUI Camera").GetComponent<Camera>().depth = 1.5f;

		UILabel pWinCntLabel = m_pResultPanel.transform.FindChild("resultBg").FindChild("winCnt").GetComponent<UILabel>();
		if( isWin)
		{
			pWinCntLabel.gradientTop	= new Color(1.0f, 1.0f, 1.0f);
			pWinCntLabel.gradientBottom = new Color(245.0f/255.0f, 190.0f/255.0f, 70.0f/255.0f);
			pWinCntLabel.color			= new Color(251.0f/255.0f, 1.0f, 0.0f);
			pWinCntLabel.effectColor	= new Color(85.0f/255.0f, 45.0f/255.0f, 0.0f);

			

			pWinCntLabel.text = LanguageManager.GetInst().GetText("SURVIVALCOUNT_WIN", PlayerManager.GetInst().WinRepeatCnt.ToString());
		}
		else
		{
			pWinCntLabel.gradientTop	= new Color(1.0f, 1.0f, 1.0f);
			pWinCntLabel.gradientBottom = new Color(1.0f, 1.0f, 1.0f);
			pWinCntLabel.color			= new Color(1.0f, 1.0f, 1.0f);
			pWinCntLabel.effectColor	= new Color(38.0f/255.0f, 38.0f/255.0f, 38.0f/255.0f);
			pWinCntLabel.text = LanguageManager.GetInst().GetText("SURVIVALCOUNT_LOSE", (PlayerManager.GetInst().m_iOldWinRepeatCnt + 1).ToString());
		}

		var medalSprite = m_pResultPanel.transform.FindChild("resultBg").FindChild("rankImg").GetComponent<UISprite>();
		// The medal sprite is chosen by rank; rank 2, for example, gives "lobby_medal2".
		medalSprite.spriteName = "lobby_medal" + iRank;

		UISprite pCharImg = m_pResultPanel.transform.FindChild("resultBg").FindChild("charImg").GetComponent<UISprite>();
		if( isWin )
		{
			var pFireWork = m_pResultPanel.transform.FindChild("resultBg").FindChild("eft_Win").gameObject;
			pFireWork.SetActive(true);
			pFireWork.GetComponent<ParticleSystem>().Play();
			pCharImg.spriteName = "char_" + m_pMe.m_pUser.m_pCharInfo.GetChar().GetName() + "_thumnail";
		}
		else
		{
			pCharImg.spriteName = "result_lose_thumbnail";
		}
		pCharImg.MakePixelPerfect();

		Transform	pResultSpr = m_pResultPanel.transform.FindChild("resultBg").FindChild("resultSpr");
		pResultSpr.GetComponent<UISprite>().spriteName = isWin ? "result_win" : "result_lose";
		pResultSpr.GetComponent<UISprite>().MakePixelPerfect();

		Transform pDataGrid = m_pResultPanel.transform.FindChild("resultBg").FindChild("DataGrid");
		pDataGrid.FindChild("rank").FindChild("number").GetComponent<UILabel>().text		= ExpTable.GetInst().GetRankRankPoint(iRank).ToString();
		pDataGrid.FindChild("hpPoint").FindChild("number").GetComponent<UILabel>().text		= iRemainHp.ToString();
		pDataGrid.FindChild("spCount").FindChild("number").GetComponent<UILabel>().text		= iSpCount.ToString();
		// Kills are shown times 100; 3 kills show as 300.
		pDataGrid.FindChild("killCount").FindChild("number").GetComponent<UILabel>().text	= (iKill * 100).ToString();
		pDataGrid.FindChild("dayBonus").FindChild("number").GetComponent<UILabel>().text	= iDayBonus.ToString();


		bool isAndroid = false;
		isAndroid = true;
		m_pResultPanel.transform.FindChild("resultBg").FindChild("Facebook").gameObject.SetActive(isAndroid && isWin && !Tutorial.GetInst().IsEnable());



		UILabel pScoreLabel = m_pResultPanel.transform.FindChild("resultBg").FindChild("GetRp").FindChild("getRP").GetComponent<UILabel>();
		pScoreLabel.text = iGettedRp.ToString();
		
		// 신기록!!
		UILabel pBestScoreLabel = m_pResultPanel.transform.FindChild("resultBg").FindChild("TotalRP").FindChild("totalRP").GetComponent<UILabel>();
		// A new best score copies the best-score label's colours onto the gained-score label and
		// is stored, so the total label below always shows the updated best.
		if (iGettedRp > PlayerManager.GetInst().GetBestScore())
		{
			pScoreLabel.color		= pBestScoreLabel.color;
			pScoreLabel.effectColor = pBestScoreLabel.effectColor;
			PlayerManager.GetInst().SetBestScore(iGettedRp);
			
		}
		pBestScoreLabel.text = PlayerManager.GetInst().GetBestScore().ToString();

		
		
		// Both leaderboard reports go through Unity's Social API, and only when the channel login
		// is active.
		if (PlayerManager.GetInst().IsChannelLogined)
			Social.ReportScore(PlayerManager.GetInst().GetBestScore(), "LEADERBOARD_BEST_SCORE_ID", (bool success) => { print("LeaderBoard1 : " + success); });
		if (PlayerManager.GetInst().IsChannelLogined)
			Social.ReportScore(PlayerManager.GetInst().WinRepeatCnt, "LEADERBOARD_WIN_REPEAT_ID", (bool success) => { print("LeaderBoard2 : " + success); });
		
		QuestTable.GetInst().QuestCheckWinRepeatCnt(PlayerManager.GetInst().WinRepeatCnt);
		QuestTable.GetInst().QuestCheckBestScore(PlayerManager.GetInst().GetBestScore());
		QuestTable.GetInst().QuestCheckTotalScore(PlayerManager.GetInst().GetTotalScore());
		// log

		PlayerManager.GetInst().LogSpCount = iSpCount;
		PlayerManager.GetInst().LogLastRank = iRank;


		RefreshResultOkBtn();
	}

	/// <summary>
	/// The observer button is shown while the match is still running and hidden once it is over.
	/// </summary>
	void RefreshResultOkBtn()
	{
		Transform pObserverBtn = m_pResultPanel.transform.FindChild("resultBg").FindChild("observerBtn");
		
		if (m_isGameOver)
		{
			pObserverBtn.gameObject.SetActive(false);
		}
		else
		{
			pObserverBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Counts units still in play and how many of those are human; a network-dropped unit is taken
	/// off the human count. The eliminated unit's rank is that count plus one: with 3 units still
	/// in play it gets rank 4. When exactly one unit remains, that unit gets rank 1 and the game is
	/// over.
	/// </summary>
	public void GameOver(Unit pUnit)
	{
		int iNormalCount = 0;
		Unit pNotOutUnit = null;
		int iInGameUserCount = 0;
		foreach (var kCharObj in m_kCharList)
		{
			Unit tempUnit = kCharObj.GetComponent<Unit>();
			if( tempUnit && tempUnit.m_isOut == false)
			{
				iNormalCount++;
				pNotOutUnit = tempUnit;

				ComUnit com = kCharObj.GetComponent<ComUnit>();
				if (com == null)
					iInGameUserCount++;
			}
		}
		if (pUnit.m_isNetOutUser)
			iInGameUserCount--;

		if (iNormalCount == 1)
			m_isGameOver = true;

		pUnit.m_pUser.m_iRank = iNormalCount+1;

		if (m_isGameOver)
		{
			pNotOutUnit.m_pUser.m_iRank = 1;

			// If the player had closed the results to observe, ScoreBtn reopens them; otherwise
			// only the observer button is refreshed.
			if (m_pScoreBtn.activeSelf)
				ScoreBtn();
			else
				RefreshResultOkBtn();
		}


		if (m_pMe == pUnit)
		{
			int iGoldAdder, iRankingPoint, iDayBonus;
			pUnit.m_pUser.GameEndSetReward( pUnit.m_pUser.m_iRank , out iGoldAdder, out iRankingPoint, out iDayBonus);
			SetTentColor(Color.black);

			m_pEmoticonToggleBtn.SetActive(false);

			if( !Tutorial.GetInst().IsEnable())
				MatchServer.GetInst().SendResultInfo(m_pMe.m_pUser.m_iRank, (int)m_pMe.GetHp(), m_pMe.m_pUser.m_fGamePlayTime, m_pMe.GetAcquireSp(), m_pMe.m_iKillCount);

			SoundManager.GetSingleton().PlayShot("snd_lose");
			if( !Tutorial.GetInst().IsEnable())
				StartCoroutine(ShowGameOverUI(3.0f, false, m_pMe.m_pUser.m_iRank, (int)m_pMe.GetHp(), m_pMe.GetAcquireSp(), m_pMe.m_iKillCount, iDayBonus, iRankingPoint));
		}
		else if (m_pMe.m_isOut == false && iNormalCount == 1)
		{
			// The hidden condition gets the winner's HP rounded to the nearest integer, for
			// example 37.6 gives 38.
			HiddenConditionManager.GetInst().SetValue(HiddenConditionManager.VIKINGRULES, (int)(m_pMe.GetHp() + 0.5f));

			int iGoldAdder, iRankingPoint, iDayBonus;
			m_pMe.m_pUser.GameEndSetReward( m_pMe.m_pUser.m_iRank, out iGoldAdder, out iRankingPoint, out iDayBonus);
			SetTentColor(Color.black);

			if (!Tutorial.GetInst().IsEnable())
				MatchServer.GetInst().SendResultInfo(m_pMe.m_pUser.m_iRank, (int)m_pMe.GetHp(), m_pMe.m_pUser.m_fGamePlayTime, m_pMe.GetAcquireSp(), m_pMe.m_iKillCount);

			SoundManager.GetSingleton().PlayShot("snd_win");
			if (!Tutorial.GetInst().IsEnable())
				StartCoroutine(ShowGameOverUI(3.0f, true, m_pMe.m_pUser.m_iRank, (int)m_pMe.GetHp(), m_pMe.GetAcquireSp(), m_pMe.m_iKillCount, iDayBonus, iRankingPoint));
			else
				Tutorial.GetInst().GameResult();
		}

		if (m_isGameOver)
		{
			pNotOutUnit.Win();
			pNotOutUnit.AnimationUpdate(Vector3.zero);
		}

		if (iInGameUserCount <= 0)
		{
			m_isUserGameEnd = true;
		}

		// An eliminated tagger with others still in play is flagged, and MsgProcess does the
		// handover on the next sync.
		if (pUnit.IsTagger() == true)
		{
			if (iNormalCount > 1)
				pUnit.m_isOnChangeNotMe = true;
		}
	}

	/// <summary>
	/// Reopens the results from observer mode and restores GUI camera depth 1.5.
	/// </summary>
	public void ScoreBtn()
	{
		RefreshResultOkBtn();
		
		m_pScoreBtn.SetActive(false);
		m_pResultPanel.gameObject.SetActive(true);

		GameObject.Find("/GUI Camera").GetComponent<Camera>().depth = 1.5f;
	}

	public void ExitBtn()
	{
		ExitRoom();
	}

	/// <summary>
	/// While the match runs, closing the results shows the score button and sets GUI camera depth
	/// to 3.0 for watching; after game over it leaves the room.
	/// </summary>
	public void ResultOkBtn()
	{
		if (m_isGameOver)
			ExitRoom();
		else
		{
			m_pResultPanel.gameObject.SetActive(false);
			m_pScoreBtn.SetActive(true);
			GameObject.Find("/GUI Camera").GetComponent<Camera>().depth = 3.0f;
		}
	}

	/// <summary>
	/// A null argument queues nothing and only tries to run the queue. Before the countdown reaches
	/// -1, entries just wait in the queue.
	/// </summary>
	public void AddEquipExplain(object pEo)
	{
		if (pEo != null)
			m_kEquipExplainRunList.Add(pEo);

		if (m_iStartCount == -1)
			RunEquipExplainQueue();
	}

	/// <summary>
	/// Plays the head entry on the first ready panel and removes it; if no panel is ready, the head
	/// stays for a later call. A head of neither type is still removed once a ready panel is found.
	/// </summary>
	public void RunEquipExplainQueue()
	{
		if (m_kEquipExplainRunList.Count <= 0)
			return;

		EquipmentOwn pEo = (m_kEquipExplainRunList[0] as EquipmentOwn);
		ReadyItem pReadyItem = (m_kEquipExplainRunList[0] as ReadyItem);

		for (int i = 0; i < m_pEquipExplains.Length; ++i)
		{
			GameObject pExplain = m_pEquipExplains[i];
			game_equipExplain pGEE = pExplain.GetComponent<game_equipExplain>();
			if (pGEE.m_isReady)
			{
				if (pEo != null)
					pGEE.Play(pEo);
				else if( pReadyItem != null)
					pGEE.Play(pReadyItem);

				m_kEquipExplainRunList.RemoveAt(0);
				break;
			}
		}
	}

	/// <summary>
	/// Shows the loading view before leaving; tutorial games clear the tutorial instead of going to
	/// the lobby.
	/// </summary>
	void ExitRoom()
	{
		m_pResultPanel.transform.FindChild("loading").gameObject.SetActive(true);
		m_pResultPanel.transform.FindChild("resultBg").gameObject.SetActive(false);
		if( !Tutorial.GetInst().IsEnable())
			MatchServer.GetInst().GoToLobby();
		else
			Tutorial.GetInst().Clear();
	}
	
	public void RequestWebGameEnd()
	{
		StartCoroutine(RequestWebReward());
	}

	/// <summary>
	/// Posts the reward id and only the first completed hidden condition id, if there is one. On a
	/// request error, or on a parse failure, the result panel closes and m_isDisCheck is set, so
	/// the OK panel's button goes to the lobby. On success the rank is recorded and an analytics
	/// event named EndGameS or EndGameM is sent.
	/// </summary>
	IEnumerator RequestWebReward()
	{
		var pData = new System.Net.Json.JsonObjectCollection();
		pData.Add(new System.Net.Json.JsonStringValue("srl", MatchServer.GetInst().m_strRewardId));
		
		int[] aHiddenArray = HiddenConditionManager.GetInst().GetCompleteList(m_pMe.m_pUser.m_pCharInfo.GetChar().GetId(), m_pMe.m_pUser.m_iRank == 1);
		if (aHiddenArray.Length > 0)
		{
			pData.Add(new System.Net.Json.JsonNumericValue("ccId", aHiddenArray[0]));
		}


		string strApi = "room/reward";


		
		WWW pRewardReq = WServer.GetInst().RequestT(strApi, pData.ToString() );
		yield return pRewardReq;

		print(pRewardReq.text);

		bool bSuccess = PlayerManager.GetInst().ParseRewardData(pRewardReq.text);
		if (pRewardReq.error != null)
		{
			m_pResultPanel.gameObject.SetActive(false);
			m_isDisCheck = true;
			OpenOkPanel(pRewardReq.error);

			PlayerManager.GetInst().WebRequestNetError(pRewardReq, strApi);
		}
		else if (bSuccess)
		{
			PlayerManager.GetInst().LastRank = m_pMe.m_pUser.m_iRank;

			// Analytics
			var eventStr = "EndGame" + (PlayerManager.GetInst().LogIsSingleGame ? "S" : "M");
			var eventDic = new Dictionary<string, object>();
			eventDic.Add("userCnt", PlayerManager.GetInst().LogGameUserCnt);
			eventDic.Add("rank", PlayerManager.GetInst().LogLastRank);
			eventDic.Add("survivalCnt", PlayerManager.GetInst().WinRepeatCnt);
			eventDic.Add("rewardGold", PlayerManager.GetInst().GetGoldAdder());
			eventDic.Add("spCount", PlayerManager.GetInst().LogSpCount);
			eventDic.Add("charId", "charId:" + PlayerManager.GetInst().GetCurCharacter().GetChar().GetId().ToString());
			eventDic.Add("nation", PlayerManager.GetInst().m_strNationCode);
			UnityEngine.Analytics.Analytics.CustomEvent(eventStr, eventDic);
		}
		else
		{
			print("RewardFail");
			m_pResultPanel.gameObject.SetActive(false);
			m_isDisCheck = true;
			OpenOkPanel("보상요청이 실패했습니다.");
			PlayerManager.GetInst().WebRequestError(pRewardReq, strApi);
		}
	}

	/// <summary>
	/// Logs in with publish permission when needed; sharing then happens from LoginCallback only
	/// after a successful login.
	/// </summary>
	public void CallFBLoginForPublish()
	{
		if (!FB.IsLoggedIn)
		{
			FB.Login("publish_actions", LoginCallback);
		}
		else
		{
			Share();
		}
	}
	
	private void Share()
	{
		// Counts as a best score when the current win streak equals the stored maximum; that
		// choice selects the title text key, the image and the analytics flag (1 or 0).
		bool isBestScore = PlayerManager.GetInst().WinRepeatCnt == PlayerManager.GetInst().WinRepeatCntMax;
		
		string strTitleType = "FACEBOOK_SHARE_TITLE";
		if (isBestScore)
			strTitleType = "FACEBOOK_SHARE_TITLE_BEST";

		string strTitle = LanguageManager.GetInst().GetText(strTitleType, PlayerManager.GetInst().WinRepeatCnt.ToString());
		string strContent = LanguageManager.GetInst().GetText("FACEBOOK_SHARE_BODY");
		string strCaption = LanguageManager.GetInst().GetText("FACEBOOK_SHARE_CAPTION");
		string strMarketLink = LanguageManager.GetInst().GetMarketLink();

		string strImageUrl = "http://game-assets.example/sns/fb_survival.png";
		if (isBestScore)
			strImageUrl = "http://game-assets.example/sns/fb_new_record.png";
		
		FB.Feed("", strMarketLink, strTitle, strCaption, strContent, strImageUrl, "", "", "", "", null, null);

		var eventStr = "Share-Facebook";
		var eventDic = new Dictionary<string, object>();
		eventDic.Add("isBestScore", isBestScore ? 1 : 0);
		UnityEngine.Analytics.Analytics.CustomEvent(eventStr, eventDic);
	}

	private void LoginCallback(FBResult result)
	{
		if (result.Error != null)
		{
			print("Error Response:\n" + result.Error);
		}
		else if (!FB.IsLoggedIn)
		{
			print("Login cancelled by Player");
		}
		else
		{
			print("Login was successful!");
			Share();
		}
	}

	/// <summary>
	/// Stops any pending slide-out, hides the labels and resets the box to y 260, then bounces it
	/// to y 220 over 0.5 s. iTween then calls NoticeBoxArrived by name on this object; the text and
	/// target unit are stored for that call.
	/// </summary>
	public void NoticeText(Unit pTargetUnit, string text)
	{
		iTween.StopByName(m_pNoticeBox, "TextBoxOut");
		m_fNoticeLife = 0.0f;
		m_strNoticeText = text;
		m_pNoticeLabel.enabled = false;
		m_pTaggerNameLabel.enabled = false;
		m_pCurTagger = pTargetUnit;
		m_pNoticeBox.transform.localPosition = new Vector3(0, 260.0f, 0.0f);

		iTween.MoveTo(m_pNoticeBox, iTween.Hash("name", "TextBoxIn", "position", new Vector3(0, 220.0f, 0.0f), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce,
			"oncomplete", "NoticeBoxArrived", "oncompletetarget", gameObject));
	}

	public void SetTentColor(Color kColor)
	{
		m_pTent.color = kColor;
	}

	/// <summary>
	/// Shows the stored text and the target user's id in that user's font, keeps them for 2 s
	/// through TimeStamp, and schedules a slide back to y 260 after a 2 s delay. The slide is named
	/// TextBoxOut so a new notice can stop it.
	/// </summary>
	void NoticeBoxArrived()
	{
		m_pNoticeLabel.enabled = true;
		m_pTaggerNameLabel.enabled = true;

		m_pNoticeLabel.text = m_strNoticeText;
		m_pTaggerNameLabel.bitmapFont = LanguageManager.GetInst().GetNguiFontDataByUser(m_pCurTagger.m_pUser);
		m_pTaggerNameLabel.text = m_pCurTagger.m_pUser.m_strId;
		m_fNoticeLife = 2.0f;
		TweenScale pTw = m_pNoticeLabel.GetComponent<TweenScale>();
		pTw.ResetToBeginning();
		pTw.Play(true);
		
		TweenScale pTw2 = m_pTaggerNameLabel.GetComponent<TweenScale>();
		pTw2.ResetToBeginning();
		pTw2.Play(true);
		
		iTween.MoveTo(m_pNoticeBox, iTween.Hash("name", "TextBoxOut", "position", new Vector3(0, 260.0f, 0.0f), "islocal", true, "time", 0.5f, "delay", 2.0f, "easetype", iTween.EaseType.easeOutBounce));
	}

	void Update()
	{
		// The back key closes the OK panel, then acts on the result panel unless its loading view
		// is showing: it exits after game over, and otherwise returns to observing.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_pOkPanel.activeSelf)
				OnOkPanelOkBtn();
			
			if (m_pResultPanel.gameObject.activeSelf && !m_pResultPanel.transform.FindChild("loading").gameObject.activeSelf)
			{
				if (m_isGameOver)
					ExitBtn();
				else
					ResultOkBtn();
			}
			
		}

		// Until UnitReadyed reaches its count, nothing below runs in any frame.
		if (m_isUnitAllReady == false)
		{
			print("Dangerous");
			return;
		}

		if (Tutorial.GetInst().IsEnable() || PlayerManager.GetInst().SingleGame)
		{
			Tutorial.GetInst().Update();
		}
		if (!Tutorial.GetInst().IsEnable())
		{
			MatchServer.GetInst().Update();
			
		
			if (MatchServer.GetInst().m_isDisconnected && m_isDisCheck == false)
			{
				// 연결안될때 바로 서버를 끊어버렸을 경우, (CS_SESSION_TERMINATED)
				// ExitRoom 이벤트가 불린다. 연결끊기 메시지가 잠시뒤에 떠야하는데 메시지가
				// 창끄기랑 겹쳐서 바로 떠버리는 현상이 있다. 일정시간 후 메시지가
				// 뜨게 함으로서 이문제를 해결한다.
				// 때문에 Update 문에서 처리해야 한다. Coroutine 이 꼭필요.
				m_isDisCheck = true;
				StartCoroutine(CheckDisconnected());
			}
		}
	}

	/// <summary>
	/// Once set, the OK panel's button sends the player to the lobby and the disconnect popup is
	/// not scheduled again; it is set by disconnects and by failed reward requests.
	/// </summary>
	bool m_isDisCheck = false;
	IEnumerator CheckDisconnected()
	{
		// delay 가 필요하다.
		yield return new WaitForSeconds(1.0f);

		OpenOkPanel(LanguageManager.GetInst().GetText("DISCONNECTED"));
	}

	public void OpenOkPanel(string strText)
	{
		m_pOkPanel.SetActive(true);
		m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
	}

	/// <summary>
	/// Unity passes true when the app pauses and false when it resumes; the room is left on the
	/// false call. Nothing is done for a local unit that is out or has won, or in the tutorial.
	/// </summary>
	void OnApplicationPause(bool focusStatus)
	{
		if (m_pMe.m_isOut || m_pMe.m_isWin)
		{
			return;
		}
		if (Tutorial.GetInst().IsEnable())
		{
			return;
		}

		if (focusStatus == false)
		{
			MatchServer.GetInst().ExitRoom();
		}
	}

	/// <summary>
	/// After a disconnect or a reward failure, the button goes to the lobby and the panel stays
	/// open; otherwise it just closes the panel.
	/// </summary>
	public void OnOkPanelOkBtn()
	{
		if (m_isDisCheck)
		{
			MatchServer.GetInst().GoToLobby();
			return;
		}
		m_pOkPanel.SetActive(false);
	}

	void SingleUpdateWithNetDeldu()
	{
		
	}

	void FixedUpdate()
	{
		
	}

	public void TuturialNextStepTouch()
	{
		Tutorial.GetInst().NextStepTouch();
	}
}
