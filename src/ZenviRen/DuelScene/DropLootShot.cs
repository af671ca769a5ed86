/*
 * Each of the two shots queues a single DropLootMessage with slot, loot id and item count at the
 * current time, and neither adds duration. RecoverLootShot differs only in taking no player
 * number.
 */
using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public class DropLootShot : PresentationShotBase
    {
        public DropLootShot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
        {
            messages.Add(duration, new DropLootMessage() { SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });
        }
    }

    public class RecoverLootShot : PresentationShotBase
    {
        public RecoverLootShot(EvtaRel.SlotEnum slotEnum, string lootId, int itemCount)
		{
			messages.Add(duration, new DropLootMessage()
			{
				SlotEnum = slotEnum,
				LootId = lootId,
				ItemCount = itemCount,
			});
        }
    }
}
