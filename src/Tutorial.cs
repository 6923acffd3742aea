/*
 * Runs a scripted single-player tutorial match as a step-driven state machine. StartTutorial
 * builds match-server messages as JSON strings and feeds them to MatchServer.MsgProcess: a match
 * holding only the player, an AI opponent joining, and a start on a fixed map. OpenGameScene binds
 * the scene and runs step 0. StepProcess performs the current step's UI and unit actions and sets
 * m_iNextStep, and NextStepTouch moves to it. That move comes from outside calls, from the timers
 * counted down in Update, or from game callbacks such as CheckPointIn, EatItemBox and TagEvent,
 * which advance only when m_iStep equals the step they wait for. Update also sends the player's
 * received movement back through MatchServer as sync messages unless m_isDelduLock is set, and
 * Clear ends the run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Json;
using System;
using Algorithms;
using Facebook.MiniJSON;
internal class Tutorial
{
	/// <summary>
	/// Created on the first GetInst call and reused afterwards, so fields keep their values between
	/// runs; StartTutorial resets the point and SP counters and OpenGameScene resets the step.
	/// </summary>
	private static Tutorial				m_pInst				= null;
	/// <summary>
	/// Set by StartTutorial and cleared by Clear.
	/// </summary>
	private bool						m_isEnable;
	/// <summary>
	/// Set by RecvMovingData and cleared when SendSingleMovingData forwards the data, so each
	/// received collection is sent at most once.
	/// </summary>
	private bool				 		m_isRecved;
	/// <summary>
	/// Time of the last sync tick; Update advances it in whole NET_DELDU steps.
	/// </summary>
	private float						m_fMsgTime;
	/// <summary>
	/// Current step; its values are the case labels of StepProcess (0, 1, 2, 3, 10, 20 … 560), not
	/// consecutive numbers.
	/// </summary>
	private int							m_iStep				= 0;

	//step/////////////////////////////////////////////////////////////

	private bool						m_isDelduLock;
	/// <summary>
	/// SP pickups by the player since StartTutorial.
	/// </summary>
	private int							m_iSpEatCount;
	/// <summary>
	/// Seconds left before m_isNewLockValue is copied into m_isDelduLock; 0 means nothing is
	/// pending.
	/// </summary>
	private float						m_fLockCtrlTime;
	private bool						m_isNewLockValue;
	/// <summary>
	/// Seconds left before Update calls NextStepTouch; 0 means no timed advance is pending.
	/// </summary>
	private float						m_fNextStepTime;
	/// <summary>
	/// When set, the next NextStepTouch only closes the exception notice and unlocks the player
	/// instead of advancing.
	/// </summary>
	private bool						m_isJustCloseNextStep;
	/// <summary>
	/// Step that the next advance moves to; each StepProcess case sets it.
	/// </summary>
	private int							m_iNextStep;
	/// <summary>
	/// Check point the player is inside, or 0 when outside. It latches, so a single entry fires
	/// only once.
	/// </summary>
	private int							m_iLastPointId;

	//object///////////////////////////////////////////////////////////

	private JsonObjectCollection		m_pRecvCol;
	private game_sceneMaker				m_pGameScene;
	private game_tutorialMaker			m_pTutorialScene;
	private Unit						m_pMe;
	private User						m_pComUser;
	private ComUnit						m_pCom;
	/// <summary>
	/// Transparent buff put on the AI at step 300; step 350 ends it by zeroing its duration.
	/// </summary>
	private Buff						m_pComTPBuff;
	/// <summary>
	/// Item box opened at step 460; step 480 re-enables its progress bar and may move the player
	/// onto it.
	/// </summary>
	private ItemBox_obj					m_pMyCurseBox;
	/// <summary>
	/// Text of the latest step that gave control to the player; ExceptionMsg shows it when the
	/// player reaches a check point at the wrong step.
	/// </summary>
	private string						m_strExceptionMsg;
	public static Tutorial GetInst()
	{
		if(m_pInst == null)
		{
			m_pInst = new Tutorial();
		}
		return m_pInst;
	}
	public bool IsEnable()
	{
		return m_isEnable;
	}
	/// <summary>
	/// Resets the point and SP counters, then sends a res:match message that lists the player as
	/// the only user and as master. Level 1, charId 100 and an empty equipment list are fixed; only
	/// the id, show name and nation code come from PlayerManager. The AI join and the start event
	/// follow in that order.
	/// </summary>
	public void StartTutorial()
	{
		m_isEnable						= true;
		m_iLastPointId					= 0;

		m_iSpEatCount					= 0;

		string strApi					= "{" 							+
											"\"api\":\"res:match\"," 	+
											"\"ref\":{" 				+
												"\"data\":{" 			+
													"\"users\":[" 		+
														"{" 			+
															"\"srl\":\""+ PlayerManager.GetInst().GetId() +"\"," 	+
															"\"brief\":" 			+
															"{" 	+
																"\"_id\":\""+ PlayerManager.GetInst().GetShowName() +"\"," 	+
																"\"_level\":"+ 1 + ", " 	+
																"\"gradeBadge\":"+ 0 + ", " 	+
																"\"charInfo\":" 	+
																"{" 	+
																	"\"charId\":100," 	+
																	"\"level\":"+ 1 +
																"}," 	+
																"\"country\":\""+ PlayerManager.GetInst().m_strNationCode +"\"," 	+
																"\"equipList\":" 	+
																"[" 	+
																"]" 	+
															"}," 	+
															"\"isReady\":false" 	+
														"}" 		+
													"]," 			+
													"\"masterUserId\":\""+ PlayerManager.GetInst().GetId() +"\"" 	+
												"}" 				+
											"}" 						+
										"}";

		MatchServer.GetInst().MsgProcess(strApi);
		AddAIComUser();
		GameStart();
	}
	/// <summary>
	/// Sends an evt:start keyed by the player's id, with an empty item list, the tutorial map, a
	/// fixed user sequence and a fixed seed.
	/// </summary>
	public void GameStart()
	{
		string strApi					= "{" 	+
											"\"api\":\"evt:start\"," 	+
											"\"ref\":{" 	+
												"\""+ PlayerManager.GetInst().GetId() +"\":{" 	+
													"\"share\":{" 	+
														"\"itemCsvIds\":[" 	+
														"]," 	+
														"\"master\":{" 	+
															"\"mapName\":\"tuto_map\"," 	+
															"\"userSequence\":[3]," 	+
															"\"seed\":7605622" 	+	// 이 시드로 Chemi.Random 이 첫 술래로 나(0번)를 뽑는다
														"}" 	+
													"}" 	+
												"}" 	+
											"}" 	+
										"}";

		MatchServer.GetInst().MsgProcess(strApi);
	}
	/// <summary>
	/// Needs AddAIComUser to have run first, because it reads m_pComUser.m_pUnit. The AI's own
	/// thinking is switched off, so only the MoveTo calls in the steps move it. The
	/// TutorialSceneMaker object is looked up by name, and the run restarts at step 0.
	/// </summary>
	public void OpenGameScene(game_sceneMaker pGameScene, Unit pMe)
	{
		m_pGameScene					= pGameScene;
		m_pMe							= pMe;
		m_pCom							= m_pComUser.m_pUnit as ComUnit;
		m_pCom.m_isEnableThink			= false;
		m_pTutorialScene				= GameObject.Find("TutorialSceneMaker").GetComponent<game_tutorialMaker>();
		m_iStep							= 0;
		StepProcess();
	}

	/// <summary>
	/// Shows strText in noticeBg and sets the GUI Camera depth to 0; HideNotice sets it back to 3.
	/// </summary>
	public void Notice(string strText)
	{
		GameObject.Find("GUI Camera").GetComponent<Camera>().depth		= 0;
		m_pGameScene.m_pTutorialPanel.transform.FindChild("noticeBg").gameObject.SetActive(true);
		m_pGameScene.m_pTutorialPanel.transform.FindChild("noticeBg/Label").GetComponent<UILabel>().text		= strText;
	}
	private void SetJoysticGuiderVisible(bool bShow)
	{
		m_pGameScene.m_pTutorialPanel.transform.FindChild("joysticGuider").gameObject.SetActive(bShow);
	}
	private void SetItemGuiderVisible(bool bShow)
	{
		m_pGameScene.m_pTutorialPanel.transform.FindChild("itemGuider").gameObject.SetActive(bShow);
	}
	private void SetSkillGuiderVisible(bool bShow)
	{
		m_pGameScene.m_pTutorialPanel.transform.FindChild("skillGuider").gameObject.SetActive(bShow);
	}
	private void HideNotice()
	{
		GameObject.Find("GUI Camera").GetComponent<Camera>().depth		= 3;
		m_pGameScene.m_pTutorialPanel.transform.FindChild("noticeBg").gameObject.SetActive(false);
	}


	/// <summary>
	/// Normally copies m_iNextStep into m_iStep and runs that step. After ExceptionMsg it instead
	/// undoes the exception's locks and leaves m_iStep unchanged, so the player resumes the same
	/// step.
	/// </summary>
	public void NextStepTouch()
	{
		if(!m_isJustCloseNextStep)
		{
		m_iStep							= m_iNextStep;
		StepProcess();
		}
		else
		{
		HideNotice();
		m_pMe.SetMovingLock(false);
		m_isDelduLock					= false;
		SetVisibleTouchIcon(false);
		m_isJustCloseNextStep			= false;
		}
	}
	public void SetVisibleTouchIcon(bool bShow)
	{
		m_pGameScene.m_pTutorialPanel.transform.FindChild("touchIcon").gameObject.SetActive(bShow);
	}
	/// <summary>
	/// Overwrites any pending delay rather than adding to it. For example, NextStepDelay(2) at step
	/// 41 makes Update move to step 50 about two seconds later.
	/// </summary>
	private void NextStepDelay(float fTime)
	{
		m_fNextStepTime						= fTime;
	}
	/// <summary>
	/// Freezes the player, pauses sync, shows the touch icon and m_strExceptionMsg, and arms
	/// m_isJustCloseNextStep so the following touch only resumes.
	/// </summary>
	private void ExceptionMsg()
	{
		m_pMe.SetMovingLock(true);
		m_isDelduLock					= true;
		SetVisibleTouchIcon(true);
		m_isJustCloseNextStep			= true;
		Notice(m_strExceptionMsg);
	}
	/// <summary>
	/// Ignores every unit except the player. Point 0 means the player left a point; a nonzero point
	/// counts only if the player was outside all points. Each point waits for one step and advances
	/// there. Arriving earlier or later pushes the player back one tile through MoveBack, in
	/// opposite arrows for the two cases, and shows the exception message.
	/// </summary>
	public void CheckPointIn(Unit pUnit, int iPointId)
	{
		if(pUnit != m_pMe)
		{
			return;
		}
		if(iPointId == 0)
		{
			m_iLastPointId					= 0;
			return;
		}
		else
		{
			if(m_iLastPointId != 0)
			{
				return;
			}
			else
			{
				m_iLastPointId					= iPointId;
			}
		}

		// Point 1 has only the matching-step branch, so reaching it at any other step does
		// nothing.
		if(iPointId == 1)
		{
			if(m_iStep == 120)
			{
				NextStepTouch();
			}
		}
		else if(iPointId == 2)
		{
			// Example: at step 160, entering point 2 pushes the player one tile with arrow 7 and
			// shows step 160's text; at step 180 it moves on to 190.
			if(m_iStep == 180)
			{
				NextStepTouch();
			}
			else if(m_iStep < 180)
			{
				MoveBack(pUnit, 7);
				ExceptionMsg();
			}
			else if(m_iStep > 180)
			{
				MoveBack(pUnit, 3);
				ExceptionMsg();
			}
		}
		else if(iPointId == 3)
		{
			if(m_iStep == 230)
			{
				NextStepTouch();
			}
			else if(m_iStep < 230)
			{
				MoveBack(pUnit, 1);
				ExceptionMsg();
			}
			else if(m_iStep > 230)
			{
				MoveBack(pUnit, 9);
				ExceptionMsg();
			}
		}
		else if(iPointId == 4)
		{
			if(m_iStep == 300)
			{
				NextStepTouch();
			}
			else if(m_iStep < 300)
			{
				MoveBack(pUnit, 1);
				ExceptionMsg();
			}
			else if(m_iStep > 300)
			{
				MoveBack(pUnit, 9);
				ExceptionMsg();
			}
		}
		else if(iPointId == 6)
		{
			if(m_iStep == 440)
			{
				NextStepTouch();
			}
			else if(m_iStep < 440)
			{
				MoveBack(pUnit, 1);
				ExceptionMsg();
			}
			else if(m_iStep > 440)
			{
				MoveBack(pUnit, 9);
				ExceptionMsg();
			}
		}
		else if(iPointId == 7)
		{
			if(m_iStep == 500)
			{
				NextStepTouch();
			}
			else if(m_iStep < 500)
			{
				MoveBack(pUnit, 7);
				ExceptionMsg();
			}
			else if(m_iStep > 500)
			{
				MoveBack(pUnit, 3);
				ExceptionMsg();
			}
		}
	}
	/// <summary>
	/// At step 380, a net hit by the player on the AI replaces m_iNextStep (390) with 400 and
	/// advances at once.
	/// </summary>
	public void NetAttacked(Unit pUnit, Unit pTarget)
	{
		if(m_pMe == pUnit)
		{
			if(m_pCom == pTarget)
			{
				if(m_iStep == 380)
				{
					m_iNextStep					= 400;
					NextStepTouch();
				}
			}
		}
	}
	/// <summary>
	/// At step 380, using an item schedules an advance to 390 one second later. Step 390 hands over
	/// a new NetAttack item and returns to 380, so a missed net can be retried. A hit within that
	/// second goes to 400 instead, and step 400 clears the timer.
	/// </summary>
	public void ItemUse(Unit pUnit, Buff pItem)
	{
		if(m_pMe == pUnit)
		{
			if(m_iStep == 380)
			{
				NextStepDelay(1);
			}
		}
	}

	/// <summary>
	/// Picks the buff type from the current step, defaulting to HPPlus_S for any other step. It
	/// always advances, whatever the unit or step.
	/// </summary>
	public void EatItemBox(Unit pUnit)
	{
		Buff.BuffType eType = Buff.BuffType.HPPlus_S;

		if(m_iStep == 200)
		{
			eType					= Buff.BuffType.HPPlus_S;
		}
		else if(m_iStep == 250)
		{
			eType					= Buff.BuffType.SightDecreaseAll_S;
		}
		else if(m_iStep == 320)
		{
			eType					= Buff.BuffType.NetAttack;
		}
		else if(m_iStep == 480)
		{
			eType					= Buff.BuffType.HPMinusAll_M;
		}
		Buff pBuff					= new Buff(pUnit, eType);
		// Buffs flagged m_isActive go through EatItem; the others go through AddBuff.
		if(pBuff.m_isActive)
		{
			pUnit.EatItem(pBuff);
		}
		else
		{
			pUnit.AddBuff(pBuff);
		}
		NextStepTouch();
	}

	/// <summary>
	/// The count grows on every player pickup, even before step 160. For example, after seven
	/// earlier pickups, the first pickup at step 160 advances immediately. Only StartTutorial
	/// resets the count.
	/// </summary>
	public void EatSp(Unit pUnit)
	{
		if(pUnit == m_pMe)
		{
			m_iSpEatCount++;
			if(m_iSpEatCount >= 6)
			{
				if(m_iStep == 160)
				{
					NextStepTouch();
				}
			}
		}
	}

	/// <summary>
	/// Most steps come in pairs. A notice step locks movement, sets m_isDelduLock and shows the
	/// touch icon. The play step after it unlocks, hides the notice and stores its own text in
	/// m_strExceptionMsg. An m_iStep that matches no case does nothing.
	/// </summary>
	public void StepProcess()
	{
		switch(m_iStep)
		{
			case 0:
			m_pGameScene.m_pStartCountSpr.gameObject.SetActive(false);
			m_pGameScene.m_pTutorialPanel.SetActive(true);
			// Text keys are TUTORIALTEXT_ followed by the step number, e.g. TUTORIALTEXT_20 for
			// step 20.
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_pMe.SetMovingLock(true);
			m_isDelduLock					= true;
			m_iNextStep						= 1;
			break;
			case 1:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 2;
			break;
			case 2:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 3;
			break;
			case 3:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 10;
			break;
			case 10:
			HideNotice();
			m_pGameScene.m_pUIExplain.SetActive(true);
			m_iNextStep						= 20;
			break;
			case 20:
			m_pGameScene.m_pUIExplain.SetActive(false);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 30;
			break;
			case 30:
			// Allows sync again and shows the start count; 3.5 seconds later step 40 locks again.
			m_isDelduLock					= false;
			HideNotice();
			m_pGameScene.m_pStartCountSpr.gameObject.SetActive(true);
			SetVisibleTouchIcon(false);
			NextStepDelay(3.5f);
			m_iNextStep						= 40;
			break;
			case 40:
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 41;
			break;
			case 41:
			m_pGameScene.m_pStartCountSpr.gameObject.SetActive(false);
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			NextStepDelay(2);
			m_iNextStep						= 50;
			break;
			case 50:
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 60;
			break;
			case 60:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 80;
			break;
			case 80:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 90;
			break;
			case 90:
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			// The AI walks to tile (13,16); four seconds later step 110 runs.
			m_pCom.MoveTo(new Point(13, 16));
			m_pTutorialScene.ShowExclamationMark(m_pMe);
			NextStepDelay(4);
			m_iNextStep						= 110;
			break;
			case 110:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetVisibleTouchIcon(true);
			AttachCheckPointArrow(1);
			m_iNextStep						= 120;
			break;
			case 120:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			SetJoysticGuiderVisible(true);
			m_iNextStep						= 130;
			break;
			case 130:
			SetJoysticGuiderVisible(false);
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_pTutorialScene.AttachSpArrow();
			m_iNextStep						= 135;
			break;
			case 135:
			HideNotice();
			SetVisibleTouchIcon(false);
			NextStepDelay(2);
			m_iNextStep						= 140;
			break;
			case 140:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetVisibleTouchIcon(true);
			SetSkillGuiderVisible(true);
			m_iNextStep						= 150;
			break;
			case 150:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 160;
			break;
			case 160:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			HideNotice();
			SetSkillGuiderVisible(false);
			m_iNextStep						= 170;
			break;
			case 170:
			AttachCheckPointArrow(2);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 180;
			break;
			case 180:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 190;
			break;
			case 190:
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_pTutorialScene.AttachItemBoxArrow();
			m_iNextStep						= 200;
			break;
			case 200:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 210;
			break;
			case 210:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_pTutorialScene.DetachObjArrows();
			// The sync pause starts one second later through SetDelayDelduLock rather than
			// immediately.
			SetDelayDelduLock(1, true);
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 220;
			break;
			case 220:
			// Cancels the delayed lock from step 210 if it is still pending, so it cannot fire
			// during later steps.
			m_fLockCtrlTime					= 0;
			AttachCheckPointArrow(3);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 230;
			break;
			case 230:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 240;
			break;
			case 240:
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_pTutorialScene.ShowExclamationMark(m_pMe);
			m_iNextStep						= 250;
			break;
			case 250:
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			// The AI walks to tile (14,18) while the player, still movement-locked from step 240,
			// waits.
			m_pCom.MoveTo(new Point(14, 18));
			m_iNextStep						= 260;
			break;
			case 260:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetDelayDelduLock(1, true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 270;
			break;
			case 270:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 280;
			break;
			case 280:
			// Ends the sight-reducing buff picked up from the box at step 250.
			RemoveSightBuff();
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			NextStepDelay(1);
			m_iNextStep						= 290;
			break;
			case 290:
			AttachCheckPointArrow(4);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetVisibleTouchIcon(true);
			m_isDelduLock					= true;
			m_iNextStep						= 300;
			break;
			case 300:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 310;
			m_pCom.MoveTo(new Point(16, 32));
			// A duration of 9999 keeps the AI transparent until step 350 sets it to 0.
			m_pComTPBuff					= new Buff(m_pCom, Buff.BuffType.Transparent);
			m_pComTPBuff.m_fDuringTime		= 9999;
			m_pCom.AddBuff(m_pComTPBuff);
			break;
			case 310:
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_pTutorialScene.AttachItemBoxArrow();
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 320;
			break;
			case 320:
			m_isDelduLock					= false;
			m_pMe.SetMovingLock(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 330;
			break;
			case 330:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_pTutorialScene.DetachObjArrows();
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 340;
			break;
			case 340:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 350;
			break;
			case 350:
			// Item use stays locked during steps 350 to 370 and is released at step 380.
			m_pMe.SetLockItemUse(true);
			SetItemGuiderVisible(true);
			m_isDelduLock					= false;
			HideNotice();
			SetVisibleTouchIcon(false);
			m_pTutorialScene.ShowExclamationMark(m_pMe);
			m_pComTPBuff.m_fDuringTime		= 0;
			NextStepDelay(2);
			m_iNextStep						= 360;
			break;
			case 360:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			m_iNextStep						= 370;
			break;
			case 370:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_iNextStep						= 380;
			break;
			case 380:
			m_isDelduLock					= false;
			m_pMe.SetLockItemUse(false);
			SetVisibleTouchIcon(false);
			HideNotice();
			m_iNextStep						= 390;
			break;
			case 390:
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			m_pMe.SetMovingLock(true);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			// Retry path: gives the player another NetAttack item and returns to step 380.
			m_pMe.EatItem(new Buff(m_pMe, Buff.BuffType.NetAttack));
			m_iNextStep						= 380;
			break;
			case 400:
			// Drops the one-second advance that ItemUse may have scheduled at step 380, which
			// would otherwise skip step 420.
			m_fNextStepTime					= 0;
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetItemGuiderVisible(false);
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			m_pMe.SetMovingLock(true);
			m_iNextStep						= 420;
			break;
			case 420:
			m_pMe.SetMovingLock(false);
			m_pCom.MoveTo(new Point(12, 40));
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 430;
			break;
			case 430:
			AttachCheckPointArrow(6);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetDelayDelduLock(1, true);
			SetVisibleTouchIcon(true);
			m_pMe.SetMovingLock(true);
			m_iNextStep						= 440;
			break;
			case 440:
			m_fLockCtrlTime					= 0;
			m_pMe.SetMovingLock(false);
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 450;
			break;
			case 450:
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_pTutorialScene.AttachItemBoxArrow();
			m_isDelduLock					= true;
			SetVisibleTouchIcon(true);
			m_pMe.SetMovingLock(true);
			m_iNextStep						= 460;
			break;
			case 460:
			m_pMe.SetMovingLock(false);
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 470;
			break;
			case 470:
			m_pMe.SetMovingLock(true);
			m_pTutorialScene.ShowExclamationMark(m_pMe);
			m_pTutorialScene.DetachObjArrows();
			// Undoes the stun and movement lock that TagEvent set, so the AI can walk to (13,51).
			m_pCom.SetStunTime(0);
			m_pCom.SetMovingLock(false);
			m_pCom.MoveTo(new Point(13, 51));
			NextStepDelay(2.5f);
			m_iNextStep						= 480;
			break;
			case 480:
			// Relies on m_pMyCurseBox being set by OpenItemBoxFirst at step 460. If the player's
			// current box is a different one, the player is moved onto this box. While m_iStep is
			// 480, EatItemBox gives HPMinusAll_M.
			m_pMyCurseBox.m_pProgress.GetComponent<Renderer>().enabled		= true;
			m_pMyCurseBox.m_pProgress.clippedSpriteBar.enabled				= true;
			m_pMyCurseBox.m_isProgressLock									= false;
			if(m_pMe.m_pMyItemBox != m_pMyCurseBox)
			{
				m_pMe.SetPosition(m_pMyCurseBox.transform.position);
			}
			m_iNextStep						= 490;
			break;
			case 490:
			AttachCheckPointArrow(7);
			SetDelayDelduLock(1, true);
			m_pCom.SetMovingLock(true);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			SetVisibleTouchIcon(true);
			m_iNextStep						= 500;
			break;
			case 500:
			m_fLockCtrlTime					= 0;
			m_pMe.SetMovingLock(false);
			m_isDelduLock					= false;
			HideNotice();
			SetVisibleTouchIcon(false);
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 510;
			break;
			case 510:
			m_pTutorialScene.DetachGroundArrows();
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 520;
			break;
			case 520:
			m_pMe.SetMovingLock(false);
			m_isDelduLock					= false;
			HideNotice();
			SetVisibleTouchIcon(false);
			m_strExceptionMsg				= LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep);
			m_iNextStep						= 530;
			break;
			case 530:
			// The AI loses 15 HP before the next notice.
			m_pCom.OffsetHp(-15);
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 540;
			break;
			case 540:
			m_isDelduLock					= false;
			SetVisibleTouchIcon(false);
			HideNotice();
			m_pCom.SetMovingLock(false);
			m_pCom.MoveTo(new Point(21, 44));
			// After (21,44), the AI queues (23,44) and (18,50) three times, six waypoints in all;
			// GameResult advances from step 540.
			for(int i = 0; i < 3; i++)
			{
				m_pCom.MoveToReserv(new Point(23, 44));
				m_pCom.MoveToReserv(new Point(18, 50));
			}
			m_iNextStep						= 550;
			break;
			case 550:
			Notice(LanguageManager.GetInst().GetText("TUTORIALTEXT_" + m_iStep));
			m_isDelduLock					= true;
			m_pMe.SetMovingLock(true);
			SetVisibleTouchIcon(true);
			m_iNextStep						= 560;
			break;
			case 560:
			SetVisibleTouchIcon(false);
			HideNotice();
			// Shows the game-over UI with the player's HP and acquired SP. m_iNextStep goes back
			// to 0, so any further advance restarts at step 0.
			m_pMe.m_pGameScene.StartCoroutine(m_pMe.m_pGameScene.ShowGameOverUI(0, true, 1, (int)m_pMe.GetHp(), m_pMe.GetAcquireSp(), 0, 0, 0));
			m_iNextStep						= 0;
			break;
		}
	}
	/// <summary>
	/// Places a ground arrow at the average tile center of the given check point.
	/// </summary>
	private void AttachCheckPointArrow(int iPointId)
	{
		Vector2 vTilePos = GetCheckPointCenter(iPointId);
		m_pTutorialScene.AttachGroundArrow(vTilePos);
	}
	/// <summary>
	/// Averages the tile centers of every tile in the check point. Example: tiles centred at (0,0)
	/// and (2,4) give (1,2).
	/// </summary>
	private Vector2 GetCheckPointCenter(int iPointId)
	{
		List<Point> vPointList		= MapManager.GetInst().GetCheckPointList(iPointId);
		Vector2 vAllFlashPos		= Vector2.zero;
		foreach( Point kPoint in vPointList)
		{
			vAllFlashPos			+= MapManager.GetInst().GetTileCenterPos( kPoint.X , kPoint.Y );
		}
		return vAllFlashPos/((float)vPointList.Count);
	}

	/// <summary>
	/// Advances only at step 540, moving to the closing notice at 550.
	/// </summary>
	public void GameResult()
	{
		if(m_iStep == 540)
		{
			NextStepTouch();
		}
	}
	/// <summary>
	/// Returns true for the player whatever its HP, and false for any other unit. At 0 HP or less,
	/// the player is marked out and locked, and a revival starts; m_isOut keeps a second revival
	/// from starting before the first ends.
	/// </summary>
	public bool OnCheckHp(Unit pUnit)
	{
		if(m_pMe == pUnit)
		{
			if(m_pMe.GetHp() <= 0 && !m_pMe.m_isOut)
			{
				m_pMe.m_isOut = true;
				m_pMe.SetMovingLock(true);
				m_pMe.StartCoroutine(ComeBackAlive());
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Two seconds after death, clears the out flag, adds 25 HP and freezes the player through
	/// ExceptionMsg. The TUTORIAL_DIE text then replaces the exception text because Notice runs
	/// last. The next touch unlocks the player at the same step.
	/// </summary>
	IEnumerator ComeBackAlive()
	{
		yield return new WaitForSeconds(2);
		m_pMe.m_isOut	= false;
		m_pMe.OffsetHp(25);
		ExceptionMsg();
		Notice(LanguageManager.GetInst().GetText("TUTORIAL_DIE"));
	}

	/// <summary>
	/// Advances only when the player enters a bush at step 520.
	/// </summary>
	public void BushIn(Unit pUnit)
	{
		if(m_pMe == pUnit)
		{
			if(m_iStep == 520)
			{
				NextStepTouch();
			}
		}
	}

	/// <summary>
	/// Moves the unit one tile from the isometric tile of m_kStartNetPos. iArrow is looked up in
	/// {7, 1, 9, 3}; any other value falls back to index 0. Even and odd rows use different offset
	/// tables. Example: arrow 9 is index 2, which adds (0,1) on an even row, so (5,4) becomes
	/// (5,5), and (1,1) on an odd row, so (5,3) becomes (6,4). The z coordinate is kept.
	/// </summary>
	public void MoveBack(Unit pUnit, int iArrow)
	{
		int iX, iY;
		MapManager.GetInst().GetIsoTilePos(pUnit.m_kStartNetPos, out iX, out iY);
		Vector2 NEArrow	= new Vector2(-1f, 1f);
		Vector2 NWArrow	= new Vector2(-1f, -1f);
		Vector2 SWArrow	= new Vector2(0f, -1f);
		Vector2 SEArrow	= new Vector2(0f, 1f);
		Vector2[] vBase1 = new Vector2[]{NEArrow, NWArrow, SEArrow, SWArrow};

		Vector2 SE = new Vector2(0f, 1f);
		Vector2 SW	= new Vector2(0f, -1f);
		Vector2 NE = new Vector2(1f, 1f);
		Vector2 NW = new Vector2(1f, -1f);
		Vector2[] vBase2 = new Vector2[]{SE, SW, NE, NW};

		Vector2[] vBase;
		int[] iArrows = new int[]{7, 1, 9, 3};

		if(iY % 2 == 0)
		{
			vBase = vBase1;
		}
		else
		{
			vBase = vBase2;
		}

		int iIndex = 0;
		for(int i = 0 ; i < iArrows.Length ; i++)
		{
			if(iArrows[i] == iArrow)
			{
				iIndex = i;
				break;
			}
		}

		iX	+= (int)vBase[iIndex].x;
		iY	+= (int)vBase[iIndex].y;

		Vector2 vTilePos	= MapManager.GetInst().GetTileCenterPos(iX, iY);
		pUnit.SetPosition(new Vector3(vTilePos.x, vTilePos.y, pUnit.transform.localPosition.z));
	}

	/// <summary>
	/// At step 460 this advances to 470 first. It then hides this box's progress bar, locks its
	/// progress and keeps the box for step 480.
	/// </summary>
	public void OpenItemBoxFirst(Unit pUnit, ItemBox_obj pItemBox)
	{
		if(m_pMe == pUnit)
		{
			if(m_iStep == 460)
			{
				NextStepTouch();
				pItemBox.m_pProgress.GetComponent<Renderer>().enabled		= false;
				pItemBox.m_pProgress.clippedSpriteBar.enabled				= false;
				pItemBox.m_isProgressLock									= true;
				m_pMyCurseBox												= pItemBox;
			}
		}
	}

	/// <summary>
	/// At step 420, the player's tag on the AI calls TagMe on the AI, refreshes the player's icon
	/// and removes the player's transparency, then advances to 430. The AI is then stunned for
	/// 99999 and locked until step 470.
	/// </summary>
	public void TagEvent(Unit pFrom, Unit pTo)
	{
		if(m_pMe == pFrom)
		{
			if(m_pCom == pTo)
			{
				if(m_iStep == 420)
				{
					pTo.TagMe();
					pFrom.UpdateIconState();
					if(pFrom.IsOnTransparent())
					{
						pFrom.RemoveTransparent();
					}
					NextStepTouch();
					pTo.SetStunTime(99999);
					pTo.SetMovingLock(true);
				}
			}
		}
	}

	/// <summary>
	/// Zeroes the duration of the first SightDecreaseAll_S buff only, then calls
	/// UpdateEffectsTime(10f) on the player.
	/// </summary>
	private void RemoveSightBuff()
	{
		foreach(Buff pBuff in m_pMe.GetBuffList())
		{
			if(pBuff.GetType() == Buff.BuffType.SightDecreaseAll_S)
			{
				pBuff.m_fDuringTime		= 0;
				break;
			}
		}
		m_pMe.UpdateEffectsTime(10f);
	}

	/// <summary>
	/// Sends {"id":1} to lobby/getOnceReward. On an error it reports through WebRequestNetError and
	/// stops without going to the lobby; otherwise it parses the reward and then goes to the lobby.
	/// </summary>
	IEnumerator RequestWebTutorialReward()
	{
		//-------------------------------------------
		// Request data
		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonNumericValue("id", 1));

		string strApi = "lobby/getOnceReward";

		WWW pTutorialRewardReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		yield return pTutorialRewardReq;
		if(pTutorialRewardReq.error != null)
		{
			PlayerManager.GetInst().WebRequestNetError(pTutorialRewardReq, strApi);
			yield break;
		}

		//-------------------------------------------
		// Response data
		PlayerManager.GetInst().ParseOnceRewardData(pTutorialRewardReq.text);

		MatchServer.GetInst().GoToLobby();
	}
	/// <summary>
	/// The PlayerPrefs key tutorial is 0 until a first clear. Only then is the reward requested;
	/// later clears go straight to the lobby. The key is set to 1 right after the coroutine starts,
	/// whether or not the request later succeeds.
	/// </summary>
	public void Clear()
	{
		m_isEnable						= false;
		m_isDelduLock					= false;
		if(PlayerPrefs.GetInt("tutorial", 0) == 0)
		{
			m_pGameScene.StartCoroutine(RequestWebTutorialReward());
		}
		else
		{
			MatchServer.GetInst().GoToLobby();
		}

		PlayerPrefs.SetInt("tutorial", 1);

		// Reports 100 percent progress on the achievement only when the channel is logged in, and
		// prints the result.
		if(PlayerManager.GetInst().IsChannelLogined)
		{
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f, (bool success) => {
				MonoBehaviour.print("Quest2 : " + success);
			});
		}
	}
	/// <summary>
	/// Runs three timers, using Time.time for the sync tick and Time.deltaTime for the two
	/// countdowns.
	/// </summary>
	public void Update()
	{
		float fTime							= Time.time;
		// Catches m_fMsgTime up in whole ticks so no drift builds up. For example, with a tick of
		// 0.1 and 0.35 seconds elapsed, the loop runs three times and leaves a 0.05 remainder; one
		// message is sent at most.
		if(fTime-m_fMsgTime >= Globals.NET_DELDU)
		{
			while((fTime-m_fMsgTime) > Globals.NET_DELDU)
			{
				m_fMsgTime					+= Globals.NET_DELDU;
			}
			if(!m_isDelduLock)
			{
				SendSingleMovingData();
			}
		}


		// When the delay set by SetDelayDelduLock runs out, its stored value is applied to
		// m_isDelduLock.
		if(m_fLockCtrlTime > 0)
		{
			m_fLockCtrlTime					-= Time.deltaTime;
			if(m_fLockCtrlTime <= 0)
			{
				m_fLockCtrlTime				= 0;
				m_isDelduLock				= m_isNewLockValue;
			}
		}

		// When the delay from NextStepDelay runs out, the step advances through NextStepTouch.
		if(m_fNextStepTime > 0)
		{
			m_fNextStepTime				-= Time.deltaTime;
			if(m_fNextStepTime <= 0)
			{
				m_fNextStepTime				= 0;
				NextStepTouch();
			}
		}
	}
	/// <summary>
	/// A later call replaces both the pending time and the value; setting m_fLockCtrlTime to 0
	/// cancels it.
	/// </summary>
	private void SetDelayDelduLock(float fTime, bool bValue)
	{
		m_fLockCtrlTime			= fTime;
		m_isNewLockValue		= bValue;
	}
	/// <summary>
	/// Builds an evt:match join for a fixed AI user with charId 105 and the player's nation code.
	/// UserManager.OtherUserJoin creates the user, which is then marked ready and
	/// computer-controlled and kept for OpenGameScene.
	/// </summary>
	public void AddAIComUser()
	{
		string strApi					= 	"{" 	+
												"\"api\":\"evt:match\"," 	+
												"\"ref\":{" 	+
													"\"srl\":\"54894afe9515bc7d2526f4fe\"," 	+
													"\"brief\":" 	+
													"{" 	+
														"\"_id\":\"[AI]Doom\"," 	+
														"\"_level\":1," 	+
														"\"gradeBadge\":0," 	+
														"\"charInfo\":" 	+
														"{" 	+
															"\"charId\":105," 	+
															"\"level\":1" 	+
														"}," 	+
														"\"country\":\""+ PlayerManager.GetInst().m_strNationCode +"\"," 	+
														"\"equipList\":" 	+
														"[" 	+
														"]" 	+
													"}" 	+
												"}" 	+
											"}";
		User pUser						= UserManager.GetInst().OtherUserJoin(strApi);
		pUser.m_isReady					= true;
		pUser.m_isCom					= true;
		m_pComUser						= pUser;
	}
	/// <summary>
	/// Sends nothing unless new data arrived since the last send. It wraps the stored collection
	/// with ddt 100 under ref and the player id, and passes the message to MatchServer.MsgProcess.
	/// </summary>
	private void SendSingleMovingData()
	{
		if(m_isRecved)
		{
			m_isRecved					= false;
			JsonObjectCollection pCol	= new JsonObjectCollection();
			pCol.Add(new JsonStringValue("api", "evt:sync"));

			JsonObjectCollection pRef	= new JsonObjectCollection("ref");
			JsonObjectCollection pSrl	= new JsonObjectCollection(PlayerManager.GetInst().GetId());
			pSrl.Add(new JsonNumericValue("ddt", 100));
			pSrl.Add(m_pRecvCol);
			pRef.Add(pSrl);
			pCol.Add(pRef);
			MatchServer.GetInst().MsgProcess(pCol.ToString());
		}
	}
	/// <summary>
	/// Overwrites any collection not yet sent, so only the most recent one is forwarded.
	/// </summary>
	public void RecvMovingData(JsonObjectCollection pCol)
	{
		m_isRecved						= true;
		m_pRecvCol						= pCol;
	}
}
