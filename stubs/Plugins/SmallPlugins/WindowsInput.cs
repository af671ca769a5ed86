// Stands in for the WindowsInput key reader (WindowsInput.WinInput): keys read through the stand-in engine's Input.
using UnityEngine;

namespace WindowsInput
{
    public static class WinInput
    {
        public static bool GetKey(KeyCode key) => Input.GetKey(key);
        public static bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
        public static bool GetKeyUp(KeyCode key) => Input.GetKeyUp(key);
    }
}
