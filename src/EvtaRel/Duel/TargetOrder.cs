/*
 * How targets are ordered or picked, from All at 0 to NearFirst at 9.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public enum TargetOrder
    {
        All,
        Random,
        RandomAllowOverlap,
        Nearest,
        MaximumHp,
        MinimumHp,
        MaximumAttack,
        MinimumAttack,
        FarFirst,
        NearFirst,
    }
}
