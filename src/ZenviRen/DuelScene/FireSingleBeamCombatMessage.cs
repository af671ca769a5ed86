using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;
using DataEntity;
using MessagePack;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the target point of a single beam as a plain position rather than a combat target.
    /// </summary>
    public class FireSingleBeamCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
