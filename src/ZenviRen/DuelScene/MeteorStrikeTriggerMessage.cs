using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Animation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 효과: 메테오 스트라이크
    /// 8턴 누적 애니메이션
    /// </summary>
    public class MeteorStrikeTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
