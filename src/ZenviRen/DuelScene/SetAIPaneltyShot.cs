/*
 * Queues no messages; it only lengthens the shot's duration by 1.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetAIPaneltyShot : PresentationShotBase
    {
        public SetAIPaneltyShot() : base()
        {
            this.duration += 1f;
        }
    }
}
