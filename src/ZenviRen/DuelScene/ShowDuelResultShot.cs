/*
 * Shows the duel's end. The constructor only stores the player and flags, and the work happens in
 * Build. On a concession only, Build first queues a final-blow message when FinalBlowQuery
 * succeeds, then queues the result message after it.
 */
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Protocol;

namespace ZenviRen.DuelScene
{
    public class ShowDuelResultShot : PresentationShotBase
    {
        public override float Build()
        {
            if (isConcede)
            {
                var query = new FinalBlowQuery();
                query.Player = playerNo;
                if (query.Query(null))
                {
                    messages.Add(duration, new ShowFinalBlowMessage()
                    {
                        Player = playerNo,
                        IsSpeech = false,
                    });

                    // The result message waits for the final blow's full length. The returned
                    // duration ends where the result message starts.
                    duration += query.Duration;
                }
            }

            messages.Add(duration, new ShowDuelResultMessage()
            {
                Result = isWin ? PVPResult.Win : isConcede ? PVPResult.Concede : PVPResult.Lose,
            });

            return duration;
        }

        private PlayerNo playerNo;
        private bool isWin;
        private bool isConcede;

        /// <summary>
        /// playerNo is the winner; the result is shown from the local player's side.
        /// </summary>
        public ShowDuelResultShot(PlayerNo playerNo, bool isWin, bool isConcede)
        {
            this.playerNo = playerNo;
            this.isWin = isWin;
            this.isConcede = isConcede;
        }
    }
}
