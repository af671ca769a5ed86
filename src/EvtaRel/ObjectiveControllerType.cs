/*
 * Objective controller kinds: Turn, Mission, Brief and StageNumber, numbered 0 to 3.
 */
using Sirenix.OdinInspector;

namespace EvtaRel
{
    public enum ObjectiveControllerType
    {
        Turn,
        Mission,
        Brief,
        StageNumber,
    }
}
