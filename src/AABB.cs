using UnityEngine;

public static class AABB
{
    // z를 버린 2D 좌표
    public static Vector2 V2(Vector3 kPos)
    {
        return new Vector2(kPos.x, kPos.y);
    }
}
