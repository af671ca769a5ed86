using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Command;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Execution.Body;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
}
