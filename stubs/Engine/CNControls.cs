// Stand-in for CN Controls' CNJoystick (the on-screen stick): it takes the host's input. CNJoystick.SetInput(x, y)
// (the host's `stick <x> <y>`; 0 0 lets go) sets the stick of every joystick; `direction` reads it, and while it is
// held JoystickMovedEvent fires each frame, then FingerLiftedEvent once when it is let go.
using UnityEngine;

public class CNJoystick : MonoBehaviour
{
    public delegate void JoystickMoveEventHandler(Vector3 relativeVector);
    public delegate void FingerLiftedEventHandler();
    public event JoystickMoveEventHandler JoystickMovedEvent;
    public event FingerLiftedEventHandler FingerLiftedEvent;

    static Vector3 s_kInput;
    bool m_isHeld;

    // The stick's direction, its length at most 1 (zero when let go).
    public static void SetInput(float x, float y)
    {
        s_kInput = new Vector3(x, y, 0);
        if (s_kInput.magnitude > 1) s_kInput.Normalize();
    }
    public Vector3 direction { get { return s_kInput; } }

    void Update()
    {
        if (s_kInput != Vector3.zero)
        {
            m_isHeld = true;
            if (JoystickMovedEvent != null) JoystickMovedEvent(s_kInput);
        }
        else if (m_isHeld)
        {
            m_isHeld = false;
            if (FingerLiftedEvent != null) FingerLiftedEvent();
        }
    }
}
