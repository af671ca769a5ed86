/*
 * Keeps reusable card views, keyed by "cardName/usage", under an off-screen root so the duel hand
 * can reuse them instead of instantiating prefabs each time. Preload fills the pool with one view
 * per card and usage. SpawnCard takes a pooled view out, or creates one, and resets it under a
 * holder. DespawnCard parks the view back, inactive, under the root. In memory-save mode, taken
 * from graphics quality, nothing is kept: preloading is skipped and despawned views are destroyed.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
	internal partial class HandCardPool
	{
		static readonly string CARD_HAND_RT_PREFAB;
		static readonly string CARD_HAND_PREFAB;
		static readonly string CARD_DETAIL_PREFAB;

		/// <summary>
		/// Key is "cardName/usage", the format that Preload, SpawnCard and DespawnCard all build;
		/// at most one idle view is stored per key.
		/// </summary>
		Dictionary<string, CardView> pooledCards;
		bool useRT;
		/// <summary>
		/// Loaded prefab transforms, read only for their local rotation and scale when a spawned
		/// view is reset.
		/// </summary>
		Transform originalHand;
		Transform originalDetail;
		/// <summary>
		/// Set once in Initialize from GraphicsConfig.BelowNormalQuality.
		/// </summary>
		bool isMemorySave;
		GameObject poolRoot;

		/// <summary>
		/// useRT: hand cards are the render-texture variant.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HandCardPool(bool useRT)
		{
			this.useRT = useRT;
			Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmptyPool()
		{
			poolRoot.transform.ClearChildren();
			// A fresh map after clearing the root's children, so no key still points at a cleared
			// view.
			pooledCards = new Dictionary<string, CardView>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Preload(List<KeyValuePair<string, int>> cards)
		{
			// Memory-save mode keeps no idle views, so nothing is preloaded.
			if (isMemorySave)
				return;

			foreach (var card in cards)
			{
				var cardData = CardDataRepository.GetCardData(card.Key);

				// One view per CardUsage value, each stored under its own key; for card "X" and
				// usage Hand the key is "X/Hand". An existing entry under the same key is
				// overwritten. The pair's Value is passed on as the level.
				foreach (var usage in Enum.GetValues(typeof(MyPlayerHandModule.CardUsage)))
				{
					var objName = $"{card.Key}/{usage}";

					CardView cardView = CreateCardView(card.Key, card.Value, cardData, (MyPlayerHandModule.CardUsage)usage, poolRoot.transform);
					cardView.gameObject.name = objName;
					pooledCards[objName] = cardView;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CardView SpawnCard(string cardName, int level, CardData cardData, MyPlayerHandModule.CardUsage usage, Transform holder)
		{
			// Same key format as Preload; Enum.ToString gives the member name, so the keys match.
			string spawnName = string.Format("{0}/{1}", cardName, usage.ToString());

			// A pooled view is removed from the map so it cannot be handed out twice; a missing
			// one is created directly under the holder.
			CardView getCard()
			{
				// 卡牌池에 생성된 카드가 없으면 새로 생성
				if (!pooledCards.TryGetValue(spawnName, out var card))
				{
					card = CreateCardView(cardName, level, cardData, usage, holder);
				}
				else
				{
					pooledCards.Remove(spawnName);
					card.transform.SetParent(holder);
				}
				return card;
			}

			CardView newCard = getCard();

			// Every view, pooled or new, is placed at the holder's origin and reset to its usage's
			// prefab rotation and scale, so nothing from a previous use carries over.
			newCard.gameObject.name = spawnName;
			newCard.transform.localPosition = Vector3.zero;
			newCard.transform.localRotation = GetOriginalRotation(usage);
			newCard.transform.localScale = GetOriginalScale(usage);
			newCard.gameObject.SetActive(true);

			newCard.EnableAutoFlip();
			// Dummy views show their back side.
			if (usage == MyPlayerHandModule.CardUsage.Dummy)
				newCard.IsBackSide = true;

			var go = newCard.transform.FindChildByName("HitBox").gameObject;
			go.SetActive(true);

			// Without render textures a child named "temporary" is added; DespawnCard destroys it
			// by that same name, so the two names must match.
			if (!useRT)
			{
				var temporaryGo = new GameObject("temporary");
				temporaryGo.transform.SetParent(newCard.transform, false);
			}

			return newCard;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PreloadEnd()
		{
			// Hides the root, and with it every parked view; spawned views were reparented to
			// their holders first.
			if (poolRoot != null)
				poolRoot.SetActive(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DespawnCard(string objName, CardView obj)
		{
			// If a different view already sits under objName, that one is destroyed, so only one
			// idle view per key remains.
			void destroyAndReturn()
			{
				if (pooledCards.ContainsKey(objName) && pooledCards[objName] != obj)
					UnityEngine.Object.Destroy(pooledCards[objName].gameObject);

				// Auto flip stays off while parked; SpawnCard turns it back on.
				obj.DisableAutoFlip();

				if (!useRT)
				{
					obj.gameObject.FindChild("temporary").DestroySelf();
				}

				pooledCards[objName] = obj;
				obj.gameObject.SetActive(false);
			}

			// In memory-save mode the view is destroyed instead of pooled.
			if (isMemorySave == true)
			{
				UnityEngine.Object.Destroy(obj.gameObject);
				return;
			}

			// Reparented under the root before it is stored and deactivated.
			obj.transform.SetParent(poolRoot.transform);

			destroyAndReturn();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Initialize()
		{
			poolRoot = new GameObject("CardPoolRoot");
			pooledCards = new Dictionary<string, CardView>();
			if (useRT == true)
				originalHand = BundleResources.Load<Transform>(CARD_HAND_RT_PREFAB);
			else
			{
				// Only the plain hand prefab has its local position zeroed.
				originalHand = BundleResources.Load<Transform>(CARD_HAND_PREFAB);
				originalHand.localPosition = Vector3.zero;
			}
			originalDetail = BundleResources.Load<Transform>(CARD_DETAIL_PREFAB);

            isMemorySave = GraphicsConfig.BelowNormalQuality;

			// The root sits at x = 10000 on a world-space canvas using the game camera, so parked
			// views are placed far from the scene.
			poolRoot.transform.localPosition = new Vector3(10000f, 0f, 0f);
			var canvas = poolRoot.GetOrAddComponent<Canvas>();
			canvas.renderMode = RenderMode.WorldSpace;
			canvas.worldCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
			poolRoot.SetActive(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		CardView CreateCardView(string cardName, int level, CardData cardData, MyPlayerHandModule.CardUsage usage, Transform holder)
		{
			// Dummy and Detail share the detail prefab, the same pairing GetOriginalRotation and
			// GetOriginalScale use. Any other value throws ArgumentOutOfRangeException.
			switch (usage)
			{
			case MyPlayerHandModule.CardUsage.Hand:
				return CreateHandCardView(cardName, level, cardData, holder);
			case MyPlayerHandModule.CardUsage.Dummy:
			case MyPlayerHandModule.CardUsage.Detail:
				return CreateDetailCardView(cardName, level, cardData, holder);
			default:
				throw new ArgumentOutOfRangeException(nameof(usage), usage, null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		CardView CreateHandCardView(string cardName, int level, CardData cardData, Transform holder)
		{
			// The path is chosen by useRT, matching the prefab loaded as originalHand.
			string path = !useRT ? CARD_HAND_PREFAB : CARD_HAND_RT_PREFAB;

			var card = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(path), holder).GetComponent<CardView>();
			card.SetActive(true);
			card.transform.localPosition = Vector3.zero;
			card.gameObject.GetOrAddComponent<CanvasGroup>();
			// The hit box and the back side both get a HandCardAssistant with event name
			// "CardSprite", so either face carries the same event name.
			var cardHitBox = card.transform.FindChildByName("HitBox").gameObject;
			cardHitBox.GetOrAddComponent<HandCardAssistant>().SetEventName("CardSprite");
			var go = card.transform.FindChildByName("BackSide").gameObject;
			go.GetOrAddComponent<HandCardAssistant>().SetEventName("CardSprite");
			// Only image-based views have their ability tag switched on.
			if (card is CardViewImage cardImage)
				cardImage.SetActiveAbilityTag(true);
			card.Set(cardData, level);
			return card;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		CardView CreateDetailCardView(string cardName, int level, CardData cardData, Transform holder)
		{
			string path = CARD_DETAIL_PREFAB;
			var card = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(path), holder).GetComponent<CardView>();
			card.gameObject.SetActive(true);
			card.Set(cardData, level);
			return card;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Quaternion GetOriginalRotation(MyPlayerHandModule.CardUsage usage)
		{
			// Returns the rotation of the prefab that CreateCardView instantiates for this usage.
			switch (usage)
			{
			case MyPlayerHandModule.CardUsage.Hand:
				return originalHand.localRotation;
			case MyPlayerHandModule.CardUsage.Dummy:
			case MyPlayerHandModule.CardUsage.Detail:
				return originalDetail.localRotation;
			default:
				throw new ArgumentOutOfRangeException(nameof(usage), usage, null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Vector3 GetOriginalScale(MyPlayerHandModule.CardUsage usage)
		{
			switch (usage)
			{
			case MyPlayerHandModule.CardUsage.Hand:
				return originalHand.localScale;
			case MyPlayerHandModule.CardUsage.Dummy:
			case MyPlayerHandModule.CardUsage.Detail:
				return originalDetail.localScale;
			default:
				throw new ArgumentOutOfRangeException(nameof(usage), usage, null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static HandCardPool()
		{
			CARD_HAND_PREFAB = "Prefabs/UI/Card/CARD_Hand";
			CARD_HAND_RT_PREFAB = "Prefabs/UI/Card/CARD_Hand_RT";
			CARD_DETAIL_PREFAB = "Prefabs/UI/Card/CARD_Detail";
		}
	}
}
