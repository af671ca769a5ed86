/*
 * Scenario instruction that plays a dialogue cutscene when some slot lies between two of the
 * player's characters along a battlefield line, and never in PvP duels. Validate and Process both
 * try every SlotEnum value through IsBetweenCharacter. Process also needs a slot on the player's
 * side next to the matched slot, and then adds one PlayCutsceneScript whose JSON slot references
 * are rewritten to the matched slot.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Duel.Scenario
{
    public class BetweenCharacterInstruction : Instruction
    {
        /// <summary>
        /// Selects both the cutscene type and the script in duel.Dialogues; a null key throws in
        /// Process when StartsWith is called.
        /// </summary>
        [JsonProperty]
        public string dialogueKey;

        /// <summary>
        /// When set, the middle slot must hold a character controlled by this player, who must also
        /// be PlayerNo's opponent. When null, the middle slot must be empty.
        /// </summary>
        [JsonProperty]
        public PlayerNo? targetPlayerNo;

        /// <summary>
        /// When true, a line match also needs a third own character next to the middle slot,
        /// outside the line's two ends, that can move into it.
        /// </summary>
        [JsonProperty]
        public bool isNeighborMyCharacter;
        
        /// <summary>
        /// Applies only with isNeighborMyCharacter and a target player: the simulated move attack
        /// must then leave the defender at 0 HP or below.
        /// </summary>
        [JsonProperty]
        public bool isCombatSimulate;

        public BetweenCharacterInstruction(PlayerNo playerNo, Phase phase) : base(playerNo, phase)
        {
        }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false;

            foreach (SlotEnum slotEnum in Enum.GetValues(typeof(SlotEnum)))
            {
                if (IsBetweenCharacter(duel, PlayerNo, targetPlayerNo, slotEnum, isNeighborMyCharacter, isCombatSimulate))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds at most one cutscene, for the first matching slot in enum order that has a
        /// qualifying neighbor; otherwise it returns only the base actions.
        /// </summary>
        public override List<IDuelAction> Process(Duel duel)
        {
            List<IDuelAction> result = base.Process(duel);
            foreach (SlotEnum slotEnum in Enum.GetValues(typeof(SlotEnum)))
            {
                if (IsBetweenCharacter(duel, PlayerNo, targetPlayerNo, slotEnum, isNeighborMyCharacter, isCombatSimulate))
                {
                    var characterSlots = duel.Battlefield.GetCharacterSlots();
                    foreach (var slot in characterSlots)
                    {
                        // This tests the slot's PlayerNo side, while the line scan tests each
                        // character's Controller; if no neighbor passes, the outer loop tries the
                        // next SlotEnum value.
                        if (slotEnum.IsNeighbor(slot.SlotEnum) && slot.PlayerNo == PlayerNo)
                        {
                            var cutsceneType = GetCutsceneType(dialogueKey);
                            var jsonScript = ChangeCutsceneSlotEnum(duel, dialogueKey, slotEnum);
                            result.Add(new PlayCutsceneScript(PlayerNo, cutsceneType, dialogueKey, jsonScript));
                            return result;
                        }
                    }
                }
            }
    
            return result;
        }

        /// <summary>
        /// Scans each line through slotEnum in three stages: a character controlled by myPlayerNo,
        /// then slotEnum itself meeting the target rule, then another such character. Slots in
        /// between are skipped, so the ends need not be adjacent to the middle. Example: line A, B,
        /// C with own characters on A and C, B empty and no target player, matches for B.
        /// </summary>
        private bool IsBetweenCharacter(Duel duel, PlayerNo myPlayerNo, PlayerNo? targetPlayerNo, SlotEnum slotEnum, bool isNeighborMyCharacter, bool isCombatSimulate)
        {
            List<List<Slot>> allLines = duel.Battlefield.GetAllLines(slotEnum);
            foreach (List<Slot> line in allLines)
            {
                bool isMyCharacterFound = false;
                bool isTargetCharacterFound = false;
                bool isMyCharacterNextFound = false;
                // These are placeholders; the final check needs both found flags, which are set
                // together with these values.
                SlotEnum myNeighborPrev = SlotEnum.Slot1;
                SlotEnum myNeighborNext = SlotEnum.Slot12;

                foreach (Slot slot in line)
                {
                    // The slot holding the first own character is used up here, so a middle slot
                    // before it can't match.
                    if (isMyCharacterFound == false)
                    {
                        if (slot.GetCharacter() is { } myCharacter)
                        {
                            var myController = myCharacter.Controller;
                            if (myController == myPlayerNo)
                            {
                                myNeighborPrev = slot.SlotEnum;
                                isMyCharacterFound = true;
                            }
                        }
                        continue;
                    }

                    if (isTargetCharacterFound == false)
                    {
                        // Only slotEnum itself is accepted. If it fails the rule, the flag stays
                        // false and the rest of this line can't match.
                        if (slot.SlotEnum == slotEnum)
                        {
                            if (targetPlayerNo != null)
                            {
                                if (slot.GetCharacter() is { } targetCharacter)
                                {
                                    var targetController = targetCharacter.Controller;
                                    // Because the target must also be PlayerNo's opponent, a
                                    // targetPlayerNo equal to PlayerNo never matches.
                                    if (targetController == targetPlayerNo.Value && targetController == PlayerNo.GetOppositePlayerNo())
                                        isTargetCharacterFound = true;
                                }
                            }
                            else
                            {
                                // 아무도 없으면 매치
                                var character = slot.GetCharacter();
                                if (character is null)
                                    isTargetCharacterFound = true;
                            }
                        }
                        continue;
                    }
                    if (isMyCharacterNextFound == false)
                    {
                        if (slot.GetCharacter() is { } myCharacter)
                        {
                            var myController = myCharacter.Controller;
                            if (myController == myPlayerNo)
                            {
                                myNeighborNext = slot.SlotEnum;
                                isMyCharacterNextFound = true;
                            }
                        }
                    }

                    if (isMyCharacterFound && isTargetCharacterFound && isMyCharacterNextFound)
                    {
                        if (isNeighborMyCharacter)
                        {
                            List<Slot> mySideCharacters = duel.Battlefield.GetCharacterSlots(PlayerNo);
                            foreach (var characterSlot in mySideCharacters)
                            {
                                // line에 포함된 regionType은 제외
                                if (characterSlot.SlotEnum == slotEnum
                                    || characterSlot.SlotEnum == myNeighborPrev
                                    || characterSlot.SlotEnum == myNeighborNext)
                                    continue;

                                if (slotEnum.IsNeighbor(characterSlot.SlotEnum))
                                {
                                    // 이동했을 때 battleLine이 한 줄인지 검사
                                    if (DuelCalculator.CanMakeBattleLineAfterMove(duel, out int regionCount, characterSlot.SlotEnum, slotEnum) == false)
                                        continue;

                                    // 이어주는 중간 캐릭터로, 전투지로 이동했는데 전력차에 의해 패배하는 경우 매치
                                    if (isCombatSimulate && targetPlayerNo != null)
                                    {
                                        // 이동
                                        var myCharacter = characterSlot.GetCharacter();
                                        // This is not null here: a target match with
                                        // targetPlayerNo set required a character in this slot.
                                        var targetCharacter = duel.Battlefield.GetSlot(slotEnum).GetCharacter();
                                        var combatResult = DuelCalculator.MoveCombatResult(duel, myCharacter.CardId, targetCharacter.CardId, DuelConstant.DefenderCounterRatio);
                                        bool combatResultBetween = combatResult.Defender.Hp <= 0;
                                        // The first candidate that reaches the simulation decides
                                        // the result, even when it is false; no later candidate is
                                        // tried.
                                        return combatResultBetween;
                                    }

                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // 우리팀의 캐릭터가 이어주는 중간 슬롯에 있는 경우만 매치되므로, 있으면 바로 true
                            return true;
                        }
                    }
                }
            }
    
            return false;
        }

        /// <summary>
        /// Returns "[]" for Continue, the stored dialogue with its slot numbers rewritten, or a
        /// placeholder script that names the missing key.
        /// </summary>
        private string ChangeCutsceneSlotEnum(Duel duel, string dialogueKey, SlotEnum slotEnum)
        {
            string result = "[]";
            switch (GetCutsceneType(dialogueKey))
            {
                case CutsceneType.Continue:
                    return result;
                default:
                    if (duel.Dialogues.ContainsKey(dialogueKey))
                    {
                        result = duel.Dialogues[dialogueKey];

                        // 오른쪽에서 왼쪽으로 공격하는 경우 다이얼로그 렌더링 방향
                        string after = $"SlotEnum\":{(int)slotEnum},";
                        // Rewrites each SlotEnum":N, for every enum value N. If slotEnum's value
                        // is 7, SlotEnum":3, becomes SlotEnum":7,. The trailing comma keeps 1 from
                        // matching inside 12, but it leaves values followed by } unchanged, and
                        // any key ending in SlotEnum is rewritten too.
                        foreach (SlotEnum before in Enum.GetValues(typeof(SlotEnum)))
                        {
                            string beforeFormat = $"SlotEnum\":{(int)before},";
                            result = result.Replace(beforeFormat, after);
                        }
                    }
                    else
                    {
                        result = $"[{{\"CardCharacters\":\"Me\",\"$type\":\"Show\"}},{{\"Speeches\":[{{\"Speaker\":\"Me\",\"Text\":\"Invalid Dialogue Key : {dialogueKey}\"}}],\"Duration\":0.0,\"$type\":\"Say\"}},{{\"Characters\":\"Me\",\"$type\":\"Hide\"}}]";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// The Intro prefix is tested first, exactly "Continue" second, and every other key becomes
        /// a battlefield dialogue.
        /// </summary>
        private CutsceneType GetCutsceneType(string dialogueKey)
        {
            CutsceneType cutsceneType = CutsceneType.BattlefieldDialogue;

            if (dialogueKey.StartsWith("Intro"))
                cutsceneType = CutsceneType.WorldmapDialogue;
            else if (dialogueKey == "Continue")
                cutsceneType = CutsceneType.Continue;

            return cutsceneType;
        }
    }
}
