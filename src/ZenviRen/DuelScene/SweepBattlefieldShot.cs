/*
 * Moves the shot 0.1 past its start, then queues one of two messages depending on duel type.
 * Outside campaign stages it is a battlefield sweep carrying the slot-to-resource map. In a
 * campaign stage it is only a sweep-done notice for the player.
 */
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using ZenviRen.Data;
using UnityEngine;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class SweepBattlefieldShot : PresentationShotBase
    {
        public SweepBattlefieldShot(Duel duel, PlayerNo playerNo, EnumDictionary<SlotEnum, int> slotResourcePair)
        {
            duration += 0.1f;
            if(duel.DuelType != DuelParameter.DuelType.CampaignStage)
            {
                // IsMyTurn is true only when the swept player is the local player.
                messages.Add(duration, new SweepBattlefieldMessage()
                {
                    Player = playerNo,
                    IsMyTurn = playerNo == duel.MyPlayerNo,
                    SlotEnumResourcePair = slotResourcePair
                });
            }
            else
            {
                messages.Add(duration, new DuelSceneMainModule.SweepDoneMessage()
                {
                    PlayerNo = playerNo,
                });
            }
        }
    }
}
