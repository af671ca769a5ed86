using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Animation;
using DG.Tweening;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 효과 제공자: 베놈(에드워드 브록)
    /// </summary>
    public class VenomEdwardBrockTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
