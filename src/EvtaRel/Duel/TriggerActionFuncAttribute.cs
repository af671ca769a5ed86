using System;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Marks a TriggerAction method as the function of an ActionType (ProcessTriggerAction dispatches to it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TriggerActionFuncAttribute : Attribute
    {
    }
}
