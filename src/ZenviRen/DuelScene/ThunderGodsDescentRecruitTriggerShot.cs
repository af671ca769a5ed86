/*
 * Declares an empty trigger shot type with no constructor or members of its own.
 */
using ZenviRen.Presentation;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ThunderGodsDescentRecruitTriggerShot : TriggerShotBase
    {
    }
}
