/*
 * Wraps the DailyMission service's Complete operation. It sends a mission name through the
 * connection, either blocking for the Ret or with callbacks for the reply and a LogicError.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class DailyMissionHandler
        {
            ISilvervineConnection connection;
            public DailyMissionHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            public DailyMission_Complete.Ret Complete(string missionName)
            {
                return connection.Send<DailyMission_Complete.Arg, DailyMission_Complete.Ret>("DailyMission", "Complete", new DailyMission_Complete.Arg(missionName));
            }

            /// <summary>
            /// Sends the same request as Complete, but routes the reply to the callbacks instead of
            /// returning it.
            /// </summary>
            public void CompleteAsync(string missionName, Action<DailyMission_Complete.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<DailyMission_Complete.Arg, DailyMission_Complete.Ret>("DailyMission", "Complete", new DailyMission_Complete.Arg(missionName), callback, errorCallback);
            }
        }
    }
}
