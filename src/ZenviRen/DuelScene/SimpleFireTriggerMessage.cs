using ZenviRen.Data;
using ZenviRen.Data.DB;
using ZenviRen.Presentation;
using Copy_Main.Library;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries nothing beyond the base message type.
    /// </summary>
    public class SimpleFireTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
