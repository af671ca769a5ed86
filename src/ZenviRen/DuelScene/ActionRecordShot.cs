/*
 * Records a history entry as soon as the shot is constructed, by dispatching a
 * HistoryModule.RecordAction with the given player, key list and value; the shot schedules no
 * presentation messages.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel;
using UnityEngine;
using EvtaRel.Duel.Action;
using static ZenviRen.HistoryModule;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class ActionRecordShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionRecordShot(PlayerNo playerNo, List<string> key, int value)
        {
            new HistoryModule.RecordAction {
                PlayerNo = playerNo,
                Key = key,
                Value = value,
            }.Dispatch();
        }
    }
}
