/*
 * Development toggles for showing FPS and memory, both off by default.
 */
using Melvezo;

using UnityEngine;

namespace ZenviRen
{
    [DevVariableGroup]
    public static class UIOptions
    {
        public static bool ShowFps = false;
        public static bool ShowMemory = false;
    }
}
