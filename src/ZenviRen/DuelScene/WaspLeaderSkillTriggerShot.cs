using System;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DefaultNamespace;
using DG.Tweening;
using DuelDataAccess;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Message type carrying the trigger for this leader skill.
    /// </summary>
    public class WaspLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
    }

    public class WaspLeaderSkillTriggerShot : TriggerShotBase
    {
    }
}
