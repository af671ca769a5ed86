/*
 * Declares no fields and no Execute override, only a parameterless JSON constructor.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class ShowMissionStartPopup : ExecutionBase
    {
        [JsonConstructor]
        public ShowMissionStartPopup()
        {
        }
    }
}
