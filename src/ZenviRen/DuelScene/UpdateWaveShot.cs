/*
 * Queues one message setting wave progress from three strings: turn, clear and failed; it adds no
 * duration.
 */
using ZenviRen.Presentation;
using EvtaRel;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class UpdateWaveShot : PresentationShotBase
    {
        /// <summary>
        /// The three strings go into the message unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateWaveShot(string turn, string clear, string failed)
        {
            messages.Add(duration, new SetWaveProgressMessage()
            {
                Turn = turn,
                Clear = clear,
                Failed =  failed,
            });
        }
    }
}
