/*
 * Holds one log entry, pairing the owning player with its message text. Both fields are readonly
 * and set once.
 */
using UnityEngine;
using UnityEngine.UI;

using EvtaRel;

namespace ZenviRen
{
    public class DuelLogText
    {
        public readonly PlayerNo PlayerNo;
        public readonly string LogMessage;

        public DuelLogText(PlayerNo playerNo, string logMessage)
        {
            PlayerNo = playerNo;
            LogMessage = logMessage;
        }
    }
}
