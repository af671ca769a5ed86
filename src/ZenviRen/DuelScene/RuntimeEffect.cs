/*
 * Presentation messages for start effects that blink leaders or slots in three groups (white, hit
 * and effect), each group with a start time read from a timing table by a fixed key. A missing
 * table or key gives a start time of 0. The leader variant reads its trigger's timing directly,
 * while the slot variants read a Timing field that SetTiming fills from trigger or combat data.
 */
using System.Collections.Generic;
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
    public class TriggerStartLeaderEffect : Presentation.PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public List<Leader> WhiteBlinkList = new List<Leader>();
        /// <summary>
        /// Unlike WhiteBlinkList, these start as null and must be assigned before use.
        /// </summary>
        public List<Leader> HitBlinkList;
        public List<Leader> EffectBlinkList;

        public float TriggerBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("TriggerBlinkStartTime");
            }
        }

        public float HitBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("HitBlinkStartTime");
            }
        }

        public float EffectBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("EffectBlinkStartTime");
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

    public class BaseStartEffect : Presentation.PresentationMessageBase
    {
        public Dictionary<string, float> Timing;
        // 발동자는 처리 시 WhiteBlinkList에 더해진다
        public Slot From;
        public List<Slot> WhiteBlinkList = new List<Slot>();
        public List<Slot> HitBlinkList;
        public List<Slot> EffectBlinkList;

        public float TriggerBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("TriggerBlinkStartTime");
            }
        }

        public float HitBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("HitBlinkStartTime");
            }
        }

        public float EffectBlinkStartTime
        {
            get
            {
                return CheckTriggerTimingAndGetValue("EffectBlinkStartTime");
            }
        }

        public float CheckTriggerTimingAndGetValue(string key)
        {
            return (Timing != null) ? Timing.GetOrDefault(key, 0.0f) : 0;
        }

        /// <summary>
        /// Does nothing here, so Timing stays as the caller set it. Subclasses replace it from
        /// their own data, so SetTiming must be called before the start times are read.
        /// </summary>
        public virtual void SetTiming()
        {

        }
    }

    public class TriggerStartEffect : BaseStartEffect
    {
        public TriggerPresentationData Trigger;

        public override void SetTiming()
        {
            // A null Trigger clears Timing, so every start time then reads 0.
            Timing = Trigger == null ? null : Trigger.TriggerTiming;
        }
    }

    public class CombatStartEffect : BaseStartEffect
    {
        public CombatPresentationData Data;

        public override void SetTiming()
        {
            // The same rule holds for combat data: no Data means no timing table.
            Timing = Data == null ? null : Data.Timing;
        }
    }
}
