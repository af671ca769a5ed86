/*
 * Presentation message for a trigger's groggy effect from a slot. Its start time comes from the
 * trigger's GroggyStartTime timing entry and falls back to 0 when the trigger, its timing table or
 * the key is missing.
 */
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using Melvezo;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    public class TriggerGroggyEffect : Presentation.PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public Slot From;
        public bool SelfDestroy = true;

        public float TriggerGroggyStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("GroggyStartTime");
            }
        }

        private float CheckTriggerTimingAndGetValue(string key)
        {
            if (Trigger == null || Trigger.TriggerTiming == null)
            {
                return 0.0f;
            }
            else
            {
                return Trigger.TriggerTiming.GetOrDefault(key, 0.0f);
            }
        }
    }
}
