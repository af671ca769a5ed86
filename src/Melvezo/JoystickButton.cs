/*
 * Joystick buttons with None at 0; A through R2 take values 1 to 13.
 */
using UnityEngine;

namespace Melvezo
{
    public enum JoystickButton
    {
        None,
        A,
        B,
        X,
        Y,
        DpadLeft,
        DpadRight,
        DpadUp,
        DpadDown,
        Pause,
        L1,
        R1,
        L2,
        R2,
    }
}
