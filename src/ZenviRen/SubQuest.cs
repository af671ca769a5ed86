/*
 * Defines the sub-objectives of a special mission. Each subclass reads its limits from string
 * values and tests the duel for success or failure. Check settles Result at most once per
 * objective, trying success before failure, and returns true only on the call that settles it.
 * Result, the values and the ID are the only members marked for JSON, and Result is written as its
 * enum name.
 */
using System;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using static EvtaRel.Duel.DuelParameter;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvezo;

namespace ZenviRen
{
    // クライアントローカルに持ち回る進捗情報はこのクラスで管理
    [JsonObject(MemberSerialization.OptIn)]
    public abstract partial class SubObjectiveBase
    {
        /// <summary>
        /// Starts NotDetermined and is set only by Check, to Success or Failure. After that it
        /// never changes.
        /// </summary>
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public SubObjectiveResult Result { get; private set; } = SubObjectiveResult.NotDetermined;
        /// <summary>
        /// Raw parameters from the sub-objective data. Subclasses parse their entries with ToInt on
        /// every read.
        /// </summary>
        [JsonProperty]
        protected readonly string[] values;
        [JsonProperty]
        public string SubObjectiveID { get; private set; } = String.Empty;

        /// <summary>
        /// Called only while Result is still NotDetermined.
        /// </summary>
        protected abstract bool CheckSuccess(Duel duel);

        protected abstract bool CheckFailure(Duel duel);

        protected bool CheckMyPlayerWin(Duel duel)
        {
            return duel.IsDuelEnd && duel.Winner == duel.MyPlayerNo;
        }

        protected bool CheckOpponentPlayerWin(Duel duel)
        {
            return duel.IsDuelEnd && duel.Winner == duel.OpponentPlayer.PlayerNo;
        }

        // 判定を更新通知するときはtrue
        public bool Check(Duel duel)
        {
            // Once Result is settled, later calls return false, so callers see each change only
            // once.
            if (Result != SubObjectiveResult.NotDetermined)
            {
                return false;
            }
            // Success is tested first, so a duel state that meets both tests counts as Success.
            if (CheckSuccess(duel))
            {
                Result = SubObjectiveResult.Success;
                return true;
            }
            if (CheckFailure(duel))
            {
                Result = SubObjectiveResult.Failure;
                return true;
            }

            return false;
        }
    }
    // 指定したターン数内に敵リーダーを倒す
    public class DefeatOpponentLeaderInTurn : SubObjectiveBase
    {
        public DefeatOpponentLeaderInTurn(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        int LimitedTurn
        {
            get
            {
                return values[0].ToInt();
            }
        }
        protected override bool CheckSuccess(Duel duel)
        {
            // With a limit of 5, the opponent reaching 0 HP by turn 5 is a success. A check at
            // turn 6 with the opponent still standing is a failure.
            return duel.OpponentPlayer.HP <= 0 && duel.Turn <= LimitedTurn;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return CheckOpponentPlayerWin(duel) || duel.Turn > LimitedTurn;
        }
    }

    // 指定した回数の攻撃でリーダーを倒す
    public class DefeatOpponentLeaderWithAttacks : SubObjectiveBase
    {
        public DefeatOpponentLeaderWithAttacks(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        int NumberOfAttacks
        {
            get
            {
                return values[0].ToInt();
            }
        }
        protected override bool CheckSuccess(Duel duel)
        {
            // Compares the user's LineAttack record count with the limit. With a limit of 3, the
            // leader falling on the third attack succeeds, while a fourth attack before that
            // fails.
            return duel.OpponentPlayer.HP <= 0 && duel.UserPlayer.Records.Get(ObjectiveType.LineAttack) <= NumberOfAttacks;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return CheckOpponentPlayerWin(duel) || duel.UserPlayer.Records.Get(ObjectiveType.LineAttack) > NumberOfAttacks;
        }
    }

    // 指定した数のキャラクターを倒す
    public class DefeatOpponentCharacters : SubObjectiveBase
    {
        public DefeatOpponentCharacters(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        int NumberOfCharacters
        {
            get
            {
                return values[0].ToInt();
            }
        }
        protected override bool CheckSuccess(Duel duel)
        {
            // Succeeds as soon as the KnockOut count reaches the target, even mid-duel. Failure is
            // decided only once the duel ends.
            return duel.UserPlayer.Records.Get(ObjectiveType.KnockOut) >= NumberOfCharacters;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return duel.IsDuelEnd && duel.UserPlayer.Records.Get(ObjectiveType.KnockOut) < NumberOfCharacters;
        }
    }

    // 終了ターンまでに指定した数のキャラクターを倒す
    public class DefeatOpponentCharactersInTurn : SubObjectiveBase
    {
        public DefeatOpponentCharactersInTurn(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        int LimitedTurn
        {
            get
            {
                // values[0] is the turn limit and values[1] is the KnockOut target.
                return values[0].ToInt();
            }
        }
        int NumberOfCharacters
        {
            get
            {
                return values[1].ToInt();
            }
        }
        protected override bool CheckSuccess(Duel duel)
        {
            return duel.Turn <= LimitedTurn && duel.UserPlayer.Records.Get(ObjectiveType.KnockOut) >= NumberOfCharacters;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return
                duel.Turn > LimitedTurn ||
                (duel.IsDuelEnd && duel.UserPlayer.Records.Get(ObjectiveType.KnockOut) < NumberOfCharacters);
        }
    }

    // 敵リーダーから攻撃を受けずにクリア
    public class ClearWithoutBeAttacked : SubObjectiveBase
    {
        public ClearWithoutBeAttacked(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        protected override bool CheckSuccess(Duel duel)
        {
            // Any LineAttack recorded by the opponent fails the objective at once. Success needs a
            // win with none recorded.
            return CheckMyPlayerWin(duel) && duel.OpponentPlayer.Records.Get(ObjectiveType.LineAttack) == 0;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return CheckOpponentPlayerWin(duel) || duel.OpponentPlayer.Records.Get(ObjectiveType.LineAttack) > 0;
        }
    }

    // カード交換を行わずにクリア
    public class ClearWithoutSwitchingCards : SubObjectiveBase
    {
        public ClearWithoutSwitchingCards(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {
        }
        protected override bool CheckSuccess(Duel duel)
        {
            var replaceCardCount = duel.UserPlayer.Records.Get(ObjectiveType.ReplaceCard);
            // A single card replacement fails the objective immediately, even mid-duel, because
            // failure does not wait for the duel to end.
            return CheckMyPlayerWin(duel) && replaceCardCount == 0;
        }

        protected override bool CheckFailure(Duel duel)
        {
            var replaceCardCount = duel.UserPlayer.Records.Get(ObjectiveType.ReplaceCard);
            return CheckOpponentPlayerWin(duel) || replaceCardCount > 0;
        }
    }
}
