/*
 * Turns a map tile into a bush that hides the units inside it. Start reads the bush's group number
 * from the tile it sits on and registers the bush with BushManager. CollisionEvent runs when a
 * unit touches the bush: it records the bush and group on the unit, shakes the bush, and updates
 * visibility for the local player and other characters. NotCollisionEvent reverses this only for a
 * unit whose m_pBush is this bush. Group 0 on a unit means it is in no bush.
 */
using UnityEngine;
using SmoothMoves;
using System.Collections;
using System.Collections.Generic;

public class Bush_obj	:ObjBase
{
	public Bush_obj()
	{
	}
	
	// Use this for initialization
	public void Start () 
    {
        base.Start();
        m_kTf = transform;
        // The group number is the integer value stored on the tile under this bush on the object
        // layer, so bushes painted with the same value form one group. When no tile map is loaded,
        // registration is skipped and the group stays 0.
        if (MapManager.GetInst().m_pTileMap != null)
        {
            int indexX;
            int indexY;
            MapManager.GetInst().GetIsoTilePos(transform.position, out indexX, out indexY);
            int tileId = MapManager.GetInst().m_pTileMap.GetTile(indexX, indexY, MapManager.m_iObjLayerNum);
            tk2dRuntime.TileMap.TileInfo tileInfo = MapManager.GetInst().m_pTileMap.GetTileInfoForTileId(tileId);

			m_iGroupNum = tileInfo.intVal;
            BushManager.GetInst().AddBush(this);
        }
	}

    private int m_iGroupNum;
	public int GetGroupNum()
	{
		return m_iGroupNum;
	}

    public override ObjType GetObjType()
    {
        return ObjType.Bush;
    }

    /// <summary>
    /// Squashes the bush to 70% height at once, and ShakeAni then springs it back.
    /// </summary>
    public void Shake()
    {
        transform.localScale = new Vector3(1, 0.7f, 1);
        StartCoroutine(ShakeAni());
    }

    IEnumerator ShakeAni()
    {
        // Any running tween named bushShake is stopped first, so repeated shakes start again from
        // the squashed scale instead of stacking.
        iTween.StopByName(gameObject, "bushShake");
        yield return new WaitForSeconds(0.01f);

        iTween.ScaleTo(gameObject, iTween.Hash(
            "name", "bushShake",
            "scale", Vector3.one,
            "time", 0.50f,
            "easetype" 
            , iTween.EaseType.easeOutElastic)  ); 
    }

