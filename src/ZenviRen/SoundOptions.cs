/*
 * Development-tunable sound settings with value ranges set by their attributes; for example, pitch
 * runs from 0.01 to 1 with a default of 0.75.
 */
using Melvezo;

using UnityEngine;

namespace ZenviRen
{
    [DevVariableGroup]
    public static class SoundOptions
    {
        public static bool BGMMute = false;
        [DevVariableRange(0f, 1f, 0, "F")]
            public static float MusicVolumeWhenSlow = 0.1f;
        [DevVariableRange(0.01f, 1f, 0, "F")]
            public static float SoundPitchWhenSlow = 0.75f;
        [DevVariableRange(0.01f, 3f, 0, "F")]
            public static float ShiftTimeWhenSlow = 0.20f;
    }
}
