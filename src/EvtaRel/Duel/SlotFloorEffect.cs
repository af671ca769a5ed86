using Sirenix.OdinInspector;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Effect shown on a slot floor; Flame and Ice go with character elements.
    /// </summary>
    public enum SlotFloorEffect
    {
        Normal,

        // ElementTag Character - flame
        Flame,

        // ElementTag Character - Ice
        Ice,
    }
}
