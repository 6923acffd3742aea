using UnityEngine;

/// <summary>
/// 유닛에 걸리는 버프, 저주, 사용 아이템
/// m_isActive 인 것은 아이템 : 들고 있다가 아이템 버튼으로 쓰면 버프가 된다. 아닌 것은 바로 걸린다.
/// 이름이 ...All_ 인 저주는 상자를 연 유닛을 뺀 모든 유닛에게 걸린다.
/// </summary>
public class Buff
{
	public enum BuffType
	{
		HPPlus_S, SPPlus_S, NetAttack, Trap, Transparent, Acceleration, Scanner, Camouflage, ChangeNotMe,
		HPMinusAll_S, HPMinusAll_M, SPMinusAll_S, CtrlReverseAll_S, ViewReverseAll_S, SightDecreaseAll_S, SpeedMinusAll_S,
		TransparentFast
	}

	const float		NET_SPEED		= 6.0f;		// 그물이 날아가는 초당 거리 (0.5초 동안)
	const float		HIT_RANGE		= 0.4f;		// 그물이 이 거리 안의 유닛을 잡는다

	public Unit		m_pOwner;
	BuffType		m_eType;
	public bool		m_isActive;
	public float	m_fDuringTime;
	public float	m_fAmountValue;

	GameObject		m_pObj;			// 버프 표시, 날아가는 그물, 깔린 덫
	Vector3			m_kPos;			// 그물의 위치
	Vector3			m_kDir;			// 그물이 날아가는 방향
	int				m_iTileX, m_iTileY;	// 덫이 깔린 타일

	public Buff(Unit pOwner, BuffType eType)
	{
		m_pOwner = pOwner;
		m_eType = eType;

		switch (eType)
		{
		case BuffType.HPPlus_S:				m_fAmountValue = 20.0f;	break;
		case BuffType.SPPlus_S:				m_fAmountValue = 10.0f;	break;
		case BuffType.NetAttack:			m_isActive = true;	m_fDuringTime = 0.5f;	m_fAmountValue = 2.0f;	break;	// 날아가는 시간, 기절 시간
		case BuffType.Trap:					m_isActive = true;	m_fDuringTime = 30.0f;	m_fAmountValue = 2.0f;	break;	// 깔려 있는 시간, 기절 시간
		case BuffType.Transparent:			m_isActive = true;	m_fDuringTime = 5.0f;	break;
		case BuffType.Acceleration:			m_isActive = true;	m_fDuringTime = 5.0f;	m_fAmountValue = 0.3f;	break;
		case BuffType.Scanner:				m_isActive = true;	m_fDuringTime = 5.0f;	break;
		case BuffType.Camouflage:			m_isActive = true;	m_fDuringTime = 5.0f;	break;
		case BuffType.HPMinusAll_S:			m_fAmountValue = 10.0f;	break;
		case BuffType.HPMinusAll_M:			m_fAmountValue = 20.0f;	break;
		case BuffType.SPMinusAll_S:			m_fAmountValue = 10.0f;	break;
		case BuffType.CtrlReverseAll_S:		m_fDuringTime = 5.0f;	break;
		case BuffType.ViewReverseAll_S:		m_fDuringTime = 5.0f;	break;
		case BuffType.SightDecreaseAll_S:	m_fDuringTime = 5.0f;	break;
		case BuffType.SpeedMinusAll_S:		m_fDuringTime = 5.0f;	m_fAmountValue = 0.3f;	break;
		}
	}

	public new BuffType GetType()
	{
		return m_eType;
	}

	// 다른 모든 유닛에게 거는 저주
	public bool IsAll()
	{
		return m_eType.ToString().Contains("All_");
	}

	// 이동 속도 증감 (배율에 더한다)
	public float GetSpeedRate()
	{
		if (m_eType == BuffType.Acceleration || m_eType == BuffType.TransparentFast)
			return m_fAmountValue;
		if (m_eType == BuffType.SpeedMinusAll_S)
			return -m_fAmountValue;
		return 0.0f;
	}

