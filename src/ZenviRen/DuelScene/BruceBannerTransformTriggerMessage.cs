/*
 * Adds the card names from before and after the transform.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BruceBannerTransformTriggerMessage : TriggerPresentationMessageBase
    {
        public string OriginName;
        public string TargetName;
    }
}
