/*
 * A warp that, once per entry, spends one of the unit's keys and moves the unit to another warp on
 * the map. m_kTriggerMap keeps a unit that is still standing here from warping again until
 * NotCollisionEvent clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Warp_obj : ObjBase
{
    private Dictionary<Unit, bool> m_kTriggerMap;

    public Warp_obj()
    {
        this.m_kTriggerMap = new Dictionary<Unit, bool>();
    }

    public void Start()
    {
        base.Start();
	}

	public override ObjType GetObjType()
	{
		return ObjType.Warp;
	}

	public override void NotCollisionEvent( Unit pUnit )
	{
        this.m_kTriggerMap.Remove(pUnit);
	}

    public override Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
        if (!this.m_kTriggerMap.ContainsKey(pUnit))
        {
            this.m_kTriggerMap[pUnit] = true;
            // The search runs only when RemoveKey returns true, so a unit without a key is never
            // moved.
            if (pUnit.RemoveKey())
            {
                tk2dTileMap pTileMap = MapManager.GetInst().m_pMapInst.GetComponent<tk2dTileMap>();

                for (int i = 0; i < pTileMap.GetTilePrefabsListCount(); i++)
                {
                    int number = 0;
                    int setX = 0;
                    int setY = 0;
                    int setLayer = 0;
                    GameObject tile = null;
                    pTileMap.GetTilePrefabsListItem(i, ref number, ref setX, ref setY, ref setLayer, ref tile);

                    // Only prefabs on the object layer are checked, and this warp itself is
                    // skipped. The first other Warp in list order becomes the destination.
                    if (setLayer == MapManager.m_iObjLayerNum)
                    {
                        if (tile != null && tile != this.gameObject)
                        {
                            ObjBase obj = tile.GetComponent<ObjBase>();
                            if (obj != null && obj.GetObjType() == ObjType.Warp)
                            {
                                // The returned target position is also replaced, so the caller
                                // moves the unit to the destination rather than to its original
                                // target.
                                pUnit.SetPosition(tile.transform.localPosition);
                                kTargetPos = tile.transform.localPosition;
                                break;
                            }
                        }
                    }
                }
            }
        }

        return kTargetPos;
    }
}
