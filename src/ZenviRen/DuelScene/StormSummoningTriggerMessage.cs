using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Animation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 효과: 질풍 소환
    /// 
    /// 실제 풍파를 만들어 내는 것은 이것을 소비하여 실행되는 시퀀스
    /// </summary>
    public class StormSummoningTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
