/*
 * Carries the data one Baron Mordo trigger needs: the source slot, the targeted leaders, and the
 * trigger's named timings and prefabs.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using System.Collections.Generic;

namespace ZenviRen.Presentation
{
    public class BaronMordoTriggerMessage_Remake : PresentationMessageBase
    {
        public Slot From;
        public List<Leader> LeaderTargets;

        public Dictionary<string, float> Timing;
        public Dictionary<string, TriggerPrefab> Prefab;
        /// <summary>
        /// Defaults to true. BaronMordoTriggerShot_Remake does not set it, so its messages keep
        /// true.
        /// </summary>
        public bool PlayDamaged = true;
    }
}
