/*
 * Drives a computer-controlled player in a tag game as a subclass of Unit, producing movement
 * input that it feeds into the inherited RecvSingleData and RecvNetPos calls. AIRecvNetPos is the
 * per-frame entry point. On each think interval it runs AIThink, which picks an AIState and
 * usually a path into m_pLastPathList, and then AIAct, which turns that state into tile waypoints
 * in m_kMovePoint plus run and item-use flags. Every frame MovingCheck pops reached waypoints and
 * aims m_kDir at the next tile centre. ThinkInFreedom keeps a longer-lived goal in m_eNextState,
 * m_kStatePos and m_pTargetObj across ticks until it is reached or becomes invalid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComUnit : Unit
{
	/// <summary>
	/// m_eState is the behaviour AIAct carries out on this tick. m_eNextState is the pending goal
	/// from ThinkInFreedom, which survives later ticks until it is reached, invalidated or reset.
	/// </summary>
	private enum AIState
	{
		eNone,
		eChase,
		eRunaway,
		eAvoid,
		eHide,
		eEatItem,
		eEatCurse,
		eEatSP
	}

	/// <summary>
	/// Only gates AIThink and AIAct; MovingCheck and the position send still run every frame, so
	/// the unit keeps following its last path.
	/// </summary>
	public bool m_isEnableThink = true;
	private float m_fAccTimer;
	private float m_fThinkInterval;
	/// <summary>
	/// Movement input sent each frame: a normalised 2D direction, or zero to stand still.
	/// </summary>
	private Vector2 m_kDir;
	/// <summary>
	/// Iso tile coordinates of the current path; index 0 is the tile being walked to, and
	/// MovingCheck removes it once the unit stands on it.
	/// </summary>
	private List<Algorithms.Point>	m_kMovePoint;
	/// <summary>
	/// FIFO of extra destinations; MovingCheck starts a MoveTo to the head entry only when it pops
	/// the last waypoint of the current path.
	/// </summary>
	private List<Algorithms.Point>	m_kTargetReservPoint;
	/// <summary>
	/// Path chosen by AIThink and turned into waypoints by AIAct on the same tick; null means no
	/// path to follow.
	/// </summary>
	private List<Algorithms.PathFinderNode> m_pLastPathList;
	/// <summary>
	/// Compared against path node counts, and doubled in ThinkInFreedom as the radius in which an
	/// item is treated as too close to the tagger.
	/// </summary>
	private int					m_iRunRange;			//도망갈 거리, 주인공이 몇타일 안에 나타나면 도망갈 것인가
	private AIState				m_eState;
	private AIState				m_eNextState;
	/// <summary>
	/// Object behind the pending eat goal; later ticks check whether it is disabled or inactive to
	/// drop the goal.
	/// </summary>
	private GameObject			m_pTargetObj;
	private Algorithms.Point	m_kStatePos;
	private int					m_iEmoticonProb = -1;
	private bool				m_bRun;
	private bool				m_bItemUse;
	private bool				m_bItemReserv;
	/// <summary>
	/// Set by AIThink when the opponent is within m_iRunRange path steps; AIAct then runs and
	/// reserves an item use.
	/// </summary>
	private bool				m_isNear;
	/// <summary>
	/// Latched true once a distant runner switches to wandering, so later ticks keep wandering
	/// instead of standing still.
	/// </summary>
	private bool				m_isRunDone;
	/// <summary>
	/// Scales the candidate counts in AIAct and ThinkInFreedom; with the default 3, a runaway tick
	/// samples 5 + 5*3 = 20 tiles.
	/// </summary>
	private int					m_iDifficultLevel = 3;

	void Start()
	{
		// The base setup runs first, before the AI fields are initialised.
		base.Start();

		m_eState		= AIState.eNone;
		m_eNextState	= AIState.eNone;
		m_kMovePoint	= new List<Algorithms.Point>();
		m_kTargetReservPoint	= new List<Algorithms.Point>();
		// A 0.2 second interval means about five think passes per second, independent of the frame
		// rate.
		m_fThinkInterval = 0.2f;
		m_fAccTimer		= 0.0f;
		m_iRunRange		= 5;
	}

	public void SetDifficultLevel(int iLevel)
	{
		// No range check; negative values can make the candidate counts that derive from it zero
		// or negative, which leaves their loops empty.
		m_iDifficultLevel = iLevel;
	}

	public void UseEmoticon(int iProb, int iEmoticonId)
	{
	}

	public void AIRecvNetPos(float fDeldu)
	{
		// fDeldu is the frame time in seconds; it is also sent below as whole milliseconds, so
		// 0.016 becomes 16.
		m_fAccTimer += fDeldu;

		if (m_fAccTimer >= m_fThinkInterval)
		{
			// Drains every elapsed interval but thinks only once, so a 0.5 s hitch with a 0.2 s
			// interval leaves 0.1 s and still produces one think.
			while(m_fAccTimer >= m_fThinkInterval)
				m_fAccTimer -= m_fThinkInterval;

			if (m_isEnableThink)
			{
				// AIThink must run before AIAct, because AIAct reads the m_eState, m_isNear and
				// m_pLastPathList values it has just set.
				AIThink();
				AIAct();
			}
		}

		float checkStime = Time.realtimeSinceStartup;
		// Runs after AIAct so that a newly registered path already steers this frame.
		MovingCheck();
		float deldu = Time.realtimeSinceStartup - checkStime;
		
		// Turns the reservation into a request that lasts exactly one frame: set here, sent once
		// below, and cleared on the next call.
		m_bItemUse = false;
		if (m_bItemReserv)
		{
			m_bItemUse = true;
			m_bItemReserv = false;
		}


		checkStime = Time.realtimeSinceStartup;
		RecvSingleData	(m_kTargetPos, new Vector3(m_kDir.x, m_kDir.y, 0.0f), (int)(fDeldu*1000.0f));
		RecvNetPos		(m_kStartSinglePos, new Vector3(m_kDir.x, m_kDir.y, 0.0f), m_bRun, false, m_bItemUse, 0, (int)(fDeldu*1000.0f));
		deldu = Time.realtimeSinceStartup - checkStime;
	}
	
	public override void TagMe()
	{
		base.TagMe();
		// Drops any pending goal so that the next ThinkInFreedom decides afresh with the new role.
		m_eNextState = AIState.eNone;
	}

	public override void ChangeTagger(Unit pFrom, Unit pTarget)
	{
		base.ChangeTagger(pFrom, pTarget);

		// The unit that passed the tag on may also be a computer player; its pending goal is
		// cleared in the same way.
		ComUnit comUnit = pFrom as ComUnit;
		if (comUnit != null)
			comUnit.m_eNextState = AIState.eNone;
	}

	public override void EatItem(Buff pBuff)
	{
		base.EatItem(pBuff);

		// Cleared first, so a buff type not listed below cancels any use that was already
		// reserved.
		m_bItemReserv = false;
		if (IsTagger())
		{
			if (pBuff.GetType() == Buff.BuffType.Scanner)
				m_bItemReserv = true;
			else if (pBuff.GetType() == Buff.BuffType.Transparent)
				m_bItemReserv = true;
			else if (pBuff.GetType() == Buff.BuffType.Camouflage)
				m_bItemReserv = true;
		}
		else
		{
			if (pBuff.GetType() == Buff.BuffType.Scanner)
				m_bItemReserv = true;
			else if (pBuff.GetType() == Buff.BuffType.Transparent)
				m_bItemReserv = true;
			else if (pBuff.GetType() == Buff.BuffType.NetAttack)
			{
				// A runner reserves a net throw only while a tagger exists; otherwise nothing is
				// reserved.
				Unit otherUnit = MapManager.GetInst().m_pTagger != null ? MapManager.GetInst().m_pTagger.m_pUnit : null;
				if (otherUnit != null)
				{
					//보너스와 동일하게 그물을 던질 방향을 바꾸어 줌(항상 정중앙으로 날아가서 컴퓨터가 피하기 너무 쉬움)
					m_bItemReserv = true;
					// Aims the throw from this unit toward the tagger's current position as a unit
					// vector.
					m_kNetOldJoyStickVec = otherUnit.m_kStartNetPos - m_kStartNetPos;
					m_kNetOldJoyStickVec.Normalize();
				}
			}
		}
	}

	private void MovingCheck()
	{
		int iPosX, iPosY;
		// Converts the world position into the iso tile coordinates that the waypoints use.
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		if (m_kMovePoint.Count > 0)
		{
			// Steering changes only when the unit reaches the head tile; between tiles m_kDir
			// keeps its previous value.
			if (iPosX == m_kMovePoint[0].X && iPosY == m_kMovePoint[0].Y)
			{
				m_kMovePoint.RemoveAt(0);

				if (m_kMovePoint.Count > 0)
				{
					// Aims at the next tile's centre, not just its coordinates, so the unit
					// crosses tiles through their middles.
					Vector3 pos = MapManager.GetInst().GetTileCenterPos(m_kMovePoint[0].X, m_kMovePoint[0].Y);
					Vector2 dir = AABB.V2(pos - m_kStartNetPos);
					dir.Normalize();
					m_kDir = dir;
				}
				else
				{
					// Path finished: stop unless a reserved destination or a chase gives a new
					// direction.
					m_kDir = Vector3.zero;
					Vector3 pos = MapManager.GetInst().GetTileCenterPos(iPosX, iPosY);

					if (m_kTargetReservPoint.Count > 0)
					{
						// MoveTo replaces m_kMovePoint, so the reserved destination starts being
						// followed on the next frame.
						MoveTo(m_kTargetReservPoint[0]);
						m_kTargetReservPoint.RemoveAt(0);
					}
					else if (IsTagger() && m_eState == AIState.eChase)	//술래는 도착시 방향이 날라가지 않는 현상 처리, 현재 상황에서 최대한 정확한 타켓을 쫒도록
					{
						// With its waypoints used up, a chasing tagger heads straight at the
						// nearest opponent's position. If no opponent is found it keeps the zero
						// direction.
						List<Algorithms.PathFinderNode> pNewPathList;
						Algorithms.Point kDestPos;
						int iDistance;
						Unit pUnit = FindCloserUnit(out pNewPathList, out kDestPos, out iDistance);
						if (pUnit == null)
							return;
						Vector2 dir = AABB.V2(pUnit.m_kStartNetPos - m_kStartNetPos);
						dir.Normalize();
						m_kDir = dir;
					}
				}
			}
		}
		else
		{
			//이동할 경로가 정해지지 않았을때도, 이동중의 특정한 작업(아이템 먹기 등...)을 할 때는 그것을 시각적으로 어필해야 하기 때문에 강제로 보정
			m_kDir = Vector3.zero;
			// Standing on the tile of a pending SP goal, the unit keeps nudging toward that tile's
			// centre instead of stopping. Unity's Normalize leaves a near-zero vector at zero, so
			// it stops once centred.
			if (m_eNextState == AIState.eEatSP && m_kStatePos == new Algorithms.Point(iPosX, iPosY))
			{
				Vector3 pos = MapManager.GetInst().GetTileCenterPos(iPosX, iPosY);
				Vector2 dir = AABB.V2(pos - m_kStartNetPos);
				dir.Normalize();
				m_kDir = dir;
			}
		}
	}

	public void MoveToReserv(Algorithms.Point kTargetPos)
	{
		// Queued only; nothing moves until the current path runs out in MovingCheck.
		m_kTargetReservPoint.Add(kTargetPos);
	}

	public void MoveTo(Algorithms.Point kTargetPos)
	{
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		// Cleared before path finding, so an unreachable target leaves the unit with no path and
		// it stops.
		m_kMovePoint.Clear();
		List<Algorithms.PathFinderNode> pPathList = null;
		pPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), kTargetPos);
		if (pPathList != null)
		{
			foreach (Algorithms.PathFinderNode kPoint in pPathList)
			{
				// Path finder nodes are in orthogonal coordinates. They are converted to iso
				// coordinates and Y is flipped as 128 - Y, the same mapping used by
				// ConvertPathTileToIsoTile.
				Algorithms.Point pOrthTPos = MapManager.GetInst().ConvertOrthToIsoCoord(kPoint.X, kPoint.Y);
				pOrthTPos.Y = 128 - pOrthTPos.Y;
				m_kMovePoint.Add(pOrthTPos);
			}
		}
	}


	private int DistanceObjFromUnit(GameObject pObj, Unit pTargetUnit)
	{
		// int.MaxValue for a missing unit or no path makes any "within range" comparison by
		// callers false.
		if (pTargetUnit == null)
			return int.MaxValue;

		int iOwnPosX, iOwnPosY;
		MapManager.GetInst().GetIsoTilePos(pObj.transform.position, out iOwnPosX, out iOwnPosY);

		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(pTargetUnit.m_kStartNetPos, out iPosX, out iPosY);

		List<Algorithms.PathFinderNode> pPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iOwnPosX, iOwnPosY), new Algorithms.Point(iPosX, iPosY));
		if (pPathList != null)
			return pPathList.Count;

		return int.MaxValue;
	}

	private List<Algorithms.PathFinderNode> FindPath(Unit pTargetUnit)
	{
		int iOwnPosX, iOwnPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iOwnPosX, out iOwnPosY);

		int iPosX, iPosY;
		// pTargetUnit must not be null; callers check it first.
		MapManager.GetInst().GetIsoTilePos(pTargetUnit.m_kStartNetPos, out iPosX, out iPosY);

		return MapManager.GetInst().FindPath(new Algorithms.Point(iOwnPosX, iOwnPosY), new Algorithms.Point(iPosX, iPosY));
	}

	private Unit FindCloserUnit(out List<Algorithms.PathFinderNode> pPathList, out Algorithms.Point pTPos, out int iDistance)
	{
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		// With no reachable opponent, the method returns null, a null path, (-1,-1) and
		// int.MaxValue.
		iDistance = int.MaxValue;
		List<Algorithms.PathFinderNode> pTempPathList = null;
		Unit pTargetUnit = null;
		pPathList = null;
		pTPos = new Algorithms.Point(-1, -1);

		foreach (GameObject pCharObj in m_pGameScene.m_kCharList)
		{
			Unit pUnit = pCharObj.GetComponent<Unit>();
			// Skips units belonging to this unit's own user and units that are out of the game.
			if (m_pUser != pUnit.m_pUser && !pUnit.m_isOut)
			{
				int iPosX2, iPosY2;
				MapManager.GetInst().GetIsoTilePos(pUnit.m_kStartNetPos, out iPosX2, out iPosY2);
				// A unit on tile (0,0) is never considered as a target.
				if (iPosX2 == 0 && iPosY2 == 0 )
					continue;
				pTempPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), new Algorithms.Point(iPosX2, iPosY2));
				if (pTempPathList != null)
				{
					int iCalcedDistance = pTempPathList.Count;
					// Hidden opponents count as 15 steps farther unless this unit has a Scanner.
					// For example, a transparent unit 8 steps away scores 23 and loses to a
					// visible unit 12 steps away. The path returned is still the real, unpenalised
					// one.
					if (pUnit.IsOnTransparent() && pUnit.m_pBush == null && !IsOnBuff(Buff.BuffType.Scanner))
						iCalcedDistance += 15;
					else if (pUnit.m_isSecretHide)
					{
						if (!IsOnBuff(Buff.BuffType.Scanner) && pUnit.m_iBushGroup != m_iBushGroup)
							iCalcedDistance += 15;
					}

					// Strict less-than keeps the earliest unit in the list on ties.
					if (iCalcedDistance < iDistance)
					{
						iDistance = iCalcedDistance;
						pPathList = pTempPathList;
						pTargetUnit = pUnit;
						pTPos = new Algorithms.Point(iPosX2, iPosY2);
					}
				}
			}
		}

		return pTargetUnit;
	}

	private Algorithms.Point ConvertPathTileToIsoTile(Algorithms.PathFinderNode pPathPos)
	{
		// Same orthogonal-to-iso mapping and 128 - Y flip as the waypoint builders.
		Algorithms.Point pOrthTileMapCoord = MapManager.GetInst().ConvertOrthToIsoCoord(pPathPos.X, pPathPos.Y);
		return new Algorithms.Point(pOrthTileMapCoord.X, 128-pOrthTileMapCoord.Y);
	}

	//경로를 등록한다
	private void RegistPathPoint(List<Algorithms.PathFinderNode> pPathList)
	{
		// A null path leaves the old waypoints in place, unlike MoveTo, which clears them first.
		if (pPathList != null)
		{
			m_kMovePoint.Clear();
			foreach (Algorithms.PathFinderNode kPoint in pPathList)
			{
				Algorithms.Point pOrthTPos = MapManager.GetInst().ConvertOrthToIsoCoord(kPoint.X, kPoint.Y);
				pOrthTPos.Y = 128 - pOrthTPos.Y;
				m_kMovePoint.Add(pOrthTPos);
			}
		}
	}

	//가까운 스페셜 타일을 찾는다
	private Algorithms.Point FindSp(out float fDistance, out GameObject pSpObj)
	{
		// Chooses by straight-line world distance, not path length, so the nearest SP tile may
		// still take a long walk to reach.
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		pSpObj = null;
		fDistance = float.MaxValue;
		int iPosX2 = 0;
		int iPosY2 = 0;
		int iPosZ = 0;
		GameObject pObj = null;
		Algorithms.Point pTPos = new Algorithms.Point(-1, -1);

		for (int i=0; i<m_pTileMap.GetTilePrefabsListCount(); ++i)
		{
			m_pTileMap.GetTilePrefabsListItem(i, ref iPosX2, ref iPosY2, ref iPosZ, ref pObj);
			// Inactive SP tiles are skipped; ThinkInFreedom also drops an SP goal once its object
			// turns inactive.
			if (pObj.activeSelf == false)
				continue;

			if (pObj.name.Contains("sp "))
			{
				float fVecLen = Vector2.Distance(AABB.V2(m_kStartNetPos), AABB.V2(pObj.transform.position));

				if (fVecLen < fDistance)
				{
					fDistance = fVecLen;
					pSpObj = pObj;
					int iCellX2, iCellY2;
					MapManager.GetInst().GetIsoTilePos(pObj.transform.position, out iCellX2, out iCellY2);
					pTPos = new Algorithms.Point(iCellX2, iCellY2);
				}
			}
		}

		return pTPos;
	}

	//가까운 부쉬를 찾는다
	private Algorithms.Point FindBush()
	{
		// Unlike FindSp there is no active check, and there are no out parameters; only the tile
		// is returned, or (-1,-1) when no bush exists.
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		float fDistance = float.MaxValue;
		int iPosX2 = 0;
		int iPosY2 = 0;
		int iPosZ = 0;
		GameObject pObj = null;
		Algorithms.Point pTPos = new Algorithms.Point(-1, -1);

		for (int i=0; i<m_pTileMap.GetTilePrefabsListCount(); ++i)
		{
			m_pTileMap.GetTilePrefabsListItem(i, ref iPosX2, ref iPosY2, ref iPosZ, ref pObj);
			if (pObj.name.Contains("bush"))
			{
				float fVecLen = Vector2.Distance(AABB.V2(m_kStartNetPos), AABB.V2(pObj.transform.position));

				if (fVecLen < fDistance)
				{
					fDistance = fVecLen;
					int iCellX2, iCellY2;
					MapManager.GetInst().GetIsoTilePos(pObj.transform.position, out iCellX2, out iCellY2);
					pTPos = new Algorithms.Point(iCellX2, iCellY2);
				}
			}
		}

		return pTPos;
	}

	//가까운 특정타입 상자를 찾는다
	private Algorithms.Point FindItemBox(ItemBox_obj.ItemBoxType kBoxType, out float fDistance, out GameObject pBoxObj)
	{
		// Uses the map manager's tile map rather than this unit's m_pTileMap, and reports distance
		// as float.MaxValue when nothing matches.
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		//박스를 찾는다
		pBoxObj = null;
		fDistance = float.MaxValue;
		int iPosX2 = 0;
		int iPosY2 = 0;
		int iPosZ = 0;
		GameObject pObj = null;
		Algorithms.Point pTPos = new Algorithms.Point(-1, -1);

		for (int i=0; i<MapManager.GetInst().m_pTileMap.GetTilePrefabsListCount(); ++i)
		{
			MapManager.GetInst().m_pTileMap.GetTilePrefabsListItem(i, ref iPosX2, ref iPosY2, ref iPosZ, ref pObj);
			if (pObj.name.Contains("Box"))
			{
				ItemBox_obj pBoxComp = pObj.GetComponent<ItemBox_obj>();
				
				if (pBoxComp != null && pBoxComp.m_eBoxType == kBoxType && pBoxComp.IsEnable())
				{
					// Boxes already claimed by another unit are ignored; unowned boxes and this
					// unit's own boxes stay eligible.
					if (pBoxComp.GetOwner() == null || pBoxComp.GetOwner() == this)
					{
						float fVecLen = Vector2.Distance(AABB.V2(m_kStartNetPos), AABB.V2(pObj.transform.position));

						if (fVecLen < fDistance)
						{
							fDistance = fVecLen;
							pBoxObj = pObj;
							int iCellX2, iCellY2;
							MapManager.GetInst().GetIsoTilePos(pObj.transform.position, out iCellX2, out iCellY2);
							pTPos = new Algorithms.Point(iCellX2, iCellY2);
						}
					}
				}
			}
		}

		return pTPos;
	}

	//전체적 판단을 한다
	private void AIThink()
	{
		// Re-evaluated from scratch on every think tick; only m_eNextState, m_kStatePos,
		// m_pTargetObj and m_isRunDone carry decisions between ticks.
		int iPosX, iPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);

		List<Algorithms.PathFinderNode> pPathList = null;
		Algorithms.Point pDestPos = new Algorithms.Point(-1, -1);

		// Reset every tick so that running and item use stop as soon as the opponent leaves range.
		m_isNear = false;
		//태거는 현재 가장 가까운 사람과 롱지 찾기를 한다
		if (IsTagger())
		{
			int iDistance;
			//가장 가까운 사람을 찾아 추적(레이다 상황)
			FindCloserUnit(out pPathList, out pDestPos, out iDistance);

			// iDistance includes the hiding penalty, so a hidden unit 15 or more steps "farther"
			// rarely counts as near.
			if (pPathList != null && iDistance <= m_iRunRange)
			{
				m_isNear = true;
				m_pLastPathList			= MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
				m_eState				= AIState.eChase;
				m_eNextState			= AIState.eNone;
			}
			else
			{
				// A transparent tagger keeps chasing the nearest unit even when it is far away. If
				// none was found, pDestPos stays (-1,-1) and the check below clears the path.
				if (IsOnTransparent())
				{
					m_pLastPathList			= MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
					m_eState				= AIState.eChase;
				}
				else
				{
					float checkStime = Time.realtimeSinceStartup;
					// Wandering: ThinkInFreedom sets m_eState itself and returns the goal tile.
					ThinkInFreedom(out pDestPos);
					float deldu = Time.realtimeSinceStartup - checkStime;
				}
				if (pDestPos != new Algorithms.Point(-1, -1))
				{
					m_pLastPathList		= MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
				}
				else
				{
					m_pLastPathList = null;
				}
			}
		}
		
		//도망자는 반사적으로 도망간다
		else
		{
			Unit otherUnit = MapManager.GetInst().m_pTagger != null ? MapManager.GetInst().m_pTagger.m_pUnit : null;
			if (otherUnit == null)
			{
				ThinkInFreedom(out pDestPos);
				if (pDestPos != new Algorithms.Point(-1, -1))
				{
					m_pLastPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
				}
				else
				{
					m_pLastPathList = null;
				}
			}
			else
			{
				pPathList = FindPath(otherUnit);
				// Tagger within m_iRunRange path steps: flee, except that a hiding runner keeps
				// hiding while camouflaged, unless it shares a bush group with the tagger.
				if (pPathList != null && pPathList.Count <= m_iRunRange)
				{
					if (m_eState != AIState.eHide)
					{
						m_eState		= AIState.eRunaway;
						// Resetting the latch lets the unit stand still again once the tagger is
						// far away.
						m_isRunDone		= false;
					}
					else
					{
						//부쉬를 등지고 도망간다(안봣을 수 있으니)
						if (m_pBush != null && m_iBushGroup == otherUnit.m_iBushGroup)
						{
							m_eState		= AIState.eRunaway;
						}
						//부쉬가 아니라 위장이라면
						if (!IsOnCamouflage())
						{
							m_eState		= AIState.eRunaway;
							m_isRunDone		= false;
						}
					}
					// The runaway path itself is built by AIAct, so m_pLastPathList is left as it
					// is here.
					m_isNear		= true;
					m_eNextState	= AIState.eNone;
				}
				else if (pPathList != null)
				{
					//술래까지의 길이가 6보다 멀면 달릴 경로를 새로 찾는다, 단 이미 도망중이면 하지 않는다
					Vector3 kTaggerPos = otherUnit.m_kStartNetPos;
					// Squared world distance, compared with 36 below, so the hiding options start
					// beyond 6 units. For example, offsets of 5 and 4 give 41.
					float fDistance	= (AABB.V2(m_kStartNetPos) - AABB.V2(kTaggerPos)).sqrMagnitude;
					//거리가 일정거리 떨어져 있을 때 부쉬를 찾는다
					if (IsOnTransparent() && fDistance > 36)
					{
						// If no bush exists, the state and path stay unchanged for this tick.
						pDestPos = FindBush();
						if (pDestPos != new Algorithms.Point(-1, -1))
						{
							m_eState = AIState.eHide;
							m_pLastPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
						}
					}
					//바로 눕기를 시도한다 에잇
					else if (IsOnCamouflage() && fDistance > 36)
					{
						m_eState = AIState.eHide;
						// A path from the current tile to itself keeps the unit in place while it
						// hides.
						m_pLastPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), new Algorithms.Point(iPosX, iPosY));
					}
					else if (m_kOwnItem != null && m_kOwnItem.GetType() == Buff.BuffType.Camouflage && fDistance > 36)
					{
						m_eState = AIState.eHide;
						// Reserves use of the held camouflage item and stays put.
						m_bItemReserv = true;
						m_pLastPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), new Algorithms.Point(iPosX, iPosY));
					}
					else
					{
						// Far runners wander, and after the first time they keep wandering through
						// m_isRunDone. Runners that are closer but outside m_iRunRange stop where
						// they are instead.
						if ((m_isRunDone || pPathList.Count >= 10) && m_eState != AIState.eHide)	//거리가 10타일 이상이면 논앞에서 기다리지 않는다
						{
							m_isRunDone = true;
							float checkStime = Time.realtimeSinceStartup;
							ThinkInFreedom(out pDestPos);
							float deldu = Time.realtimeSinceStartup - checkStime;
							if (pDestPos != new Algorithms.Point(-1, -1))
							{
								m_pLastPathList	= MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), pDestPos);
							}
							else
							{
								m_pLastPathList = null;
							}
						}
						else
						{
							m_pLastPathList = null;

							//눕기 중단은 불가능
							if (!IsOnCamouflage())
							{
								m_eState	= AIState.eRunaway;
							}
						}
					}
				}
			}
		}
	}

	//최종 결정된 내용을 행동에 반영한다
	private void AIAct()
	{
		int iOwnPosX, iOwnPosY;
		MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iOwnPosX, out iOwnPosY);


		//태거는 가까운 사람을 따라가는 행동을 한다
		m_bRun = false;
		// m_bRun is reset every tick, so running happens only on ticks where the opponent is near.
		if (m_eState == AIState.eChase)
		{
			if (m_isNear)
			{
				// A nearby chase always requests item use, whatever item is held.
				m_bItemReserv = true;
				m_bRun = true;
			}

			//경로를 등록한다
			RegistPathPoint(m_pLastPathList);
		}
		//데스 도망자는 도망간다
		else if (m_eState == AIState.eRunaway)
		{
			int iDistance;
			float checkStime = Time.realtimeSinceStartup;
			if (m_isNear)
			{
				// Camouflage is excluded because its use is reserved only by AIThink's hiding
				// branch.
				if (m_kOwnItem != null && m_kOwnItem.GetType() != Buff.BuffType.Camouflage)
					m_bItemReserv = true;
				m_bRun = true;
			}

			// Candidate tiles are sampled within ±iPathLen in X and ±2*iPathLen in Y, matching the
			// doubled Y step of iso tiles.
			int iPathLen = 3;			//판단 범위
			int iNumOfcandidate = 5 + 5*m_iDifficultLevel;
			int iDestTPosX = 0;
			int iDestTPosY = 0;

			//술래의 위치를 구한다
			List<Algorithms.PathFinderNode> pPathList = null;
			// When there is no tagger, the nearest opponent is fled from instead; with neither,
			// the tick does nothing.
			Unit pTarget = MapManager.GetInst().m_pTagger != null ? MapManager.GetInst().m_pTagger.m_pUnit : null;
			if (pTarget == null)
			{
				Algorithms.Point pTempDestPos;
				pTarget = FindCloserUnit(out pPathList, out pTempDestPos, out iDistance);
				if (pTarget == null)
					return;
			}

			//상대방이 기절해 있거나 실드가 지워져 있으면 도망칠 확률이 현저히 낮아진다
			if (pTarget.m_bStun || pTarget.m_kCurArrow == Vector3.zero)
			{
				// A stunned tagger, or one whose m_kCurArrow is zero, widens the search to 8 tiles
				// with fewer samples. A transparent or camouflaged tagger fixes the sample count
				// at 3 or 5.
				iPathLen = 8;
				iNumOfcandidate = 5 + 2*m_iDifficultLevel;
			}
			else if (pTarget.IsOnTransparent())
			{
				iNumOfcandidate = 3;
			}
			else if (pTarget.IsOnCamouflage())
			{
				iNumOfcandidate = 5;
			}

			int iPosX, iPosY, iTPosX, iTPosY;
			// Points from the tagger toward this unit, which is the direction of escape.
			Vector3 kCenterToTarget = m_kStartNetPos - pTarget.m_kStartNetPos;
			kCenterToTarget.Normalize();
			Vector2 kVec2CenterToTarget = AABB.V2(kCenterToTarget);

			MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);
			MapManager.GetInst().GetIsoTilePos(pTarget.m_kStartNetPos, out iTPosX, out iTPosY);

			//결과를 저장할 곳을 만든다
			List<float> kCandidateDistance = new List<float>();
			// Keyed by score, so two candidates with exactly the same score keep only the first
			// one.
			Dictionary<float, Algorithms.Point> kCandidatePos = new Dictionary<float, Algorithms.Point>();

			//후보들의 멀리에서 부터 다시 거리를 잰다
			for (int i=0; i<iNumOfcandidate; ++i)
			{
				// FindRandomPlace can return the same tile twice, or (0,0) on failure; repeats are
				// skipped below, so fewer than iNumOfcandidate scores may result.
				Algorithms.Point kCandidate = FindRandomPlace(
					new Algorithms.Point(iPosX-iPathLen, iPosY-iPathLen*2),
					new Algorithms.Point(iPosX+iPathLen, iPosY+iPathLen*2));

				//중복된 것은 제외한다
				if (kCandidatePos.ContainsValue(kCandidate))
				{
					continue;
				}
				Vector3 kCandPos = MapManager.GetInst().GetTileCenterPos(kCandidate.X, kCandidate.Y);

				//술래와 벌어지는정도(패널티)를 측정
				float fAPenalty = Vector2.Distance(AABB.V2(pTarget.m_kStartNetPos), AABB.V2(kCandPos)) * 10.0f;


				//도망칠 곳으로 가는 경로를 얻는다
				pPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX, iPosY), kCandidate);
				
				//도망칠 곳으로 가버리면 위치 패널티를 만든다, [0]은 내위치이므로 건너 뛰고 1부터 찾는다
				bool isRight = (pTarget.m_bStun)? true:false;
				// A candidate is accepted only if its path does not pass through the tagger's
				// tile, or if the tagger is stunned. Candidates with no usable path are accepted
				// only in the stunned case.
				if (pPathList != null && pPathList.Count > 1)
				{
					if (!IsContainsPoint(pPathList, new Algorithms.Point(iTPosX, iTPosY)))
					{
						isRight = true;
					}

					//도망칠 곳 일보 전으로 술래가 등 뒤에 들어와(기우뚱) 잇나 검사 
					Algorithms.Point kTPathPos	= ConvertPathTileToIsoTile(pPathList[1]);
					Vector2 kVec2CenterToCand = MapManager.GetInst().GetTileCenterPos(kTPathPos.X, kTPathPos.Y) - AABB.V2(m_kStartNetPos);
					kVec2CenterToCand.Normalize();

					// Dot products above zero with either vector rotated ±45° from the escape
					// direction cover every first step within 135° of that direction. Only a step
					// within 45° of heading straight at the tagger misses the bonus.
					Vector2 kRotVec1 = Quaternion.AngleAxis( 45.0f, Vector3.forward) * kVec2CenterToTarget;
					Vector2 kRotVec2 = Quaternion.AngleAxis(-45.0f, Vector3.forward) * kVec2CenterToTarget;
					//양옆 50도는 피하도록
					if (Mathf.Acos(Vector2.Dot(kVec2CenterToCand, kRotVec1)) < 1.5707964f ||
						Mathf.Acos(Vector2.Dot(kVec2CenterToCand, kRotVec2)) < 1.5707964f)
					{
						// For example, a tile 4 units from the tagger whose first step points away
						// scores 40 + 20 = 60, which beats a tile 5 units away whose first step
						// heads at the tagger (50).
						fAPenalty += 20.0f;
					}
				}


				//계산해 놓은 것들을 저장해 놓는다(패널티)
				if (!kCandidateDistance.Contains(fAPenalty) && isRight == true)
				{
					kCandidateDistance.Add(fAPenalty);
					kCandidatePos.Add(fAPenalty, kCandidate);
				}
			}

			//도망칠 경로들을 정렬 후 가장 길면? 그리고 그 결과를 반영해서 도망간다
			kCandidateDistance.Sort();
			kCandidateDistance.Reverse();
			if (kCandidateDistance.Count > 0)
			{
				iDestTPosX	= kCandidatePos[kCandidateDistance[0]].X;
				iDestTPosY	= kCandidatePos[kCandidateDistance[0]].Y;
				// RegistPathPoint keeps the old waypoints if this path lookup fails.
				RegistPathPoint(MapManager.GetInst().FindPath(new Algorithms.Point(iOwnPosX, iOwnPosY), new Algorithms.Point(iDestTPosX, iDestTPosY)));
			}

			float fchecktime = Time.realtimeSinceStartup - checkStime;
		}
		//여러가지 찾기를 한다(적당히 챙김?)
		else if (m_eState == AIState.eEatCurse)
		{
			// These states just follow the path AIThink or ThinkInFreedom stored this tick; a null
			// path keeps the previous waypoints.
			RegistPathPoint(m_pLastPathList);
		}
		else if (m_eState == AIState.eEatItem)
		{
			RegistPathPoint(m_pLastPathList);
		}
		else if (m_eState == AIState.eEatSP)
		{
			RegistPathPoint(m_pLastPathList);
		}
		//여러가지 숨을 곳 찾기를 한다(부쉬)
		else if (m_eState == AIState.eHide)
		{
			RegistPathPoint(m_pLastPathList);
		}
		else if (m_eState == AIState.eAvoid)
		{
			RegistPathPoint(m_pLastPathList);
		}
	}

	private bool IsContainsPoint(List<Algorithms.PathFinderNode> pList, Algorithms.Point pPos)
	{
		foreach (Algorithms.PathFinderNode it in pList)
		{
			// Path nodes are converted before comparison, because pPos is in iso tile coordinates.
			if (ConvertPathTileToIsoTile(it) == pPos)
				return true;
		}
		return false;
	}

	private Algorithms.Point FindRandomPlace(Algorithms.Point kMinTilePos, Algorithms.Point kMaxTilePos)
	{
		const int iRecur = 1000;		//1000 회 시도해봄

		// Rejection sampling: tries up to 1000 random tiles in the box until one is walkable.
		for (int i=0; i<iRecur; ++i)
		{
			int iTPiosX = Chemi.Random.Range(kMinTilePos.X, kMaxTilePos.X);
			int iTPiosY = Chemi.Random.Range(kMinTilePos.Y, kMaxTilePos.Y);

			if (MapManager.GetInst().IsWay(iTPiosX, iTPiosY))
				return new Algorithms.Point(iTPiosX, iTPiosY);
		}

		print("nono");
		// (0,0) on failure; callers treat it like any other candidate.
		return new Algorithms.Point(0, 0);	//실패..
	}

	//도망자와 술래에 관계없이 막 돌아다릴 구역을 찾는다
	private void ThinkInFreedom(out Algorithms.Point pTPos)
	{
		//각 판단 별로 점수를 측정을 해서 개연성이 가장 높은 행동을 하기로 한다
		Dictionary<AIState, int> kCandTable = new Dictionary<AIState, int>();
		// Weights by distance rank among the candidate goals. At most three goals are collected,
		// so the fourth weight is never used.
		int[] iProb = new int[]{50, 25, 13, 6};
		pTPos = new Algorithms.Point(-1, -1);
		Unit otherUnit = MapManager.GetInst().m_pTagger != null ? MapManager.GetInst().m_pTagger.m_pUnit : null;

		//일단 기타 행동을 결정한다(스피드업, 나반사 타일 가는거)
		if (m_eNextState == AIState.eNone)
		{
			List<float> pCandidates = new List<float>();
			float fADist;
			Algorithms.Point pATPos = new Algorithms.Point(-1, -1);
			GameObject pAObj;
			// The speed-up box is considered only when no item is held and HP is at least half of
			// the maximum; the SP tile only when SP is below half.
			if ((pATPos = FindItemBox(ItemBox_obj.ItemBoxType.Active, out fADist, out pAObj)) != new Algorithms.Point(-1, -1) && m_kOwnItem == null	//이펙트 받아서 쓰고 있지 않거나
					&& m_fHp >= m_fHpMax/2.0f)	//체력이 낮을 때는 하지 않는다
			{
				pCandidates.Add(fADist);
			}

			float fBDist;
			Algorithms.Point pBTPos = new Algorithms.Point(-1, -1);
			GameObject pBObj;
			if ((pBTPos = FindItemBox(ItemBox_obj.ItemBoxType.Curse, out fBDist, out pBObj)) != new Algorithms.Point(-1, -1))
			{
				pCandidates.Add(fBDist);
			}

			float fCDist;
			Algorithms.Point pCTPos = new Algorithms.Point(-1, -1);
			GameObject pCObj;
			if ((pCTPos = FindSp(out fCDist, out pCObj)) != new Algorithms.Point(-1, -1) && m_fSp < m_fSpMax/2.0f)
			{
				pCandidates.Add(fCDist);
			}

			pCandidates.Sort();
			//A:SpeedUp, B:Mushroom, C:Sp
			if (pCandidates.IndexOf(fADist) != -1)
			{
				// Rank comes from IndexOf on the sorted distances, so the nearest goal gets 50,
				// the next 25 and the third 13. Equal distances share a rank.
				int prob = iProb[pCandidates.IndexOf(fADist)];
				if (IsTagger() == false)
				{
					// For a runner, a goal within 2*m_iRunRange path steps of the tagger loses 30
					// (50 for SP) and is dropped if it reaches zero. With no tagger,
					// DistanceObjFromUnit returns int.MaxValue, so no goal is reduced.
					if (DistanceObjFromUnit(pAObj, otherUnit) <= m_iRunRange*2)
						prob -= 30;
					prob = Mathf.Max(0, prob);
				}
				if (prob > 0)
				{
					kCandTable.Add(AIState.eEatItem, prob);
				}
			}
			if (pCandidates.IndexOf(fBDist) != -1)
			{
				int prob = iProb[pCandidates.IndexOf(fBDist)];

				if (IsTagger())
				{
					// A tagger strongly favours the curse box by adding 50 to its weight.
					prob += 50;
				}
				else
				{
					if (DistanceObjFromUnit(pBObj, otherUnit) <= m_iRunRange*2)
						prob -= 30;
					prob = Mathf.Max(0, prob);
				}
				if (prob > 0)
				{
					kCandTable.Add(AIState.eEatCurse, prob);
				}
			}
			if (pCandidates.IndexOf(fCDist) != -1)
			{
				int prob = iProb[pCandidates.IndexOf(fCDist)];
				if (IsTagger() == false)
				{
					if (DistanceObjFromUnit(pCObj, otherUnit) <= m_iRunRange*2)
						prob -= 50;
					prob = Mathf.Max(0, prob);
				}
				if (prob > 0)
				{
					// The table gets the unadjusted rank weight; the adjusted value only decides
					// whether the SP goal enters it.
					kCandTable.Add(AIState.eEatSP, iProb[pCandidates.IndexOf(fCDist)]);
				}
			}

			//파워와 달리기를 골라서 다음 행동으로 가면?
			int summ = 0;
			// Weighted roll in the table's enumeration order. For example, with EatItem 50 and
			// EatCurse 25 a roll of 60 leaves 10 after EatItem, so EatCurse is chosen. An empty
			// table leaves eNone.
			foreach (KeyValuePair<AIState, int> it in kCandTable)
				summ += it.Value;
			
			int curKind = Chemi.Random.Range(1, summ);
			AIState eState = AIState.eNone;
			foreach (KeyValuePair<AIState, int> it in kCandTable)
			{
				eState = it.Key;
				curKind -= it.Value;
				if (curKind <= 0)
					break;
			}

			 
			if (eState == AIState.eEatItem)
			{
				pTPos = pATPos;
				m_kStatePos = pTPos;
				m_pTargetObj = pAObj;
			}
			else if (eState == AIState.eEatCurse)
			{
				pTPos = pBTPos;
				m_kStatePos = pTPos;
				m_pTargetObj = pBObj;
			}
			else if (eState == AIState.eEatSP)
			{
				pTPos = pCTPos;
				m_kStatePos = pTPos;
				m_pTargetObj = pCObj;
			}
			else if (eState == AIState.eNone)
			{
				//술래면 여기에서 추격모드
				if (IsTagger())
				{
					// A tagger with no goal chases the nearest opponent. pTPos is that opponent's
					// tile, or (-1,-1) if there is none.
					int iDistance;
					List<Algorithms.PathFinderNode> pPathList = null;
					FindCloserUnit(out pPathList, out pTPos, out iDistance);
					eState = AIState.eChase;
				}
				//도망자면 현재 위치에서 가장 먼 위치로 조건을 갱신(단 패널티가 가장 낮은 자리로 이동하도록 강제함?)
				else
				{
					// A runner samples 3 + m_iDifficultLevel walkable tiles within ±10 X and ±20
					// Y, measures each by path length from the tagger, and picks the longest. With
					// no tagger, one tile is sampled and measured from itself.
					int iPathLen = 3 + m_iDifficultLevel;	//판단 범위
					if (otherUnit == null)
					{
						iPathLen = 1;
					}
					List<int> pPathLenCandidates = new List<int>();
					Dictionary<int, Algorithms.Point> kCandDict = new Dictionary<int, Algorithms.Point>();
					int iPosX, iPosY;
					MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iPosX, out iPosY);
					for (int i=0; i<iPathLen; ++i)
					{
						Algorithms.Point kRandPnt = FindRandomPlace(
							new Algorithms.Point(iPosX-10, iPosY-20),		//타일좌표를 기준으로 후보를 찾는다
							new Algorithms.Point(iPosX+10, iPosY+20));

						if (kCandDict.ContainsValue(kRandPnt))
						{
							continue;
						}

						int iPosX2, iPosY2;
						if (otherUnit != null)
						{
							MapManager.GetInst().GetIsoTilePos(otherUnit.m_kStartNetPos, out iPosX2, out iPosY2);
						}
						else
						{
							iPosX2 = kRandPnt.X;
							iPosY2 = kRandPnt.Y;
						}
						List<Algorithms.PathFinderNode> pPathList = MapManager.GetInst().FindPath(new Algorithms.Point(iPosX2, iPosY2), kRandPnt);
						if (pPathList != null)
						{
							int iPLen = pPathList.Count;
							pPathLenCandidates.Add(iPLen);
							// Tiles with equal path length keep only the first one, but every
							// length is still ranked.
							if (!kCandDict.ContainsKey(iPLen))
								kCandDict.Add(iPLen, kRandPnt);
						}
					}

					//가장 멀리 갈 곳으로 정한다
					pPathLenCandidates.Sort();
					pPathLenCandidates.Reverse();

					// If no sample had a path, eState stays eNone and pTPos stays (-1,-1).
					if (pPathLenCandidates.Count > 0)
					{
						pTPos						= kCandDict[pPathLenCandidates[0]];
						m_kStatePos					= pTPos;
						eState						= AIState.eAvoid;
					}
				}
			}

			m_eNextState				= eState;
		}
		else
		{
			int iOwnPosX, iOwnPosY;
			MapManager.GetInst().GetIsoTilePos(m_kStartNetPos, out iOwnPosX, out iOwnPosY);
			
			//아이템 찾기이면 그게 없거나 다른 사람 것일 경우 무조건 기타 행동을 한다
			if (m_eNextState == AIState.eEatItem || m_eNextState == AIState.eEatCurse)
			{
				// An eat goal is dropped when its box is disabled, or, for a runner, when another
				// unit owns it.
				if (m_pTargetObj.GetComponent<ItemBox_obj>().IsEnable() == false ||
					(IsTagger() == false && m_pTargetObj.GetComponent<ItemBox_obj>().GetOwner() != null && m_pTargetObj.GetComponent<ItemBox_obj>().GetOwner() != this))
				{
					m_eNextState = AIState.eNone;
				}
				else
				{
					pTPos = m_kStatePos;
				}
			}
			//파워 찾기이면 그게 없거나 자신이 밟았으면 무조건 기타 행동을 한다
			else if (m_eNextState == AIState.eEatSP)
			{
				if (m_pTargetObj.activeSelf == false)
				{
					m_eNextState = AIState.eNone;
				}
				else
				{
					pTPos = m_kStatePos;
				}
			}
			//도망가기이면 완료됐을 경우 기타 행동을 한다
			else if (m_eNextState == AIState.eAvoid)
			{
				pTPos = m_kStatePos;
				// An avoid goal ends once the unit stands on its tile.
				if (new Algorithms.Point(iOwnPosX, iOwnPosY) == m_kStatePos)
				{
					m_eNextState = AIState.eNone;
				}
			}

			// The recursive call starts in the eNone branch and picks a fresh goal, so it recurses
			// only once.
			if (m_eNextState == AIState.eNone)
			{
				ThinkInFreedom(out pTPos);
			}
		}
		// A chase is never kept as a pending goal, so the tagger's target is re-chosen on every
		// tick.
		m_eState = m_eNextState;
		if (m_eNextState == AIState.eChase)
			m_eNextState = AIState.eNone;
	}
}
