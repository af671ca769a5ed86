/*
 * Message type for the Valkyrie trigger. It has no extra fields.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;

namespace ZenviRen.Presentation
{
    public class ValkyrieTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
