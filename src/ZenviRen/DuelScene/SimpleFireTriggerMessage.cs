/*
 * Declares a trigger message type that adds no members to its base.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SimpleFireTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
