/*
 * Holds one stage's ID, clear count and progress state. SetClearState derives the state by
 * comparing StageID with the highest cleared stage ID, and IsCleared only reads that state.
 * StageID must therefore be set, and SetClearState called, before IsCleared means anything.
 */
using ZenviRen.Protocol;
using Melvezo;
using MVTCG.Network;
using Sirenix.OdinInspector;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen
{
    /// <summary> MAX 클리어 된 ID를 통해 열릴 수 있는 STAGE ID에 속하는지 여부 정보 세팅</summary>
    public class StageClearData
    {
        private int _stageID;
        private int _clearCount;
        private StageState _state;

        /// <summary>
        /// Only the clear count is set here; StageID stays 0 until assigned.
        /// </summary>
        public StageClearData(int clearCount)
        {
            _clearCount = clearCount;
        }

        public int StageID
        {
            get => _stageID;
            set => _stageID = value;
        }

        public int ClearCount
        {
            get => _clearCount;
            set => _clearCount = value;
        }

        public StageState State
        {
            get => _state;
            set => _state = value;
        }
        
        /// <summary>
        /// With maxStageID 5, stage 3 becomes Cleared, stage 6 (the next one) becomes ToClear, and
        /// stage 7 becomes NotCleared.
        /// </summary>
        public void SetClearState(int maxStageID)
        {
            if (StageID <= maxStageID)
            {
                State = StageState.Cleared;
            }
            else
            {
                if (StageID == maxStageID + 1)
                {
                    State = StageState.ToClear;
                    return;
                }

                State = StageState.NotCleared;
            }
        }

        /// <summary> STAGE ID가 MAX CLEAR STAGE ID보다 작거나 같은지 여부 </summary>
        public bool IsCleared()
        {
            return this.State == StageState.Cleared;
        }   
    }
}
