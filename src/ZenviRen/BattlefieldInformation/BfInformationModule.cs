namespace ZenviRen.BattlefieldInformation
{
    using System.Collections.Generic;
    using System.Linq;
    using EvtaRel;
    using EvtaRel.Duel;
    using Melvezo;

    /// <summary>
    /// Gives read-only snapshots of the current duel. Each call looks up the DuelModule again, so
    /// it reads the duel as it is at that moment.
    /// </summary>
    public class BfInformationModule : Module
    {
        /// <summary>
        /// 슬롯 정보 제공 기능
        /// </summary>
        /// <param name="slotEnum">슬롯 넘버</param>
        /// <returns>슬롯정보</returns>
        public SlotInformation GetSlotInformation(SlotEnum slotEnum)
        {
            var module = GameSystem.FindModule<DuelModule>();
            var duel = module.Duel;

            // The returned SlotInformation is a new object each time; changing it does not touch
            // the slot.
            var slot = duel.Battlefield.GetSlot(slotEnum);

            return new SlotInformation(slot);
        }

        /// <summary>
        /// 플레이어 정보 제공 기능
        /// </summary>
        /// <param name="playerNo">플레이어 번호</param>
        /// <returns>플레이어 정보</returns>
        public PlayerInformation GetPlayerInformation(PlayerNo playerNo)
        {
            var module = GameSystem.FindModule<DuelModule>();
            var duel = module.Duel;
            var player = duel.GetPlayer(playerNo);

            return new PlayerInformation(module.Duel, player);
        }

        /// <summary>
        /// 필드 지형 상황 제공 기능
        /// </summary>
        /// <returns>필드 지형 상황</returns>
        public List<AreaConditionInformation> GetAreaConditionInformations()
        {
            var module = GameSystem.FindModule<DuelModule>();
            var battlefield = module.Duel.Battlefield;
            var infos = new List<AreaConditionInformation>();
            // The list holds one snapshot per area condition, in the order the battlefield visits
            // them. It is empty when there are none.
            battlefield.ForeachAreaCondition(
                (condition) => { infos.Add(new AreaConditionInformation(condition)); });
            return infos;
        }

        /// <summary>
        /// 요청한 플레이어의 웨이브 덱 정보
        /// </summary>
        /// <param name="playerNo">플레이어 넘버</param>
        /// <returns>웨이브 덱 리스트</returns>
        public List<WaveDeckInformation> GetWaveDeckInformation(PlayerNo playerNo)
        {
            var module = GameSystem.FindModule<DuelModule>();
            var aiDatas = new List<WaveDeckInformation>();
            var duel = module.Duel;

            // A player with no wave deck gives an empty list, never null.
            var deck = duel.GetAIPlayer(playerNo).WaveDeck;
            if (deck != null)
            {
                aiDatas = deck.Select((waveDeckData) => new WaveDeckInformation(waveDeckData)).ToList();
            }

            return aiDatas;
        }
    }
}
