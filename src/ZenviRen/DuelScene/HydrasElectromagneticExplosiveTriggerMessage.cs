/*
 * Presentation message for this trigger; declares no members beyond its base.
 */
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public class HydrasElectromagneticExplosiveTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
