/*
 * Renders a shop tile for special-offer bundles. Awake caches the first four children of the
 * product group as product slots and hides them. SetData then fills the title, the comments and
 * the slots from one shop item, and for rotating shops it stores a UTC deadline. Update redraws
 * the remaining-time label every frame from that deadline. SetData must run after Awake, because
 * it indexes the cached slot list.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
	using static ZenviRen.Data.DB;
	public class ShopItem_SpecialOffers : BaseShopItem
	{
		/// <summary>
		/// Holds the UI references for one product slot; each one is filled once in Awake from a
		/// child of productGroup.
		/// </summary>
		public class ProductView
		{
			public GameObject Root;
			public Image IconImage;
			public Text NameText;
			public Text CountText;
			public Text BonusText;
		}

		[SceneObject("./Text_ProductName")]
		private Text nameText;

		[SceneObject("./ProductGroup")]
		private Transform productGroup;

		[SceneObject("./Text_RemainingTime")]
		private Text remainTimeText;

		[SceneObject("./Text_MainComment")]
		private Text mainComment;

		[SceneObject("./Text_SubComment")]
		private Text subComment;

		/// <summary>
		/// Sets how many children are read from productGroup; GetChild fails if the group has fewer
		/// children than this.
		/// </summary>
		private readonly int ITEM_MAX_COUNT = 4;

		private List<ProductView> productViewList = new List<ProductView>();

		/// <summary>
		/// Stays null until SetData handles a Fixed, Random or Periodic item; while it is null,
		/// Update hides the countdown.
		/// </summary>
		private DateTime? nextDay = null;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Awake()
		{
			base.Awake();
			// Slots are bound by child index, so the child order in productGroup sets the order of
			// the products on screen.
			for (int i = 0; i < ITEM_MAX_COUNT; i++)
			{
				Transform child = productGroup.GetChild(i);
				productViewList.Add(new ProductView
				{
					Root = child.gameObject,
					IconImage = child.Find("ItemIcon").GetComponent<Image>(),
					NameText = child.Find("Text_ProductName").GetComponent<Text>(),
					CountText = child.FindChildByName("Text_Bundle").GetComponent<Text>(),
					BonusText = child.FindChildByName("Text_Bonus").GetComponent<Text>()
				});
			}
			foreach (ProductView productView in productViewList)
			{
				productView.Root.SetActive(value: false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Update()
		{
			string countdownText = string.Empty;
			if (nextDay.HasValue)
			{
				DateTime target = nextDay.Value;
				DateTime utcNow = DateTime.UtcNow;
				// Once the deadline has passed the text stays empty, so the label is hidden rather
				// than showing a negative time.
				if (target >= utcNow)
				{
					TimeSpan timeSpan = target - utcNow;
					// Uses the hour component of the span: 3h 20m picks the hours-and-minutes text
					// with 3 and 20, while 0h 45m falls to the minutes-only text with 45.
					if (timeSpan.Hours > 0)
					{
						countdownText = string.Format(LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD"), timeSpan.Hours, timeSpan.Minutes);
					}
					else
					{
						countdownText = string.Format(LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A"), timeSpan.Minutes);
					}
				}
			}
			if (!countdownText.IsNullOrEmpty())
			{
				FontManager.CheckDefaultFont(remainTimeText).text = countdownText;
				FontManager.CheckDefaultFont(remainTimeText).SetActive(value: true);
			}
			else
			{
				FontManager.CheckDefaultFont(remainTimeText).SetActive(value: false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetData(ShopItemUIData data)
		{
			base.SetData(data);
			SellingType sellingType = data.ShopItemData.SellingType;
			TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);
			// Only these two item names get the single-icon layout and a visible main comment;
			// subComment is given its key but stays hidden.
			bool isNamedBundle = data.ShopItemData.Name == "LevelUpBundle" || data.ShopItemData.Name == "NewcomerBundle";
			if (isNamedBundle)
			{
				mainComment.SetActive(value: true);
				subComment.SetActive(value: false);
				TextTranslatorEx.SetTextTranslator(mainComment, data.ShopItemData.DescriptionKey);
				TextTranslatorEx.SetTextTranslator(subComment, data.ShopItemData.SubTextKey);
			}
			else
			{
				mainComment.SetActive(value: false);
				subComment.SetActive(value: false);
			}
			switch (sellingType)
			{
			case SellingType.Fixed:
			case SellingType.Random:
			case SellingType.Periodic:
			{
				ServerDataModule serverDataModule = GameSystem.FindModule<ServerDataModule>();
				ShopRow shopRow = serverDataModule.User.Shop.ReadByKey(data.ShopItemData.ShopName);
				TimezoneOffset timezoneOffset = serverDataModule.User.Account.TryRead().timezoneOffset;
				// The deadline is one day after the shop row's start date, read with the account's
				// timezone offset and converted to UTC so Update can compare it with
				// DateTime.UtcNow.
				nextDay = (shopRow.startDate.ToTimestamp(timezoneOffset) + TimeSpan.FromDays(1.0)).ToDateTime(SilvervineServerEngine.Timezone.UTC);
				break;
			}
			case SellingType.Once:
				remainTimeText.SetActive(value: false);
				break;
			}
			if (isNamedBundle)
			{
				// Named bundles show only the first slot with the first entry's image, and hide
				// its name text because isNamedBundle is true here.
				productViewList[0].Root.SetActive(value: true);
				productViewList[0].IconImage.sprite = BundleResources.Load<Sprite>(data.ShopItemData.GetFirst().Image);
				productViewList[0].NameText.SetActive(!isNamedBundle);
				return;
			}
			List<ProductData> products = data.ShopItemData.ProductDatas;
			for (int i = 0; i < productViewList.Count; i++)
			{
				productViewList[i].Root.SetActive(value: false);
				// Slots beyond the product count stay hidden, as do Money entries, which are shown
				// only as bonuses on Cash entries; because slot index equals product index, a
				// Money entry leaves a gap.
				if (i >= products.Count || products[i].Type == ProductType.Money)
				{
					continue;
				}
				ProductType type = products[i].Type;
				string productName = GetProductNameText(type, products[i].Name);
				string image = products[i].Image;
				ProductView productView = productViewList[i];
				productView.Root.SetActive(value: true);
				productView.IconImage.sprite = BundleResources.Load<Sprite>(image);
				FontManager.CheckDefaultFont(productView.NameText).text = productName;
				FontManager.CheckDefaultFont(productView.CountText).text = $"x{products[i].Count}";
				productView.BonusText.SetActive(value: false);
				if (products[i].Type == ProductType.Cash)
				{
					bool isJapan = ShopHelper.IsJapan();
					// The bonus is the first Money entry whose name appears inside this Cash
					// entry's name. For example, Cash "Gem100" x100 with Money "Gem" x20 shows
					// "x100" plus a "+ bonus 20" line in Japan, and "x120" elsewhere.
					ProductData productData = products.Find((ProductData product) => product.Type == ProductType.Money && products[i].Name.Contains(product.Name));
					int baseCount = products[i].Count;
					// If no Money entry matches, the bonus is zero and the count shows the base
					// amount alone.
					int bonusCount = ((productData != null) ? productData.Count : 0);
					if (isJapan && bonusCount > 0)
					{
						FontManager.CheckDefaultFont(productView.CountText).text = $"x{products[i].Count}";
						productView.BonusText.SetActive(value: true);
						FontManager.CheckDefaultFont(productView.BonusText).text = $"+ {LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus")} {bonusCount}";
					}
					else
					{
						FontManager.CheckDefaultFont(productView.CountText).text = $"x{baseCount + bonusCount}";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetProductNameText(ProductType productType, string productName)
		{
			string result;
			switch (productType)
			{
			case ProductType.RandomBox:
				result = LocalizationDataRepository.TranslateText(ShopItemDataRepository.Get(productName).DisplayNameKey);
				break;
			case ProductType.Money:
				result = LocalizationDataRepository.TranslateText($"Text/Reward/{productName}");
				break;
			case ProductType.Cash:
				if (productName.Contains("Gem"))
				{
					result = LocalizationDataRepository.TranslateText("Text/Reward/Gem");
				}
				else if (productName.Contains("Gold"))
				{
					result = LocalizationDataRepository.TranslateText("Text/Reward/Gold");
				}
				else
				{
					result = productName;
				}
				break;
			default:
				result = productName;
				break;
			}
			return result;
		}
	}
}
