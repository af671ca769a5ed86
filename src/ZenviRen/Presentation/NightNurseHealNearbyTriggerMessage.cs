using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Marker message for this heal; it adds no fields of its own.
    /// </summary>
    public class NightNurseHealNearbyTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
