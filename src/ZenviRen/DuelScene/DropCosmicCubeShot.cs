/*
 * Queues one DropCosmicCubeMessage with the slot, cube state, shard count taken from sardCount,
 * and the CreateImmediately flag, which defaults to false. The shot's duration stays unchanged.
 */
using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class DropCosmicCubeShot : PresentationShotBase
    {
        public DropCosmicCubeShot(SlotEnum slotEnum, DropCosmicCube.CubeState state, int sardCount, bool createImmediately = false)
        {
            messages.Add(duration, new DropCosmicCubeMessage()
            {
                SlotEnum = slotEnum,
                State = state,
                ShardCount = sardCount,
                CreateImmediately = createImmediately
            });
        }
    }
}
