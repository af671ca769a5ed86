using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Component;

namespace ZenviRen.DuelScene
{
    public class OdinBattleLineTauntTriggerShot : TriggerShotBase
    {
    }
}