	// 주인에게 걸린다
	public void Begin()
	{
		switch (m_eType)
		{
		case BuffType.HPPlus_S:			m_pOwner.OffsetHp(m_fAmountValue);	break;
		case BuffType.SPPlus_S:			m_pOwner.OffsetSp(m_fAmountValue);	break;
		case BuffType.HPMinusAll_S:
		case BuffType.HPMinusAll_M:		m_pOwner.OffsetHp(-m_fAmountValue);	break;
		case BuffType.SPMinusAll_S:		m_pOwner.OffsetSp(-m_fAmountValue);	break;
		case BuffType.ChangeNotMe:		m_pOwner.m_isOnChangeNotMe = true;	break;	// 술래가 내가 아닌 다른 유닛으로 바뀐다
		case BuffType.NetAttack:		// 마지막으로 움직인 방향으로 그물을 던진다
			m_kPos = m_pOwner.m_kStartNetPos;
			m_kDir = m_pOwner.m_kNetOldJoyStickVec != Vector3.zero ? m_pOwner.m_kNetOldJoyStickVec.normalized : -Vector3.up;
			m_pObj = Object.Instantiate(ItemManager.GetInst().GetItemObj("net"), m_kPos, Quaternion.identity) as GameObject;
			break;
		case BuffType.Trap:				// 서 있는 타일에 덫을 깐다
			MapManager.GetInst().GetIsoTilePos(m_pOwner.m_kStartNetPos, out m_iTileX, out m_iTileY);
			m_pObj = Object.Instantiate(ObjManager.GetInst().GetObj("aTrap")) as GameObject;
			m_pObj.transform.parent = MapManager.GetInst().m_pMapInst.transform;
			m_pObj.transform.localPosition = (Vector3)MapManager.GetInst().GetTileCenterPos(m_iTileX, m_iTileY) - new Vector3(0, MapManager.m_fTileAdjY, 0);
			m_pObj.GetComponent<ATrap_obj>().BushAreaCheck(m_pOwner);
			break;
		default:						// 시간 동안 걸려 있는 버프 : 유닛 위에 표시한다
			if (m_fDuringTime <= 0.0f)
				break;
			m_pObj = Object.Instantiate(ItemManager.GetInst().GetBuffUIObj()) as GameObject;
			m_pObj.transform.parent = m_pOwner.transform;
			m_pObj.transform.localPosition = Vector3.zero;
			m_pObj.GetComponent<tk2dSprite>().SetSprite("buff_" + m_eType);
			RefreshView();
			break;
		}
	}

	// 매 틱 : 그물이 날아가 닿은 유닛을, 덫이 밟은 유닛을 기절시킨다
	public void Update(float fDeldu)
	{
		if (m_eType != BuffType.NetAttack && m_eType != BuffType.Trap)
			return;

		if (m_eType == BuffType.NetAttack)
		{
			m_kPos += m_kDir * (NET_SPEED * fDeldu);
			m_pObj.transform.position = m_kPos;
		}

		foreach (GameObject pCharObj in m_pOwner.m_pGameScene.m_kCharList)
		{
			Unit pUnit = pCharObj.GetComponent<Unit>();
			if (pUnit == m_pOwner || pUnit.m_isOut)
				continue;

			if (m_eType == BuffType.NetAttack)
			{
				if (Vector2.Distance(AABB.V2(m_kPos), AABB.V2(pUnit.m_kStartNetPos)) > HIT_RANGE)
					continue;
				pUnit.SetStunTime(m_fAmountValue);
				if (Tutorial.GetInst().IsEnable())
					Tutorial.GetInst().NetAttacked(m_pOwner, pUnit);
			}
			else
			{
				int iX, iY;
				MapManager.GetInst().GetIsoTilePos(pUnit.m_kStartNetPos, out iX, out iY);
				if (iX != m_iTileX || iY != m_iTileY)
					continue;
				if (!pUnit.m_pUser.ReadyItemActive(ReadyItem.ItemType.DefenceTrap))
					pUnit.SetStunTime(m_fAmountValue);
				if (m_pOwner == m_pOwner.m_pGameScene.m_pMe)
					HiddenConditionManager.GetInst().IncreaseValue(HiddenConditionManager.TRAP4TIMES);
			}
			m_fDuringTime = 0.0f;
			break;
		}
	}

	// 시간이 다 되었다
	public void End()
	{
		if (m_pObj == null)
			return;
		if (m_eType == BuffType.Trap)
			m_pObj.GetComponent<ATrap_obj>().Destroy();
		Object.Destroy(m_pObj);
		m_pObj = null;
		if (m_eType != BuffType.NetAttack && m_eType != BuffType.Trap)
			RefreshView();
	}

	// 버프가 바뀌면 내 화면 : 투명, 위장, 스캐너에 따라 보이는 유닛, 뒤집힌 시야
	void RefreshView()
	{
		Unit pMe = m_pOwner.m_pGameScene.m_pMe;
		foreach (GameObject pCharObj in m_pOwner.m_pGameScene.m_kCharList)
			pCharObj.GetComponent<Unit>().RefreshVisible();

		if (m_eType == BuffType.ViewReverseAll_S && m_pOwner == pMe)
			GameObject.Find("/tk2dCamera").transform.localRotation = pMe.IsOnBuff(BuffType.ViewReverseAll_S) ? Quaternion.AngleAxis(180.0f, Vector3.forward) : Quaternion.identity;
	}
}
