/*
 * Raw joystick axes with None at 0, so each ordinal matches its value: AxisX is 1, and Axis15th is
 * 15.
 */
using UnityEngine;

namespace Melvezo
{
    public enum JoystickAxisRaw
    {
        None,
        AxisX,
        AxisY,
        Axis3rd,
        Axis4th,
        Axis5th,
        Axis6th,
        Axis7th,
        Axis8th,
        Axis9th,
        Axis10th,
        Axis11th,
        Axis12th,
        Axis13th,
        Axis14th,
        Axis15th,
    }
}
