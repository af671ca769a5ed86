/*
 * AI score terms; each My member has an Opponent counterpart, and OpponentLeaderHp and
 * ActionCardRemains have none.
 */
namespace EvtaRel.Duel.AI
{
    public enum ScoreCase
    {
        OpponentLeaderHp,
        MyCharacterAttack,
        MyCharacterHp,
        MyNeighbor,
        MyNeighborEnemy,
        MyResourceCount,
        MyMatchableCount,
        OpponentCharacterAttack,
        OpponentCharacterHp,
        OpponentNeighbor,
        OpponentNeighborEnemy,
        OpponentResourceCount,
        OpponentMatchableCount,
        ActionCardRemains,
    }
}
