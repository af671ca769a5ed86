namespace EvtaRel.Duel
{
    /// <summary>
    /// Damage of a random percentage (minRatio to maxRatio, both included) of the target's current HP: a character's
    /// HP, or the leader's for a leader target. Rolled anew for each target.
    /// </summary>
    public class RandomRatioDamage
    {
        public int minRatio;
        public int maxRatio;

        public int GetDamage(Duel duel, TargetInfo target)
        {
            var hp = target.TargetType == TargetInfo.Type.Character && target.CharacterId.HasValue
                ? duel.Battlefield.FindCharacter(target.CharacterId.Value)?.GetHp() ?? 0
                : target.TargetType == TargetInfo.Type.Leader ? duel.GetPlayer(target.PlayerNo).HP : 0;
            var ratio = Targetting.RANDOM.Next(minRatio, maxRatio + 1);
            return DuelCalculator.MultiplyDecimal(hp, ratio / 100m);
        }
    }
}