	public override void NotCollisionEvent( Unit pUnit )
	{
		// The unit is ignored if it is in no bush or if its current bush is another one. After a
		// unit moves straight into a second bush, leaving the first one does nothing.
		if( pUnit.m_iBushGroup == 0 || pUnit.m_pBush != this ) return;

		int iIsMyGroup = pUnit.m_iBushGroup;

        Shake();
		pUnit.m_iBushGroup = 0;
        pUnit.m_pBush = null;
        pUnit.m_isSecretHide = false;

        if (pUnit != pUnit.m_pGameScene.m_pMe)
        {
            pUnit.SetVisible(true);
        }
        else
        {
            if (pUnit.IsOnBuff(Buff.BuffType.Scanner) == false)
            {
                // m_iBushGroup is already 0 here, so every other character sitting in any bush is
                // hidden from the local player.
                foreach (GameObject obj in pUnit.m_pGameScene.m_kCharList)
                {
                    Unit checkUnit = obj.GetComponent<Unit>();

                    if (pUnit != checkUnit && pUnit.m_iBushGroup != checkUnit.m_iBushGroup)
                        checkUnit.SetVisible(false);
                }

                List<ObjBase> list = BushManager.GetInst().GetBushHideObjectList(iIsMyGroup);
                if (list != null)
                {
                    foreach (ObjBase pObj in list)
                    {
                        pObj.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
		// Reapplies m_fAlpha, replacing the 0.5 alpha set while the unit was inside.
		pUnit.OnAlphaUpdate(pUnit.m_fAlpha);
    }

    public override Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
		bool isTrainMap = MapManager.GetInst().IsTrainMap();

        // While a unit stays in the same bush, repeated collisions only refresh its alpha: 0.5
        // normally, and 1 on the training map.
        if (pUnit.m_pBush == this)
        {
			if (!isTrainMap)
			{
				if ((!pUnit.IsOnTransparent() && !pUnit.IsOnCamouflage()) || pUnit.m_pGameScene.m_pMe.IsOnBuff(Buff.BuffType.Scanner))
					pUnit.OnAlphaUpdate(0.5f);
			}
			else
			{
				pUnit.OnAlphaUpdate(1f);
			}

            return kTargetPos;
        }

        // When a unit moves from one bush into another, the bush left behind is shaken. Any later
        // NotCollisionEvent from that bush returns early, because m_pBush now points here.
        if (pUnit.m_pBush != null)
        {
            pUnit.m_pBush.Shake();
        }
        
		pUnit.m_iBushGroup = m_iGroupNum;
        pUnit.m_pBush = this;

		Unit pTagger = MapManager.GetInst().m_pTagger != null ? MapManager.GetInst().m_pTagger.m_pUnit : null;

		if( !pUnit.IsTagger() && pTagger != null )
		{
			float fDist = (AABB.V2(pUnit.m_kStartNetPos) - AABB.V2(pTagger.transform.position)).sqrMagnitude;

			// The squared threshold is 6*6/100 = 0.36. A non-tagger is marked secretly hidden when
			// it is more than 0.6 from the tagger (measured from its m_kStartNetPos) or when it is
			// transparent.
			float fCheckLength = 6.0f * 6.0f;

			if( fDist > fCheckLength / 100 || pUnit.IsOnTransparent() )
				pUnit.m_isSecretHide = true;
		}
		
		if( Tutorial.GetInst().IsEnable() )	Tutorial.GetInst().BushIn(pUnit);

		Shake();
		SoundManager.GetSingleton().PlayShot( "snd_bush" );

        if (pUnit.m_pMyItemBox != null)
        {
            pUnit.m_pMyItemBox.CloseBox();
        }

        // Another unit is hidden only when its group differs from the local player's, and a
        // Scanner buff on the local player keeps it shown.
        if (pUnit != pUnit.m_pGameScene.m_pMe)
        {
            if (pUnit.m_iBushGroup != pUnit.m_pGameScene.m_pMe.m_iBushGroup)
            {
				if (pUnit.m_pGameScene.m_pMe.IsOnBuff(Buff.BuffType.Scanner) == false)
                	pUnit.SetVisible(false);
            }
        }
        else
        {
            // When the local player enters, characters already in the same group are revealed.
            // Transparent or camouflaged ones stay hidden unless the player has a Scanner. The
            // group's hidden objects get their renderers back.
            foreach (GameObject obj in pUnit.m_pGameScene.m_kCharList)
            {
                Unit checkUnit = obj.GetComponent<Unit>();

                if (pUnit != checkUnit && pUnit.m_iBushGroup == checkUnit.m_iBushGroup)
                {
                    bool isActive = true;
                    if (checkUnit.IsOnTransparent() || checkUnit.IsOnCamouflage())
                    {
                        if (pUnit.IsOnBuff(Buff.BuffType.Scanner) == false)
                            isActive = false;
                    }
                    checkUnit.SetVisible(isActive);
                }
            }

            List<ObjBase> list = BushManager.GetInst().GetBushHideObjectList(pUnit.m_iBushGroup);
            if (list != null)
            {
                foreach (ObjBase pObj in list)
                {
                    pObj.GetComponent<Renderer>().enabled = true;
                }
            }     
        }
        // Outside the training map, the local player always turns half transparent in a bush.
        // Other units do so only when they are neither transparent nor camouflaged, or when the
        // local player has a Scanner.
        if( (!isTrainMap) && ((!pUnit.IsOnTransparent() && !pUnit.IsOnCamouflage()) || pUnit.m_pGameScene.m_pMe.IsOnBuff(Buff.BuffType.Scanner) || pUnit == pUnit.m_pGameScene.m_pMe) )
			pUnit.OnAlphaUpdate(0.5f);
        return kTargetPos;
	}
}
