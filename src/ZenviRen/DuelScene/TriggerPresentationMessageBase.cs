using System.Collections.Generic;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Client;
using ZenviRen.Data;
using ZenviRen.Data.DB;
using ZenviRen.DuelScene.UI;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using Melvezo;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Starts with an empty Targets list so callers can add slots without a null check.
    /// </summary>
    public class TriggerPresentationMessageBase : Presentation.PresentationMessageBase
    {
        public TriggerPresentationData Trigger;

        public TriggerPresentationMessageBase()
        {
            Targets = new List<Slot>();
        }
    }
}
