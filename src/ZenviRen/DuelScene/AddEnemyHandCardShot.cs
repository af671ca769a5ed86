/*
 * Posts one opponent hand-card message carrying the count at the shot's start; the shot takes the
 * configured add-card duration only when showAnimation is set, and otherwise adds no time.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class AddEnemyHandCardShot : PresentationShotBase
    {
        public AddEnemyHandCardShot(int count, bool showAnimation = true)
        {
            messages.Add(duration, new AddOpponentHandCardMessage { Count = count });
            if (showAnimation)
            {
                duration += ZenviRen.Data.DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            }
        }
    }
}
