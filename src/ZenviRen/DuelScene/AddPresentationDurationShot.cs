/*
 * Shot with no messages whose length grows by the given seconds, so merging it only inserts a
 * delay.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    class AddPresentationDurationShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddPresentationDurationShot(float duration_)
        {
            duration += duration_;
        }
    }
}
