/*
 * Defines a trigger message that names a billboard effect for a board slot, and a trigger shot
 * that posts that message at its current time without adding duration.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    #region 一時攻撃力バフ
    /// <summary>
    /// Data only: the slot to mark and the name of the effect to show there.
    /// </summary>
    public class SetBillboardEffectMessage : TriggerPresentationMessageBase
    {
        public EvtaRel.SlotEnum SlotEnum { get; set; }

        public string EffectName { get; set; }
    }

    /// <summary>
    /// Cit.012 クリスマスイブ
    /// アクティベートスキルでエフェクト付与
    /// </summary>
    public class SetBillboardEffectShot : TriggerShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SetBillboardEffectShot(EvtaRel.SlotEnum slotEnum, string effectName)
        {
            messages.Add(duration, new SetBillboardEffectMessage()
            {
                SlotEnum = slotEnum,
                EffectName = effectName
            });
        }
    }
    #endregion
}
