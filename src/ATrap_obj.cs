/*
 * Trap object that can hide inside a bush. BushAreaCheck compares the trap's isometric tile with
 * each bush tile from BushManager. On a match, the trap registers with that bush's group, draws
 * just in front of the bush at half opacity and records the group. It also hides its renderer when
 * the local player's bush group differs. Destroy removes the registration only if such a match was
 * recorded.
 */
using System;

using UnityEngine;

/// <summary>
/// 길/사람에 깔리는 함정
/// </summary>
public class ATrap_obj : ObjBase {
    private bool m_isOnBush;
    private int m_iBushGroupNum;

    public ATrap_obj() {}

    /// <summary> 초기화 </summary>
    public void Start() {
        base.Start();
    }

    public void Destroy() {
        // m_isOnBush is set only by BushAreaCheck, so a trap that never matched a bush skips the
        // removal.
        if(m_isOnBush) {
            BushManager.GetInst().RemoveBushHideObject(m_iBushGroupNum, this);
        }
    }

    public void BushAreaCheck(Unit pUnit) {
        Transform pTransform = this.transform;

        foreach(Bush_obj bushObj in BushManager.GetInst().GetBushList()) {
            if(bushObj) {
                Int32 iMyTileX;
                Int32 iMyTileY;
                MapManager.GetInst().GetIsoTilePos(pTransform.position, out iMyTileX, out iMyTileY);

                Int32 iTargetTileX;
                Int32 iTargetTileY;
                MapManager.GetInst().GetIsoTilePos(bushObj.transform.position, out iTargetTileX, out iTargetTileY);

                // The loop does not stop at the first match: every bush on the same tile registers
                // the trap, and the group of the last matching bush is the one kept for Destroy.
                if (iMyTileX == iTargetTileX &&
                    iMyTileY == iTargetTileY) {
                    BushManager.GetInst().AddBushHideObject(bushObj.GetGroupNum(), this);

                    pTransform.localPosition = new Vector3(pTransform.localPosition.x,
                                                        pTransform.localPosition.y,
                                                        bushObj.transform.localPosition.z - 1.0f);

                    tk2dSprite kSpriteTrap = this.GetComponent<tk2dSprite>();
                    Color kColor = kSpriteTrap.color;
                    kColor.a = 0.5f;
                    kSpriteTrap.color = kColor;

                    m_isOnBush = true;
                    m_iBushGroupNum = bushObj.GetGroupNum();

                    if(pUnit.m_pGameScene.m_pMe.m_iBushGroup != bushObj.GetGroupNum()) {
                        GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
    }

    /// <summary> 오브젝트 타입 리턴 </summary>
    public override ObjType GetObjType() {
        return ObjType.ATrap;
    }
}
