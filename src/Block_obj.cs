using System;

using UnityEngine;

/// <summary>
/// 블럭
/// </summary>
public class Block_obj : ObjBase {
    public Block_obj() {}

    /// <summary> 초기화 </summary>
    public void Start() {
        base.Start();
    }

    /// <summary> 오브젝트 타입 리턴 </summary>
    public override ObjType GetObjType() {
        return ObjType.Box;
    }

    /// <summary>
    /// 충돌시 발생하는 이벤트 처리
    /// </summary>
    /// <param name="iTileX">타일x좌표 </param>
    /// <param name="iTileY">타일y좌표 </param>
    /// <param name="pUnit">유닛 정보 </param>
    /// <param name="kTargetPos">유닛의 이동 위치 </param>
    /// <returns></returns>
    public override Vector3 CollisionEvent(Int32 iIndex, Int32 iTileX, Int32 iTileY, Unit pUnit, Vector3 kTargetPos) {
        return kTargetPos;
    }
}
