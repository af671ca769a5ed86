/*
 * Queues one message at the shot's start to set a slot's lock state; it adds no duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class UpdateSlotLockShot : PresentationShotBase
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this constructor into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateSlotLockShot(SlotEnum slotEnum_, bool isLocked)
        {
            messages.Add(duration, new UpdateSlotLockMessage()
            {
                SlotEnum = slotEnum_,
                IsLocked = isLocked,
            });
        }
    }
}
