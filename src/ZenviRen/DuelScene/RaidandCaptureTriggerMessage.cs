/*
 * Carries the battlefield's spike state alongside the usual trigger fields.
 */
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public class RaidandCaptureTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsSpikeBroken;
    }
}
