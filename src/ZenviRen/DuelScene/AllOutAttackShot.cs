/*
 * Builds the timeline of a full attack on a leader. It sends an optional funnel report, fixes the
 * attack options, blocks input and holds the gyroscope camera. It then chains a leader intro
 * (popup or speech bubble), the energy light-down, an optional group cut-in, the combat shots for
 * each attack and, when the leader dies, a final-blow shot. Each nested shot builds its own
 * messages from its start, and BuildFunc feeds the time one Merge returns into the next Merge.
 * Input and camera are released at the end, and an end message follows 0.5 seconds later.
 */
using ZenviRen.Presentation;
using System.Collections.Generic;
using System;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using UnityEngine;
using Melvezo;
using ZenviRen.Data;
using IxmeZa;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    //全体攻撃
    public class AllOutAttackShot : PresentationShotBase
    {
        #region Constructor
        private Duel duel;
        private PlayerNo playerNo;
        /// <summary>
        /// One entry per attack, presented in list order; the same card can appear more than once,
        /// and LeaderDeadShot reads entry 0, so the list must not be empty when leaderDead is set.
        /// </summary>
        private List<CombatPerSlotLeaderResult> combatPerSlotResults;
        private bool leaderDead;
        private List<string> attackerNameList;

        /// <summary>
        /// Only stores its arguments; every message is created later, in Build.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AllOutAttackShot(Duel duel, PlayerNo playerNo, List<CombatPerSlotLeaderResult> combatPerSlotResults, bool leaderDead, bool isAttackPlayerFullHp)
        {
            this.duel = duel;
            this.playerNo = playerNo;
            this.combatPerSlotResults = combatPerSlotResults;
            this.leaderDead = leaderDead;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float BuildFunc(float startTime)
        {
            // The funnel report is dispatched only for this one stage ID; every other stage skips
            // it.
            if (duel.StageID == 100000)
            {
                //  report funnel
                ReportFunnelMessage reportMessage = new ReportFunnelMessage();
                reportMessage.FunnelInfo = "1-0_PlayCard";
                reportMessage.Dispatch();
            }

            AllOutAttackOptionModule allOutAttackOption = Melvezo.GameSystem.FindModule<AllOutAttackOptionModule>();

            // When the option module is locked, its current options are kept; otherwise they are
            // recomputed from the duel, the attacking player and whether the leader dies. Every
            // GetOption call below reads this result.
            if (allOutAttackOption.LockOption == false)
            {
                allOutAttackOption.DetermineOptions(duel, playerNo, leaderDead);
            }

            //  先に非表示にする
            messages.Add(startTime, new DuelSceneMainModule.SetInputBlockMessage() { InputBlock = true });
            // Input block, camera hold and hiding the info windows all start at startTime, before
            // any shot; the matching unblock and resume are posted after the last shot.
            messages.Add(startTime, new GyroscopeCamera.HoldCall());
            messages.Add(startTime, new HideAllInfoWindow());

            //  breif
            attackerNameList = new List<string>();
            {
                // Collects each attacking card's name once. Scanning from the end keeps each card
                // ID's last attack, and the reverse below restores forward order. Example:
                // attackers A, B, A give A, B while scanning back and B, A after reversing.
                var hasAdded = new Dictionary<int, bool>();
                for (int i = combatPerSlotResults.Count - 1; i >= 0; i--)
                {
                    var combat = combatPerSlotResults[i];
                    var cardId = combat.Attacker.CardID;
                    if (hasAdded.ContainsKey(cardId) == false)
                    {
                        hasAdded[cardId] = true;
                        attackerNameList.Add(combat.Attacker.CardName);
                    }
                }
                attackerNameList.Reverse();
            }
            // True when the attacking player is the local player; the query, the speech target and
            // the start cut-in all use it.
            bool isMyLeader = playerNo == duel.MyPlayerNo;

            //  query
            AllOutAttackInitializeQuery query;
            {
                var temp = new AllOutAttackInitializeQuery();
                temp.IsMyLeader = isMyLeader;
                temp.AttackerNameList = attackerNameList;
                query = temp;
            }

            // A failed query is only logged; the build continues with the query's durations and
            // AttackerLeader as they stand.
            if (query.Query(null) == false)
            {
                Debug.LogError("init FAIL");
            }

            //  speech
            string attackerLeaderName = query.AttackerLeader.Name;
            // With the popup enabled, leader move, start cut-in and camera move run one after
            // another; with it disabled, only a speech bubble is posted, and that adds no time.
            if (!allOutAttackOption.GetOption(BattlelineAttackType.DisableLeaderPopup))
            {
                LeaderMoveShot leaderMoveShot = new LeaderMoveShot(query.LeaderMoveDuration, combatPerSlotResults.Count);
                StartShot startShot = new StartShot(query.StartSequenceDuration, attackerLeaderName, isMyLeader, leaderDead, duel.DuelType);
                CameraMoveShot cameraShot = new CameraMoveShot(query.CameraMoveDuration);
                startTime = Merge(leaderMoveShot, startTime);
                startTime = Merge(startShot, startTime);
                startTime = Merge(cameraShot, startTime);
            }
            else
            {
                LeaderSpeechShot leaderSpeechShot = new LeaderSpeechShot(attackerLeaderName, isMyLeader, leaderDead, duel.DuelType);
                startTime = Merge(leaderSpeechShot, startTime);
            }

            // Played whatever the options are, before any cut-in or attack.
            EnergyLightDownShot energyLightDownShot = new EnergyLightDownShot(combatPerSlotResults);
            startTime = Merge(energyLightDownShot, startTime);

            // The group cut-in shows the de-duplicated attacker names for the length the query
            // returns.
            if (!allOutAttackOption.GetOption(BattlelineAttackType.DisableGroupPanel))
            {
                CutIn cutIn = new CutIn(attackerNameList, query.AllCutInDuration);
                startTime = Merge(cutIn, startTime);
            }
            {
                // Disabling the character panel removes the side and last-character cut-ins, but
                // every attack is still built, each followed by an extra 0.5 seconds.
                bool showCharacterCutInPresentation = !allOutAttackOption.GetOption(BattlelineAttackType.DisableCharacterPanel);
                var allOutAttackCombatShot = new AllOutAttackCombatShot(combatPerSlotResults, query.LeftCutInDuration, query.RightCutInDuration, query.CharacterCutInDuration, showCharacterCutInPresentation);
                startTime = Merge(allOutAttackCombatShot, startTime);
            }

            // The final blow is added only when the leader dies and the duel lacks the
            // DisableLeaderKO flag; it takes the attacking player from the first result.
            if (leaderDead && !duel.HasFlag(DuelFlag.DisableLeaderKO) )
            {
                var leaderDeadShot = new LeaderDeadShot(combatPerSlotResults[0].AttackerPlayerNo);
                startTime = Merge(leaderDeadShot, startTime);
            }

            messages.Add(startTime, new DuelSceneMainModule.SetInputBlockMessage() { InputBlock = false });
            messages.Add(startTime, new GyroscopeCamera.ResumeCall());
            // AllOutAttackEndMessage comes 0.5 seconds after input is unblocked, and that later
            // time is what BuildFunc returns.
            startTime += 0.5f;
            messages.Add(startTime, new AllOutAttackEndMessage());

            return startTime;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float Build()
        {
            // BuildFunc starts its messages at the current duration and returns an absolute end
            // time, which is then added to duration; with duration at 0, the shot's length is
            // exactly that end time.
            duration += BuildFunc(duration);
            return duration;
        }
        #endregion


        #region Shots
        public class LeaderMoveShot : PresentationShotBase
        {
            public LeaderMoveShot(float moveDuration, int attackCharacterCount)
            {
                // Posts the leader start message with the number of attacks, then takes
                // moveDuration.
                messages.Add(duration, new AllOutAttackStartLeaderMessage() { AttackCharacterCount = attackCharacterCount });
                duration += moveDuration;
            }
        }

        /// <summary>
        /// Its constructor posts a 2.5-second bubble for the local or the opposing leader, using
        /// the finishing line when the leader dies.
        /// </summary>
        public class LeaderSpeechShot : PresentationShotBase
        {
            /// <summary>
            /// Only the attacking leader's line in a bubble (the popup is disabled); it takes no time of its own.
            /// </summary>
            public LeaderSpeechShot(string leaderName, bool isMyLeader, bool leaderDead, EvtaRel.Duel.DuelParameter.DuelType duelType)
            {
                messages.Add(duration, new Leader.LeaderNormalSpeech()
                {
                    SpeechType = leaderDead ? Leader.SpeechType.FinishingAttack : Leader.SpeechType.AttackMove,
                    SpeechTarget = isMyLeader ? Leader.SpeechTarget.My : Leader.SpeechTarget.Opponent,
                    BubbleType = ZenviRen.Cutscene.SpeechBubbleType.Talk,
                    Duration = 2.5f,
                    LeaderName = leaderName,
                });
            }

            /// <summary>
            /// Returns the line from VoiceHelper; soundIndex is passed by ref so the lookup can set
            /// the sound that goes with the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string GetTranslatedAttackDialogue(string leaderName, bool isMyLeader, IxmeZa.VoiceHelper.VoiceType voiceType, EvtaRel.Duel.DuelParameter.DuelType duelType, ref int soundIndex)
            {
                return IxmeZa.VoiceHelper.GetVoiceScript(leaderName, isMyLeader, voiceType, duelType, ref soundIndex);
            }
        }

        public class StartShot : PresentationShotBase
        {
            /// <summary>
            /// The leader cut-in with the attack line (the finishing line when the attack kills the leader).
            /// </summary>
            public StartShot(float startDuration, string leaderName, bool isMyLeader, bool leaderDead, EvtaRel.Duel.DuelParameter.DuelType duelType)
            {
                // Starts at 0 and reaches the message holding whatever the voice lookup left in
                // it.
                int soundIndex = 0;
                var voiceType = leaderDead ? IxmeZa.VoiceHelper.VoiceType.FinishingAttack : IxmeZa.VoiceHelper.VoiceType.AttackMove;
                string speech = LeaderSpeechShot.GetTranslatedAttackDialogue(leaderName, isMyLeader, voiceType, duelType, ref soundIndex);
                messages.Add(duration, new AllOutAttackStartCutMessage() { LeaderName = leaderName, Speech = speech, Duration = startDuration, IsLeaderDead = leaderDead, SoundIndex = soundIndex });
                duration += startDuration;
            }
        }

        public class CameraMoveShot : PresentationShotBase
        {
            public CameraMoveShot(float moveDuration)
            {
                messages.Add(duration, new AllOutAttackCameraMoveMessage());
                duration += moveDuration;
            }
        }

        /// <summary>
        /// Lists the slot of every attack, repeats included, for the energy-down message.
        /// </summary>
        public class EnergyLightDownShot : PresentationShotBase
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public EnergyLightDownShot(List<CombatPerSlotLeaderResult> combatPerSlotLeaderResults)
            {
                //  リストを作る
                List<SlotEnum> attackerSlotEnumList = new List<SlotEnum>();
                foreach (var result in combatPerSlotLeaderResults)
                {
                    attackerSlotEnumList.Add(result.Attacker.SlotEnum);
                }

                messages.Add(duration, new AllOutAttackEnergyUpMessage());

                // Energy-down follows energy-up by 0.3 seconds, and the shot then lasts another
                // 0.536 seconds, 0.836 in all.
                duration += 0.3f;
                messages.Add(duration, new AllOutAttackEnergyDownMessage() { AttackerSlotEnumList = attackerSlotEnumList });

                duration += 0.536f;
            }
        }

        public class CutIn : PresentationShotBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CutIn(List<string> nameList, float cutInDuration)
            {
                messages.Add(duration, new AllOutAttackShowCutIn() { CharacterList = nameList });
                duration += cutInDuration;
            }
        }

        /// <summary>
        /// For each attack it posts a side cut-in or the last-character cut-in, then its combat
        /// shot, and times each attack from the previous attack's hit.
        /// </summary>
        private class AllOutAttackCombatShot : PresentationShotBase
        {
            private CombatShotFactory CombatShotFactory;
            /// <summary>
            /// Per card ID, how many of its attacks have been built so far; it starts at 0 and is
            /// raised before each attack, so the interrupt query reads a 1-based count.
            /// </summary>
            private Dictionary<int, int> currentAttackCount = new Dictionary<int, int>();
            /// <summary>
            /// Per card ID, how many attacks it has in the whole list. Example: attackers A, B, A
            /// give A = 2 and B = 1, and A's second attack is queried as 2 of 2.
            /// </summary>
            private Dictionary<int, int> totalAttackCount = new Dictionary<int, int>();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AllOutAttackCombatShot(List<CombatPerSlotLeaderResult> combatPerSlotResults, float leftCutInDuration, float rightCutInDuration, float characterCutInDuration, bool showPresentation)
            {
                AllOutAttackOptionModule allOutAttackOption = Melvezo.GameSystem.FindModule<AllOutAttackOptionModule>();
                CombatShotFactory = Melvezo.GameSystem.FindModule<CombatShotFactory>();

                // When set, the last attack in the list gets the large character cut-in instead of
                // a side cut-in.
                bool needLastCharacterCutInPresentation = allOutAttackOption.GetOption(BattlelineAttackType.UseLastCharacterPanel);

                float leaderHitDuration = PresentationDataRepository.Data.Leader.LeaderHitDuration;
                // Side cut-ins alternate, starting on the right; the first uses
                // rightCutInDuration, the next leftCutInDuration, and so on.
                bool isEven = true;
                // Becomes 0.30 once any earlier attack takes the side path, and stays 0 when the
                // last attack is the only one.
                float preDuration = 0;

                // This first pass fills both dictionaries, so every total is known before any
                // attack is built.
                foreach (var combat in combatPerSlotResults)
                {
                    int cardId = combat.Attacker.CardID;

                    if (currentAttackCount.ContainsKey(cardId) == false)
                    {
                        currentAttackCount[cardId] = 0;
                    }

                    if (totalAttackCount.ContainsKey(cardId) == false)
                    {
                        totalAttackCount[cardId] = 1;
                    }
                    else
                    {
                        totalAttackCount[cardId]++;
                    }
                }

                for (int i = 0; i < combatPerSlotResults.Count; i++)
                {
                    var combat = combatPerSlotResults[i];
                    var attacker = combat.Attacker;
                    bool isLastCharacter = needLastCharacterCutInPresentation && i == combatPerSlotResults.Count - 1;
                    currentAttackCount[attacker.CardID]++;

                    if (isLastCharacter && showPresentation)
                    {
                        // Example: with preDuration 0.30 and a leader hit time of 0.4, the cut-in
                        // starts (0.30 + 0.4) × 0.5 = 0.35 seconds later.
                        duration += (preDuration + leaderHitDuration) * 0.5f;
                        messages.Add(duration, new AllOutAttackCharacterCutInMessage() { CardName = attacker.CardName });
                        duration += characterCutInDuration;
                    }
                    else
                    {
                        if (showPresentation)
                        {
                            messages.Add(duration, new AllOutAttackSideCutInMessage() { CardName = attacker.CardName, IsRightSide = isEven });
                            duration += !isEven ? leftCutInDuration : rightCutInDuration;

                            isEven = !isEven;
                        }
                        preDuration = 0.30f;
                    }

                    // Every attack is built, with or without cut-ins; only the last one, and only
                    // with the last-character option on, is a final attack.
                    MakeAttackMessage(isLastCharacter, combat, showPresentation);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void MakeAttackMessage(bool finalAttack, CombatPerSlotLeaderResult combat, bool showCutInPresentation)
            {
                var attacker = combat.Attacker;

                // Asks whether this card's attack at this count should be interrupted; if so, an
                // interrupt message plays first and the attack is pushed back by the interrupt's
                // duration.
                var query = new BattleLineAttackInterruptQuery { CardID = attacker.CardID, AttackCount = currentAttackCount[attacker.CardID], TotalAttckCount = totalAttackCount[attacker.CardID] };

                if (query.Query())
                {
                    messages.Add(duration, new BattleLineAttackInterruptMessage() { CardID = attacker.CardID });
                    duration += query.InterruptDuration;
                }
                CombatShotBase combatShot = CombatShotFactory.CreateShot(combat, finalAttack);

                Merge(combatShot, duration);
                // Duration moves only to this shot's hit time plus 0.1 seconds, so the next attack
                // can begin while the rest of this one is still playing.
                duration += combatShot.GetHitTiming() + 0.1f;

                // An extra 0.5 seconds follows the final attack, and every attack when cut-ins are
                // off.
                if (!showCutInPresentation || finalAttack)
                {
                    duration += 0.5f;
                }
            }
        }
        private class LeaderDeadShot : PresentationShotBase
        {
            /// <summary>
            /// The final blow on the leader opposite the attacking player.
            /// </summary>
            public LeaderDeadShot(PlayerNo attackerPlayerNo)
            {
                // Its whole timeline is the appended FinalBlowShot for the attacking player.
                Append(new FinalBlowShot(attackerPlayerNo));
            }
        }
        #endregion
    }
}
