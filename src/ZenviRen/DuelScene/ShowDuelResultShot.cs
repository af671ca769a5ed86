using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Protocol;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shows the final result, with a final blow before it only on concede.
    /// </summary>
    public class ShowDuelResultShot : PresentationShotBase
    {
        public override float Build()
        {
            if (isConcede)
            {
                var query = new FinalBlowQuery();
                query.Player = playerNo;
                // The final blow is shown and waited for only when the query succeeds; otherwise
                // the result shows at once.
                if (query.Query(null))
                {
                    messages.Add(duration, new ShowFinalBlowMessage()
                    {
                        Player = playerNo,
                        IsSpeech = false,
                    });

                    duration += query.Duration;
                }
            }

            messages.Add(duration, new ShowDuelResultMessage()
            {
                Result = isWin ? PVPResult.WIN : isConcede ? PVPResult.LOSEBYCONCEDE : PVPResult.LOSEBYDAMAGED,
            });

            return duration;
        }

        private PlayerNo playerNo;
        private bool isWin;
        private bool isConcede;
    }
}
