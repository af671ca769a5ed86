/*
 * Marker message for the AntMan trigger; it adds no fields.
 */
using UnityEngine;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class AntManTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
