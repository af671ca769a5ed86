using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Animation;
using DG.Tweening;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 효과 제공자: 도르마무
    /// </summary>
    public class DormammuTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
