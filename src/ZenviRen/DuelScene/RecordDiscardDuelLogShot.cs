/*
 * Queues one RecordDiscardDuelLogMessage with the player, leader side, visualization flag and
 * character names at the current time, without advancing the shot's duration.
 */
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    //捨て札にするときの記録用ショット。
    public class RecordDiscardDuelLogShot : PresentationShotBase
	{
        public RecordDiscardDuelLogShot(PlayerNo playerNo, bool isMyLeader, List<string> characterNameList, bool isVisualized)
        {
			messages.Add(duration, new RecordDiscardDuelLogMessage
			{
				PlayerNo = playerNo,
				IsMyLeader = isMyLeader,
                IsVisualized = isVisualized,
				CharacterNameList = characterNameList,
			});
		}
    }
}
