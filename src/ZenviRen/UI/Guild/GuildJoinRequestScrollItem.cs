/*
 * Scroll row for one join request. SetData casts the item to GuildJoinRequestScrollData and stores
 * it. It then fills the card, name, level and greeting. The accept and reject handlers read that
 * stored data, so SetData must run before a button is clicked.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel.Data;
using Melvezo;
using Silvervine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	public class GuildJoinRequestScrollItem : ScrollItem
	{
		[SceneObject("./CARD_Leader")]
		private CardView cardView;

		[SceneObject("./CharacterName")]
		private Text nameText;

		[SceneObject("./Text_LV")]
		private Text levelText;

		[SceneObject("./GreetingsText")]
		private Text introduceText;

		[SceneObject("./ButtonAccept")]
		private Button acceptButton;

		[SceneObject("./ButtonReject")]
		private Button rejectButton;

		private GuildJoinRequestScrollData data;

		protected override void Awake()
		{
			base.Awake();
			acceptButton.onClick.AddListener(delegate
			{
				GuildMessage.AcceptJoin acceptJoin = new GuildMessage.AcceptJoin();
				// The request is identified to the message by character name, not by UserID.
				acceptJoin.UserName = data.CharacterName;
				acceptJoin.Dispatch();
			});
			rejectButton.onClick.AddListener(delegate
			{
				GuildMessage.RejectJoin rejectJoin = new GuildMessage.RejectJoin();
				rejectJoin.UserName = data.CharacterName;
				rejectJoin.Dispatch();
			});
		}

		public override void SetData(IScrollItemData scrollData)
		{
			// Any other item type makes data null, and the next line then dereferences it.
			data = scrollData as GuildJoinRequestScrollData;
			// With no image name, or no card found for it, cardView is left as it was.
			if (!data.CharacterImg.IsNullOrEmpty())
			{
				CardData cardData = CardDataRepository.GetCardData(data.CharacterImg);
				if (cardData != null)
				{
					cardView.Set(cardData, 1);
				}
			}
			FontManager.CheckDefaultFont(nameText).text = data.CharacterName;
			// For example, Level 12 shows as "Lv.12".
			FontManager.CheckDefaultFont(levelText).text = $"Lv.{data.Level}";
			FontManager.CheckDefaultFont(introduceText).text = data.Introduce;
		}
	}
}
