/*
 * Base component for objects placed on the tile map. Subclasses override CollisionEvent,
 * NotCollisionEvent, TimeStamp and GetObjType. The base class lifts the object by the map's tile
 * adjustment on Start and keeps its depth in sync with its height each physics step.
 */
using SmoothMoves;
using UnityEngine;


public class ObjBase : MonoBehaviour
{
    public bool m_isHalfUp;
    public bool m_isTileCollision;

    public virtual Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
        return kTargetPos;
    }
	public virtual void NotCollisionEvent( Unit pUnit ){}
	public virtual ObjType GetObjType(){ return ObjType.None; }

    public Transform m_kTf;
    private Vector3 m_kTempPos;

    protected void Awake()
    {
        m_kTf = transform;
        m_kTempPos = Vector3.zero;
    }

    protected void Start()
    {
        // Half-up objects sit 0.3 higher than the map's standard tile offset. Subclasses with
        // their own Start call base.Start so that this offset is still applied.
        float fAdjY = MapManager.m_fTileAdjY;
        if (m_isHalfUp)
        {
            fAdjY += 0.3f;

        }
        
        m_kTf.localPosition += new Vector3(0, fAdjY, 0);
    }

    public virtual void TimeStamp(float fDeldu)
    {
    }

	protected void Update ()
	{
	}

    public bool m_isSorting = true;
    protected void FixedUpdate()
    {
        if (m_isSorting)
        {
            // Depth is world y minus 100, so an object lower on screen gets a smaller z.
            m_kTempPos.Set(m_kTf.localPosition.x, m_kTf.localPosition.y, m_kTf.position.y - 100f);
            m_kTf.localPosition = m_kTempPos;
        }
    }

    public enum ObjType
    {
        None,
        Box,
        Sp,
        ItemBox,
        Trap,
        Warp,
        Bush,
        ATrap
    }
}
