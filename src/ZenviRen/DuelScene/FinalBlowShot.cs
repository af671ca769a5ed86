using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Final blow shot; holds no messages of its own.
    /// </summary>
    public class FinalBlowShot : PresentationShotBase
    {
        /// <summary>
        /// The final blow on the leader opposite playerNo; it lasts as long as the presentation
        /// side answers, and is skipped when it cannot be shown.
        /// </summary>
        public FinalBlowShot(PlayerNo playerNo)
        {
            var query = new FinalBlowQuery { Player = playerNo };
            if (query.Query(null))
            {
                messages.Add(duration, new ShowFinalBlowMessage { Player = playerNo, IsSpeech = true });
                duration += query.Duration;
            }
        }
    }
}
