/*
 * Turns a finished `Duel` into a `DuelFinishRecord` describing the user's side: the win flag, the
 * leader, both initial HP values, duration, turn count, knock-out and line-attack counts for both
 * players, the remaining HP and the user's full objective records. If the duel has not ended, it
 * returns a zeroed record with an empty leader name and an empty records dictionary.
 */
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using System;

namespace ZenviRen.DuelScene
{
    public static class DuelEx
    {
        public static DuelFinishRecord CreateFinishRecord(this Duel duel)
        {
            int hp = 0;
            int opponnetDestroyCount = 0;
            int opponentLineAttackCount = 0;
            TimeSpan time;
            int turn = 0;
            int knockOutCount = 0;
            bool win = false;

            if (duel.IsDuelEnd)
            {
                Player user = duel.UserPlayer;
                Player opponent = duel.OpponentPlayer;

                // The user wins only when their `PlayerNo` equals `duel.Winner`.
                win = user.PlayerNo == duel.Winner;
                time = duel.DuelTime;
                if (duel != null)
                {
                    hp = user.HP;
                    turn = duel.Turn;
                    knockOutCount = user.Records.Get(ObjectiveType.KnockOut);
                    // The opponent's own `KnockOut` count is stored as the opponent destroy count.
                    opponnetDestroyCount = opponent.Records.Get(ObjectiveType.KnockOut);
                    opponentLineAttackCount = opponent.Records.Get(ObjectiveType.LineAttack);
                    time = duel.DuelTime;
                    int lineAttackCount = user.Records.Get(ObjectiveType.LineAttack);
                    // Duration is truncated to whole seconds by the cast, so 95.7 seconds becomes
                    // 95.
                    return new DuelFinishRecord(win, user.Leader.Name, user.InitialHp, opponent.InitialHp, (int)time.TotalSeconds, turn, knockOutCount, opponnetDestroyCount, lineAttackCount, opponentLineAttackCount, hp, user.Records.Data);
                }
            }

            // invalid request.
            return new DuelFinishRecord(false, string.Empty, 0, 0, 0, 0, 0, 0, 0, 0, 0, new System.Collections.Generic.Dictionary<EvtaRel.ObjectiveType, System.Collections.Generic.Dictionary<string, int>>());
        }
    }
}
