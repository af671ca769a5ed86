/*
 * Pumpkin Bomb trigger's presentation message; declares no members beyond base.
 */
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public class PumpkinBombDeliveryTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
