// Stand-in for CN Controls' CNJoystick (the on-screen stick): it takes the host's input. CNJoystick.SetInput(x, y)
// (the host's `stick <x> <y>`; 0 0 lets go) sets the stick of every joystick; `direction` reads it.
using UnityEngine;

public class CNJoystick : MonoBehaviour
{
    static Vector3 s_kInput;

    // The stick's direction, its length at most 1 (zero when let go).
    public static void SetInput(float x, float y)
    {
        s_kInput = new Vector3(x, y, 0);
        if (s_kInput.magnitude > 1) s_kInput.Normalize();
    }
    public Vector3 direction { get { return s_kInput; } }
}
