/*
 * Common fields for trigger presentation messages: the trigger data, its source slot, the target
 * slots and the battlefield board.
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
    public class TriggerPresentationMessageBase : Presentation.PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        // 발동자 슬롯과 대상 슬롯
        public Slot From;
        public List<Slot> Targets;
        public Slot Target;
        public Slot FirstTarget;
        public ZenviRen.UI.BattlefieldBoard BattlefieldBoard;

        public TriggerPresentationMessageBase()
        {
            // Targets starts empty so callers can add slots without checking for null.
            Targets = new List<Slot>();
        }
    }
}
