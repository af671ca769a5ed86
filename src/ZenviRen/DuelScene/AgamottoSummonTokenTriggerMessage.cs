/*
 * Empty subclass whose type alone marks the Agamotto token-summon step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class AgamottoSummonTokenTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
