/*
 * Scroll row for one guild level. SetData picks a selector state by ownership and writes the level
 * and member cap. It then clears the requested-card icons and restarts the CreateItem coroutine
 * through a Chore. CreateItem waits until the row is active in the hierarchy and hides the card
 * group. It builds one icon per card request, a frame apart, then reveals the group.
 */
using System.Collections;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	public partial class GuildLevelScrollItem : ScrollItem
	{
		[SerializeField] private GameObject cardItem;
		[SerializeField] private GameObject cardItemLast;
		[SceneObject("./")]
		private StateSelector_V3 selector;

		[SceneObject("./Text_GuildLV")]
		private Text levelText;

		[SceneObject("./Text_MaxMemberTitle/Text")]
		private Text memberMaxCountText;

		[SceneObject("./RequestCardGroup")]
		private Transform requestCardGroup;

		[SceneObject("./RequestCardGroup")]
		private CanvasGroup requestCardCanvasGroup;

		private GuildLevelScrollData data;

		private Chore createItemChore;

		protected override void Awake()
		{
			base.Awake();
			createItemChore = Chore.Create(CreateItem);
		}

		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as GuildLevelScrollData;
			// IsMyGuild true selects "CurrentGuildLV"; false selects "OtherGuildLV".
			selector.Set((!data.IsMyGuild) ? "OtherGuildLV" : "CurrentGuildLV");
			levelText.text = $"Lv. {data.GuildLevelData.Level}";
			memberMaxCountText.text = $"{data.GuildLevelData.MemberCount}";
			requestCardGroup.ClearChildren();
			if (createItemChore != null)
			{
				// Cancel is called before Execute on every SetData, so CreateItem restarts against
				// the new data.
				createItemChore.Cancel();
				createItemChore.Execute();
			}
		}

		private IEnumerator CreateItem()
		{
			// Nothing is built while the row is inactive.
			while (!gameObject.activeInHierarchy)
			{
				yield return null;
			}
			requestCardCanvasGroup.alpha = 0f;
			int index = 0;
			while (index < data.GuildLevelData.CardRequestList.Count)
			{
				CardRequestData cardRequest = data.GuildLevelData.CardRequestList[index];
				// With 3 requests, indexes 0 and 1 use cardItem and index 2 uses cardItemLast.
				GameObject prefab = ((data.GuildLevelData.CardRequestList.Count - 1 != index) ? cardItem : cardItemLast);
				GameObject item = Object.Instantiate(prefab, requestCardGroup);
				item.SetActive(true);
				// The rarity state and count are set one frame after instantiation.
				yield return null;
				item.GetComponent<StateSelector_V3>().Set(cardRequest.CardRarity.ToString());
				item.FindChildByName<Text>("Text").text = cardRequest.Count.ToString();
				index++;
			}
			yield return null;
			requestCardCanvasGroup.alpha = 1f;
		}
	}
}
