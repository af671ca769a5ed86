/*
 * Builds the localized battle-log lines shown during a duel. Each public method looks up card data
 * by name, or leader data in `LeaderSkill`, and translates the alias key and a fixed or
 * data-supplied format key through `LocalizationDataRepository`. It then passes the results to the
 * private `Format` helper, which applies `KoreanFormatter.CurrentInfo` and falls back to the raw
 * format if formatting throws. `Trigger` and `LeaderSkill` take their format from the card's or
 * leader's own message key and name only the first target, and only when it is a character. The
 * class holds no state, so calls need no particular order.
 */
using ZenviRen.Data;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;



namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    static class BattleLogFactory
    {
        // 세부 전투 로그  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AttackTogether(string attackerName, string defenderName)
        {
            CardData attackCard = GetCardData(attackerName);
            CardData defendCard = GetCardData(defenderName);

            // The displayed name is the translation of the card's `currentAliasKey`, not the name
            // passed in, so two callers passing the same card name always get the same display
            // text.
            string attackCardName = TranslateText(attackCard.currentAliasKey);
            string defendcardName = TranslateText(defendCard.currentAliasKey);
            string format = TranslateText("Text/BattleLog/AttackTogetter");

            // The format receives the attacker alias as {0} and the defender alias as {1}.
            return Format(format, attackCardName, defendcardName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AttackAlone(string attackerName, string defenderName)
        {
            CardData attackCard = GetCardData(attackerName);
            CardData defendCard = GetCardData(defenderName);

            string attackCardName = TranslateText(attackCard.currentAliasKey);
            string defendcardName = TranslateText(defendCard.currentAliasKey);
            // Same argument layout as `AttackTogether`; only the format key differs.
            string format = TranslateText("Text/BattleLog/AttackAlone");

            return Format(format, attackCardName, defendcardName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string KnockOut(string cardName)
        {
            CardData card = GetCardData(cardName);

            string cardAliasName = TranslateText(card.currentAliasKey);
            string format = TranslateText("Text/BattleLog/KnockOut");

            // The format receives the knocked-out card's alias as {0}.
            return Format(format, cardAliasName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Move(string cardName, int getResourceCount)
        {
            CardData card = GetCardData(cardName);
            string cardAliasName = TranslateText(card.currentAliasKey);
            // Example: a count of 3 picks the "MoveAndGetResource" key, while 0 or a negative
            // count picks "Move". The count is still passed as {1} either way, and `string.Format`
            // ignores arguments a format never references.
            string formatKey = getResourceCount > 0 ? "Text/BattleLog/MoveAndGetResource" : "Text/BattleLog/Move";
            string format = TranslateText(formatKey);

            return Format(format, cardAliasName, getResourceCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SynergyBoost(string cardName)
        {
            CardData card = GetCardData(cardName);
            string cardAliasName = TranslateText(card.currentAliasKey);
            // Boost and `BoostEnd` read from the Text/Synergy keys rather than Text/BattleLog,
            // with the card alias as {0}.
            string format = TranslateText("Text/Synergy/Boost");

            return Format(format, cardAliasName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SynergyBoostEnd(string cardName)
        {
            CardData card = GetCardData(cardName);
            string cardAliasName = TranslateText(card.currentAliasKey);
            string format = TranslateText("Text/Synergy/BoostEnd");

            return Format(format, cardAliasName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Trigger(string cardName, List<TargetInfo> targets)
        {
            CardData card = GetCardData(cardName);
            // The format comes from the card's own `msgKey`, so each triggering card supplies its
            // own message text.
            string format = TranslateText(card.msgKey);
            // `TranslateName` fetches the card again by name and translates its `currentAliasKey`,
            // giving the same text as translating `card.currentAliasKey` directly.
            string cardAliasName = TranslateName(card.name);
            // Empty when there are no targets or the first target is not a character, so {1}
            // renders as nothing in that case.
            string targetName = TranslateTargetName(targets);

            return Format(format, cardAliasName, targetName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LeaderSkill(string leaderName, List<TargetInfo> targets)
        {
            LeaderData leader = GetLeaderData(leaderName);
            string format = TranslateText(leader.MsgKey);
            // The leader's display name is resolved through the card repository by passing
            // `leaderName` to `TranslateName`.
            string leaderAliasName = TranslateName(leaderName);
            string targetName = TranslateTargetName(targets);

            return Format(format, leaderAliasName, targetName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Recruit(string cardName, int getResourceCount)
        {
            CardData card = GetCardData(cardName);
            string cardAliasName = TranslateText(card.currentAliasKey);
            // Same key choice as `Move`: a positive count selects the "AndGetResource" variant,
            // and the count is passed as {1}.
            string formatKey = getResourceCount > 0 ? "Text/BattleLog/RecruitAndGetResource" : "Text/BattleLog/Recruit";
            string format = TranslateText(formatKey);

            return Format(format, cardAliasName, getResourceCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResource(int resourceCount)
        {
             // The format receives the resource count as {0}.
             string format = TranslateText("Text/BattleLog/GetResource");
            return Format(format, resourceCount);
        }

        #region Privates

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CardData GetCardData(string cardName) => CardDataRepository.GetCardData(cardName);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TranslateText(string key) => LocalizationDataRepository.TranslateText(key);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string Format(string format, params object[] args)
        {
            try
            {
                // When `format.IsNullOrEmpty()` holds, the format is returned as it is and
                // `string.Format` is never called.
                return format.IsNullOrEmpty() ? format : string.Format(KoreanFormatter.CurrentInfo, format, args);
            }
            catch (Exception e)
            {
                // Formatting can throw, for example a `FormatException` when a translated format
                // references {2} but only two arguments were given. The exception is logged
                // through Unity and the unformatted text is returned, so the caller still gets a
                // log line with its placeholders left in.
                Debug.LogException(e);
                return format;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TranslateName(string cardName)
        {
            CardData card = GetCardData(cardName);
            return TranslateText(card.currentAliasKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TranslateTargetName(List<TargetInfo> targets)
        {
            // Only the first entry of `targets` is ever named; every later target is ignored.
            if (targets.Count > 0) // 타겟이 존재하면
            {
                TargetInfo first = targets[0]; // 첫 번째 타겟 정보
                if (first.TargetType == TargetInfo.Type.Character) // 타겟이 캐릭터이면
                {
                    // Calls the repositories directly instead of the private wrappers, but
                    // performs the same lookup as `TranslateName`.
                    CardData targetCard = CardDataRepository.GetCardData(first.TargetName);
                    return LocalizationDataRepository.TranslateText(targetCard.currentAliasKey);
                }
            }

            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LeaderData GetLeaderData(string leaderName) => LeaderDataRepository.Find(leaderName);

        #endregion
    }
}
