using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Logical joystick axes; None means no axis.
    /// </summary>
    public enum JoystickAxis
    {
        None,
        LeftAxisX,
        LeftAxisY,
        RightAxisX,
        RightAxisY,
        LeftTrigger,
        RightTrigger,
        // An axis the game maps itself; may be registered more than once.
        Custom,
    }
}
