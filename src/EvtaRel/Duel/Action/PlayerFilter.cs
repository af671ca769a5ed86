/*
 * Which side a target choice covers: Enemy, Ally, All or Overlord.
 */
using Sirenix.OdinInspector;

namespace EvtaRel.Duel.Action
{
    public enum PlayerFilter
    {
        Enemy,
        Ally,
        All,
        Overlord,
    }
}
