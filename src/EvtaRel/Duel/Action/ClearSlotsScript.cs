namespace EvtaRel.Duel.Action
{
	using EvtaRel.Duel.Execution;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Linq;


	/// <summary>
	/// 指定某個區域，清除玩家在場上的卡牌
	/// </summary>
	public class ClearSlotsScript : DuelActionBase
    {
        /// <summary>
        /// Slots are matched by enum value; the emplacement slots use numbers different from the
        /// map's own slots, so each entry must name the exact slot to clear.
        /// </summary>
        [JsonProperty]
        private readonly List<SlotEnum> slotEnumList;

		public ClearSlotsScript(PlayerNo playerNo, List<SlotEnum> slotEnumList) : base(playerNo)
        {
            this.slotEnumList = slotEnumList;
        }

		public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            //清除Slot上角色
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
				//匹配節點號碼，確保在工事點的只會清除工事點的角色
				//因為工事點的號碼與地圖本身的節點號碼不一樣
				if (!this.slotEnumList.Contains(slot.SlotEnum))
				{
					// Characters outside the listed slots are left untouched.
					return;
				}

				executions.Add(new RemoveCharacter(character.CardId, slot.SlotEnum));

				//清除區域條件
				executions.AddRange(duel.Battlefield.CreateRemoveAreaConditionExecution(character.CardId));

				// Only non-token cards are returned to their owner's library; tokens just
				// disappear.
				if (!character.IsToken)
				{
					//如果角色不是Token，進卡牌表
					executions.Add(new AddCardToLibrary(character.Owner, character.CardId));
				}
            });

            //Wave數大於0時更新不在指定區域內節點的狀態顯示
            if (duel.Wave != null)
            {
                // The display refresh covers only slots outside the list, so cleared slots get no
                // count refresh.
                duel.Battlefield.ForEachSlot(slot =>
                {
					if (!this.slotEnumList.Contains(slot.SlotEnum))
					{
						foreach (int id in duel.Wave.SlotConditionID)
						{
							//如果節點上有對應條件 須增加更新狀態顯示的執行緒
							if (slot.FindConditionById(id) != null)
							{
								executions.Add(new UpdateNoticeCount(this.playerNo, slot.SlotEnum, id));
							}
						}
					}
                });
            }

            return executions;
        }
    }
}
