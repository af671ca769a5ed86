/*
 * Posts one briefing message carrying the text, its key and the start flag at the shot's start;
 * the shot takes no time.
 */
using ZenviRen.Presentation;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class BriefingMissionInfoShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BriefingMissionInfoShot(string briefingText_, string briefingTextKey_, bool isStart_)
        {
            messages.Add(duration, new BriefingMissionInfoMessage() { IsStart = isStart_, Briefing = briefingText_, BriefingKey = briefingTextKey_ });
        }
    }
}
