/*
 * Queues one RecordBattleLineAttackDuelLogMessage with the player, leader side, character names
 * and damage at the current time. The shot adds no duration.
 */
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class RecordBattleLineAttackDuelLogShot : PresentationShotBase
	{
        public RecordBattleLineAttackDuelLogShot(PlayerNo playerNo, bool isMyLeader, List<string> characterNameList, int damage)
        {
            messages.Add(duration, new RecordBattleLineAttackDuelLogMessage
			{
				PlayerNo = playerNo,
				IsMyLeader = isMyLeader,
				CharacterNameList = characterNameList,
				Damage = damage
			});
        }
    }
}
