using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class OdinBattleLineTauntTriggerShot : TriggerShotBase
    {
    }
}
