/*
 * Queues one DebugOutMessage carrying the given string at the current time, adding no duration.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    class DebugOutShot : PresentationShotBase
    {
        public DebugOutShot(string debugString)
        {
            messages.Add(duration, new DebugOutMessage { DebugString = debugString });
        }
    }
}
