/*
 * Declares a trigger message type with no members beyond those of its base message class.
 */
using PresentationShotFactory = ZenviRen.DuelScene.PresentationShotFactoryBase;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ThunderBallTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
