using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Animation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 효과: 우주 인식 회귀자의 공격력이 증가 한다.
    /// </summary>
    public class CalamitousPortalTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
