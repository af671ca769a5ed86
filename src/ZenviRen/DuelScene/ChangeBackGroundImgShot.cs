/*
 * Posts one message naming the background image to switch to, at the shot's start. The shot adds
 * no time, so whatever follows it begins at once.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class ChangeBackGroundImgShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChangeBackGroundImgShot(string bgName)
            : base()
        {
            messages.Add(duration, new ZenviRen.Presentation.ChangeBackGroundImgMessage()
            {
                BgName = bgName
            });
        }
    }
}
