/*
 * Draws lines on the battlefield over runs of matched slots, one set for the local player and one
 * for the opponent. UpdateMatchingLines hands each side's matched slots to Process, which finds
 * runs with CalculateLines, keeps lines that are already drawn, despawns stale ones and draws new
 * ones from a pool of line objects. Lines are also removed when a character leaves a slot, and can
 * be hidden or shown per side through a message. A run only counts if every slot along it holds a
 * character.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using ZenviRen.Presentation;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class MatchingLineModule : Module
    {
        [Injection] private BattlefieldModule battlefield = null;
        [Injection] private DuelSceneMainModule duelScene;

        [SceneObject("Battlefield/MatchingLineLayer")] private Transform layer = null;

        /// <summary>
        /// Loaded at registration and also used to create more lines once the pool is empty.
        /// </summary>
        private GameObject prefab;
        /// <summary>
        /// Filled with 12 inactive instances at registration; DrawLines pops from it.
        /// </summary>
        public Stack<MatchingLine> Pool { get; private set; }
        private List<MatchingLine> myActiveLines;
        private List<MatchingLine> oppActiveLines;

        public enum LineState
        {
            My_Match,
            Opp_Match
        }
        
        private HashSet<SlotEnum> currentMySlots, currentOppSlots;

        public MatchingLineModule()
        {
            Pool = new Stack<MatchingLine>();
        }
        
        
        public override void OnRegistered()
        {
            base.OnRegistered();

            myActiveLines = new List<MatchingLine>();
            oppActiveLines = new List<MatchingLine>();
            currentMySlots = new HashSet<SlotEnum>();
            currentOppSlots = new HashSet<SlotEnum>();
            prefab = BundleResources.Load<GameObject>("Prefabs/UI/MatchingLine");
            // Prewarms 12 line objects under the layer, all inactive, so early draws avoid
            // instantiation.
            for (int i = 0; i < 12; i++)
            {
                GameObject line = GameObject.Instantiate(prefab, layer);
                MatchingLine lineComp = line.GetOrAddComponent<MatchingLine>();
                line.SetActive(false);
                Pool.Push(lineComp);
            }
        }

        public void UpdateMatchingLines(HashSet<SlotEnum> myMatchedSlots, HashSet<SlotEnum> oppMatchedSlots)
        {
            Process(currentMySlots, myMatchedSlots, myActiveLines, LineState.My_Match);
            Process(currentOppSlots, oppMatchedSlots, oppActiveLines, LineState.Opp_Match);
        }

        public void OnCharacterRemoval(SlotEnum slotEnum)
        {
            RemoveSlotFromLines(myActiveLines, slotEnum);
            RemoveSlotFromLines(oppActiveLines, slotEnum);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip the entry that moves into the freed index.
        /// Every line containing the slot is despawned.
        /// </summary>
        private void RemoveSlotFromLines(List<MatchingLine> matchingLines, SlotEnum slotEnum)
        {
            if (matchingLines == null) return;
            for (int i = matchingLines.Count - 1; i >= 0; i--)
            {
                var line = matchingLines[i];
                var slots = line.GetSlots();
                if (slots != null && slots.Contains(slotEnum))
                {
                    line.Despawn();
                    matchingLines.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Only toggles visibility; the lines stay in their active lists.
        /// </summary>
        public void SetActiveLines(bool myLines, bool active)
        {
            foreach (var line in myLines ? myActiveLines : oppActiveLines)
            {
                if (line != null) line.gameObject.SetActive(active);
            }
        }

        private void Process(HashSet<SlotEnum> oldSlots, HashSet<SlotEnum> newSlots,
            List<MatchingLine> matchingLines, LineState state)
        {
            // With fewer than 3 matched slots no run can exist, so every line on that side is
            // despawned and the list cleared.
            if (newSlots == null || newSlots.Count < 3)
            {
                foreach (var line in matchingLines)
                {
                    if (line != null) line.Despawn();
                }

                matchingLines.Clear();
                return;
            }

            if (oldSlots.SetEquals(newSlots) == false)
            {
                oldSlots = new HashSet<SlotEnum>(); oldSlots.AddRange(newSlots);

                List<List<SlotEnum>> newLines = CalculateLines(newSlots);
                List<List<SlotEnum>> diff = new List<List<SlotEnum>>();
                // Keeps an existing line only when some newly computed line has the same
                // endpoints; every other line is despawned and removed, walking backwards for safe
                // RemoveAt.
                for (int i = matchingLines.Count - 1; i >= 0; --i)
                {
                    bool destory = false;
                    foreach (var line in newLines)
                    {
                        destory |= IsSameLine(line, matchingLines[i].GetSlots());
                    }

                    if (destory == false)
                    {
                        if (matchingLines[i] != null) matchingLines[i].Despawn();
                        matchingLines.RemoveAt(i);
                    }
                }

                // A computed line with no surviving match is collected in diff, so only new lines
                // are drawn and the sound plays only when at least one appears.
                foreach (var line in newLines)
                {
                    bool newLine = false;
                    foreach (var old in matchingLines)
                    {
                        newLine |= IsSameLine(line, old.GetSlots());
                    }

                    if (newLine == false)
                    {
                        diff.Add(line);
                    }
                }

                if (diff.Count > 0)
                {
                    SoundModule.PlaySoundGroup("Bf_Stage_3Line");
                }
                
                matchingLines.AddRange(DrawLines(diff, battlefield, state));
            }
        }

        /// <summary>
        /// Two lines count as the same when both have at least 3 slots and share their first and
        /// last slot; the middle slots are not compared.
        /// </summary>
        private bool IsSameLine(List<SlotEnum> a, List<SlotEnum> b)
        {
            if (a.Count < 3 || b.Count < 3) return false;
            return a[0] == b[0] && a.LastElement() == b.LastElement();
        }

        private List<MatchingLine> DrawLines(List<List<SlotEnum>> lines, BattlefieldModule battlefield, LineState state)
        {
            var matchingLines = new List<MatchingLine>();

            foreach (var line in lines)
            {
                // Reuses a pooled object when one is left and otherwise instantiates a new one;
                // SetAsLastSibling draws the newest line on top of earlier ones in the layer.
                GameObject newObject = Pool.Count > 0? Pool.Pop().gameObject: GameObject.Instantiate(prefab, layer);
                MatchingLine matchingLine = newObject.GetOrAddComponent<MatchingLine>();
                matchingLine.SetActive(true);

                matchingLine.transform.SetAsLastSibling();

                matchingLine.SetLine(line, battlefield, state);

                matchingLines.Add(matchingLine);
            }

            return matchingLines;
        }

        /// <summary>
        /// Tries all four search directions from every matched slot, each with a fresh list, so one
        /// slot can start several lines. The marked map starts false for each matched slot's index
        /// and is only used by the vertical search.
        /// </summary>
        private List<List<SlotEnum>> CalculateLines(HashSet<SlotEnum> matchedSlots)
        {
            var marked = new Dictionary<int, bool>();
            foreach (var slot in matchedSlots)
            {
                marked.Add(slot.GetIndex(), false);
            }

            var output = new List<List<SlotEnum>>();

            foreach (var slot in matchedSlots)
            {
                var line = new List<SlotEnum>();
                if (SearchRight(slot, matchedSlots, line))
                {
                    output.Add(line);
                }

                line = new List<SlotEnum>();
                if (SearchLeftDown(slot, matchedSlots, line))
                {
                    output.Add(line);
                }

                line = new List<SlotEnum>();
                if (SearchDown(slot, matchedSlots, line, marked))
                {
                    output.Add(line);
                }

                line = new List<SlotEnum>();
                if (SearchRightDown(slot, matchedSlots, line))
                {
                    output.Add(line);
                }
            }

            return output;
        }

        /// <summary>
        /// Steps the index by +1 while the lane is at most 1. Starting at lane 0 with indices i+1
        /// and i+2 matched and occupied, depth goes 1, 2, 3 and the line [i, i+1, i+2] is accepted;
        /// starting at lane 1 reaches only depth 2 and fails.
        /// </summary>
        private bool SearchRight(SlotEnum current, HashSet<SlotEnum> matchSlots, List<SlotEnum> line, int depth = 1)
        {
            if (battlefield.GetSlot(current).Character == null)
                return false;

            line.Add(current);
            if (current.GetLane() <= 1)
            {
                var next = (current.GetIndex() + 1).ConvertIndexToSlotEnum();
                if (matchSlots.Contains(next))
                {
                    return SearchRight(next, matchSlots, line, ++depth);
                }
            }

            return depth >= 3;
        }

        /// <summary>
        /// Steps the index by +2 while the line is at most 2 and the lane at least 1, and needs
        /// three slots.
        /// </summary>
        private bool SearchLeftDown(SlotEnum current, HashSet<SlotEnum> matchSlots, List<SlotEnum> line, int depth = 1)
        {
            if (battlefield.GetSlot(current).Character == null)
                return false;

            line.Add(current);
            if (current.GetLine() <= 2 && current.GetLane() >= 1)
            {
                var next = (current.GetIndex() + 2).ConvertIndexToSlotEnum();
                if (matchSlots.Contains(next))
                {
                    return SearchLeftDown(next, matchSlots, line, ++depth);
                }
            }

            return depth >= 3;
        }

        /// <summary>
        /// Steps the index by +3 while the line is at most 2, and needs four slots rather than
        /// three. A slot that is already marked is not extended further. A successful run marks all
        /// its slots, which keeps a later start from extending through them again.
        /// </summary>
        private bool SearchDown(SlotEnum current, HashSet<SlotEnum> matchSlots, List<SlotEnum> line, Dictionary<int, bool> marked, int depth = 1)
        {
            if (battlefield.GetSlot(current).Character == null)
                return false;

            line.Add(current);
            if (current.GetLine() <= 2 && marked[current.GetIndex()] == false)
            {
                var next = (current.GetIndex() + 3).ConvertIndexToSlotEnum();
                if (matchSlots.Contains(next))
                {
                    return SearchDown(next, matchSlots, line, marked, ++depth);
                }
            }

            if (depth >= 4)
            {
                foreach (var slot in line)
                {
                    marked[slot.GetIndex()] = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Steps the index by +4 while both line and lane allow it, and needs three slots.
        /// </summary>
        private bool SearchRightDown(SlotEnum current, HashSet<SlotEnum> matchSlots, List<SlotEnum> line, int depth = 1)
        {
            if (battlefield.GetSlot(current).Character == null)
                return false;

            line.Add(current);
            if (current.GetLine() <= 2 && current.GetLane() <= 1)
            {
                var next = (current.GetIndex() + 4).ConvertIndexToSlotEnum();
                if (matchSlots.Contains(next))
                {
                    return SearchRightDown(next, matchSlots, line, ++depth);
                }
            }

            return depth >= 3;
        }

        /// <summary>
        /// Any player number other than the opponent's selects the local player's lines.
        /// </summary>
        [Handler]
        private void OnHandle(SetActiveLinesMessage msg)
        {
            SetActiveLines(msg.PlayerNo != duelScene.OpponentPlayerNo, msg.Active);
        }
    }
}
