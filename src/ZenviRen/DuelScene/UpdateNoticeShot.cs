using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public class UpdateNoticeShot : PresentationShotBase
    {
        /// <summary>
        /// Updates (or creates) the slot's notice; a recruit option, when there is one, is set on it too.
        /// </summary>
        public UpdateNoticeShot(PlayerNo playerNo, SlotEnum slotEnum, int noticeCount, CardDesc card, bool isETB, EvtaRel.Duel.RecruitOption option)
        {
            messages.Add(duration, new NoticeUpdateMessage { playerNo = playerNo, SlotEnum = slotEnum, NoticeCount = noticeCount, Card = card, IsETB = isETB });
            if (option != null)
                messages.Add(duration, new SetRecruitOptionMessage { EnumSlot = slotEnum, Option = option, isCharacter = false });
        }
    }
}
