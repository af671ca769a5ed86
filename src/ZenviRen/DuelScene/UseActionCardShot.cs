using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;


namespace ZenviRen.DuelScene
{
    public class UseActionCardShot : PresentationShotBase
    {
        /// <summary>
        /// The card is shown in the center (when isShowCenter) for the center-card time, then the
        /// used card leaves the local hand (reused or destroyed) and a non-reusable card goes to
        /// the used zone.
        /// </summary>
        public UseActionCardShot(EvtaRel.Duel.Duel duel, PlayerNo playerNo, CardDesc cardDesc, bool isReusable, bool isShowCenter)
        {
            if (isShowCenter)
            {
                messages.Add(duration, new ShowCenterCardFromHandMessage { Player = playerNo, CardToShow = cardDesc, IsReUsable = isReusable });
                var common = ZenviRen.Data.DB.PresentationDataRepository.Data.Common;
                duration += common.ShowCenterCardFadeInDuration + common.ShowCenterCardWaitDuration + common.ShowCenterCardFadeOutDuration;
            }

            if (playerNo == duel.MyPlayerNo)
            {
                if (isReusable)
                    messages.Add(duration, new PlayReusableCard { CardId = cardDesc.CardId });
                else
                    messages.Add(duration, new PlayDisappearCard { CardId = cardDesc.CardId });
            }

            if (!isReusable)
                messages.Add(duration, new AddCardToUsedZoneMessage { Player = playerNo, CardID = cardDesc.CardId });
        }
    }
}
