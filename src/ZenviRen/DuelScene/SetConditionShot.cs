/*
 * Shots that put conditions on the display. A character condition, a slot condition and a cosmic
 * cube shard count each go out as one message at the shot's current duration, with no added time.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class SetConditionShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public SetConditionShot(Duel duel, int targetCardID, Condition condition) : base()
        {
            // The condition object is sent together with the target card id.
            this.messages.Add(this.duration, new SetCharacterConditionMessage
            {
                CardID = targetCardID,
                Condition = condition,
            });
        }
    }

    class SetPlayerConditionShot : PresentationShotBase
    {
        public SetPlayerConditionShot(PlayerNo playerNo)
        {
        }
    }

    class SetAreaConditionShot : PresentationShotBase
    {
        public SetAreaConditionShot(Duel duel, AreaCondition condition)
        {
        }
    }

    public class SetSlotConditionShot : PresentationShotBase
    {
        public SetSlotConditionShot(SlotEnum slotEnum, EvtaRel.Duel.SlotCondition slotCondition) : base()
        {
            // The message carries the engine's SlotCondition together with the slot it belongs to.
            this.messages.Add(this.duration, new ZenviRen.Presentation.SetSlotConditionMessage
            {
                SlotEnum = slotEnum,
                Condition = slotCondition
            });
        }
    }

    public class SetCosmicCubeConditionCountShot : PresentationShotBase
    {
        public SetCosmicCubeConditionCountShot(SlotEnum slotEnum, int shardCount)
        {
            // Sends the shard count for one slot as given, with no range check.
            this.messages.Add(this.duration, new ZenviRen.Presentation.SetCosmicCubeShardCountMessage
            {
                SlotEnum = slotEnum,
                shardCount = shardCount,
            });
        }
    }
}
