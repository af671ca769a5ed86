/*
 * Holds a table of integer points per ScoreCase for duel AI scoring, either filled with built-in
 * defaults or taken from a given table. The JSON and copy constructors both pass their source
 * table through CopyCollection.Copy instead of keeping the argument, and Clone reuses the copy
 * constructor, so every other way of making an instance goes through that same copy call.
 */
using System;
using System.Runtime.CompilerServices;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Duel.AI
{
    public class AIScore :ICloneable
    {
        public static readonly int DefaultLethal = 5;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIScore(int? scoreTableIndex = null)
        {
            // With no index given, the table is built by InitDefaultScore, and the early return
            // ends the constructor there.
            if (scoreTableIndex == null)
            {
                InitDefaultScore();
                return;
            }
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public AIScore(EnumDictionary<ScoreCase, int> pointTable)
        {
            PointTable = CopyCollection.Copy(pointTable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIScore(AIScore aiScore)
        {
            PointTable = CopyCollection.Copy(aiScore.PointTable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            return new AIScore(this);
        }
        

        
        /// <summary>
        /// The setter is private, so only this class assigns the table; callers can still change
        /// entries through the EnumDictionary the getter returns.
        /// </summary>
        public EnumDictionary<ScoreCase, int> PointTable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitDefaultScore()
        {
            // Fourteen entries with matching My and Opponent values; ActionCardRemains is the only
            // negative one, and OpponentLeaderHp at 3000 is the largest.
            EnumDictionary<ScoreCase, int> pointTable = new EnumDictionary<ScoreCase, int>();
    
            pointTable.Add(ScoreCase.OpponentLeaderHp, 3000);
            pointTable.Add(ScoreCase.MyCharacterAttack, 10);
            pointTable.Add(ScoreCase.MyCharacterHp, 10);
            pointTable.Add(ScoreCase.MyNeighbor, 5);
            pointTable.Add(ScoreCase.MyNeighborEnemy, 3);
            pointTable.Add(ScoreCase.MyResourceCount, 10);
            pointTable.Add(ScoreCase.MyMatchableCount, 1000);
            pointTable.Add(ScoreCase.OpponentCharacterAttack, 10);
            pointTable.Add(ScoreCase.OpponentCharacterHp, 10);
            pointTable.Add(ScoreCase.OpponentNeighbor, 5);
            pointTable.Add(ScoreCase.OpponentNeighborEnemy, 3);
            pointTable.Add(ScoreCase.OpponentResourceCount, 10);
            pointTable.Add(ScoreCase.OpponentMatchableCount, 1000);
            pointTable.Add(ScoreCase.ActionCardRemains, -10000);
			
            PointTable = pointTable;
        }
    }
}
