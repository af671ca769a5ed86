/*
 * The constructor adds neither messages nor duration, so the shot is empty.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    internal class HideEffectShot : PresentationShotBase
    {
        public HideEffectShot(string effectName)
        {
        }
    }
}
