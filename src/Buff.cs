using UnityEngine;

/// <summary>
/// 유닛에 걸리는 버프, 저주, 사용 아이템
/// </summary>
public class Buff
{
	public enum BuffType
	{
		HPPlus_S, SPPlus_S, NetAttack, Trap, Transparent, Acceleration, Scanner, Camouflage, ChangeNotMe,
		HPMinusAll_S, HPMinusAll_M, SPMinusAll_S, CtrlReverseAll_S, ViewReverseAll_S, SightDecreaseAll_S, SpeedMinusAll_S,
		TransparentFast
	}

	public Unit		m_pOwner;
	BuffType		m_eType;
	public bool		m_isActive;
	public float	m_fDuringTime;
	public float	m_fAmountValue;

	public Buff(Unit pOwner, BuffType eType)
	{
		m_pOwner = pOwner;
		m_eType = eType;
	}

	public new BuffType GetType()
	{
		return m_eType;
	}
}
