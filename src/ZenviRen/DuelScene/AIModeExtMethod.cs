/*
 * Maps a config string to an AIMode without regard to case, using a lookup table built on first
 * use. Null, empty or unknown strings give AIMode.Default.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Duel.AI;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public static class AIModeExtMethod
    {
        static Dictionary<string, int> _keys = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AIMode ConvertConfigModeString(this string aiMode)
        {
            if (aiMode.IsNullOrEmpty()) return AIMode.Default;

            aiMode = aiMode.ToLower();
            // The table is built once and then reused. Values are stored as int and cast back to
            // AIMode on lookup.
            if (_keys == null)
            {
                _keys = new Dictionary<string, int>(9) // ai mode count
                {
                    {"campaign", (int) AIMode.Campaign},
                    {"comics", (int) AIMode.Comics},
                    {"arena", (int) AIMode.Arena},
                    {"challenge", (int) AIMode.Challenge},
                    {"specialops", (int) AIMode.SpecialOps},
                    {"aipractice", (int) AIMode.AIPractice},
                    {"turnskip", (int) AIMode.TurnSkip},
                    {"disable", (int) AIMode.Disable},
                    {"onlymove", (int) AIMode.OnlyMove}
                };
            }
            // For example, "SpecialOps" is lowered to "specialops" and gives AIMode.SpecialOps,
            // while "pvp" finds no key and falls through to Default.
            if (_keys.TryGetValue(aiMode, out var mode)) return (AIMode) mode;

            return AIMode.Default;
        }
    }
}
