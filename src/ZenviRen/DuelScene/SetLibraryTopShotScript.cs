/*
 * A presentation shot type built without any arguments.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetLibraryTopShotScript : PresentationShotBase
    {
        public SetLibraryTopShotScript() { }
    }
}
