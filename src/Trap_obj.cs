/*
 * A trap that hurts each unit once per entry: 20 HP by default, or 5 SP when m_isHpReducer is
 * false. m_kTriggerMap records units still on the trap, and NotCollisionEvent removes them so that
 * they are hit again on re-entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trap_obj : ObjBase
{
    private Dictionary<Unit, bool> m_kTriggerMap;
    public bool m_isHpReducer = true;

    public Trap_obj()
    {
        this.m_kTriggerMap = new Dictionary<Unit, bool>();
    }

    public void Start()
    {
        base.Start();
	}

	public override ObjType GetObjType()
	{
		return ObjType.Trap;
	}

	public override void NotCollisionEvent( Unit pUnit )
	{
        this.m_kTriggerMap.Remove(pUnit);
	}

    public override Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
        // Repeated collisions while the unit stays on the trap find the key and do nothing.
        if (!this.m_kTriggerMap.ContainsKey(pUnit))
        {
            this.m_kTriggerMap[pUnit] = true;
            if (m_isHpReducer)
            {
                pUnit.OffsetHp(-20f);
            }
            else
            {
                pUnit.OffsetSp(-5f);
            }
        }
        return kTargetPos;
    }
}
