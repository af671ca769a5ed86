using Sirenix.OdinInspector;

namespace EvtaRel.Duel.Action
{
    /// <summary>
    /// Fixed numbers keep stored values stable.
    /// </summary>
    public enum TargetFilter // AI가 사용할 수 있는 Target Filter 종류.
    {
        AI = 0,
        LowestHp = 1,
        HighestHp = 2,
        LowestAttack = 3,
        HighestAttack = 4,
        Random = 5,
        Best,
    }
}
