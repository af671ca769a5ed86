/*
 * Queues one ConsumeLootMessage with the slot, loot id and item count at the shot's current time.
 */
using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot for consumed loot; adds no duration.
    /// </summary>
    public class ConsumeLootShot : PresentationShotBase
    {
        public ConsumeLootShot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
        {
            messages.Add(duration, new ConsumeLootMessage() { SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });
        }
    }
}
