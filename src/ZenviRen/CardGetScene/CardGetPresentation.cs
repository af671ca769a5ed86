/*
 * Plays a one-card acquisition presentation driven by a timeline. Setup must come first: it stores
 * the card name, configures the character image and mask sprites, and registers the timeline's
 * actions. StartPresentation then re-enables the object, renders the card through a coroutine and
 * plays the timeline. Timeline messages tween bloom fields and material floats, reveal the detail
 * card, or fade to black and end the presentation. SafeEnd turns the shared isSetup and IsPlaying
 * flags into exactly one completed or interrupted message.
 */
using System;
using System.Collections;
using static ZenviRen.UI.MVUIMessage;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Sound;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.CardGetScene
{
	using static ZenviRen.Data.DB;
	public partial class CardGetPresentation : MonoBehaviour
	{
		public bool IsPlaying { get; private set; } = false;

		private void Awake()
		{
			GameSystem.RegisterObject(this);
			Init();
		}

		private void OnDestroy()
		{
			GameSystem.UnregisterObject(this);
			// If destruction comes through EndPresentation, SafeEnd(true) has already cleared
			// IsPlaying, and StartPresentation cleared isSetup, so this second call dispatches
			// nothing.
			SafeEnd(false);
		}

		public void StartPresentation()
		{
			// Clearing the flag hands end reporting over to IsPlaying, so a later interruption
			// sends one message instead of two.
			isSetup = false;

			Reset();
			// Uses the cardName stored by Setup, so Setup must run before this.
			Chore.Execute(SetCardChore, cardName);
			mainTimeline.Play();

			IsPlaying = true;
		}

		public void Setup(string cardName)
		{
			isSetup = true;

			this.cardName = cardName;

			SetCharacter(cardName);
			// The timeline invokes these by key, and the duration argument is ignored.
			mainTimeline.ActionPool["DisableInputBlock"] = duration =>
			{
				if (inputBlock != null)
				{
					inputBlock.SetActive(false);
				}
			};

			mainTimeline.ActionPool["PauseTimeline"] = duration =>
			{
				if (mainTimeline.IsPlaying)
					mainTimeline.Pause();
			};
		}

		private void Init()
		{
			var parent = gameObject.FindChildByName<Transform>("DetailCardAnchor");
			GameObject origin;

			#region Card Setting
			origin = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail");
			if (card != null)
			{
				card.SetActive(false);
				Destroy(card);
			}
			// Any previous card is destroyed first, so only one detail card sits under
			// DetailCardAnchor, as its first sibling.
			card = Instantiate(origin, parent.transform);
			card.transform.localPosition = Vector3.zero;
			card.SetLayer("No PostEffect Layer");
			card.transform.SetAsFirstSibling();
			#endregion
			
			inputBlock.SetActive(true);
			transition.gameObject.SetActive(false);
			// Stays hidden until Reset reactivates it in StartPresentation.
			gameObject.SetActive(false);
		}

		private void Reset()
		{
			gameObject.SetActive(true);
			mainTimeline.Reset();
		}

		private void EndPresentation()
		{
			new GyroscopeDetailCard.Close().Dispatch();
			gameObject.SetActive(false);
			SafeEnd(true);
			Destroy(gameObject);
		}

		// 작업 도중에 클라이언트가 종료되었을 때 이벤트를 발생시키기 위한 코드
		private void SafeEnd(bool success)
        {
			// Setup이 되어있으면 강제로 셋업을 풀어준다
			if (isSetup)
			{
				// A successful end with setup still pending sends nothing here.
				if (!success)
				{
					// 강제로 셋업을 풀 때는 인터럽트를 발생시킴
					isSetup = false;
					new CardGetPresentationHelper.PresentationInterrupted().Dispatch();
				}
			}
			// Fires once, because IsPlaying is cleared before the dispatch.
			if (IsPlaying)
			{
				IsPlaying = false;
				if (success)
					new CardGetPresentationHelper.PresentationCompleted().Dispatch();
				else
					new CardGetPresentationHelper.PresentationInterrupted().Dispatch();
			}
        }
		#region Message Listening
		[Handler("OffCardGet")]
		private void OffCardGet(AssistUp msg)
		{
			SoundModule.ReturnToMenuPlaylist(true);
			transition.gameObject.SetActive(true);
			transition.color = new Color(0, 0, 0, 0);
			// Fades the transition overlay from transparent to opaque black over 0.5 seconds, then
			// ends and destroys the presentation.
			transition.DOColor(new Color(0, 0, 0, 1), 0.5f).OnComplete(() =>
			{
				EndPresentation();
			});
		}

		[Handler("ShowDetailCard")]
		private void HaveToBind(OnGraphStartMessage msg)
		{
			card.SetActive(true);
			characterImage.SetActive(false);
			new GyroscopeDetailCard.Open(card).Dispatch();
		}

		[Handler("FxPro")]
		private void ChangeFxProProperty(OnGraphStartMessage msg)
		{
			var dictionary = msg.Dictionary;
			float duration = msg.Duration;
			var name = dictionary["Name"];
			float start = dictionary.Get<float>("Start");
			float end = dictionary.Get<float>("End");
			var property = dictionary["Property"];
			// 공백 제거
			property = property.Replace(" ", string.Empty);

			var fxPro = GetFxPro(name);
			if (fxPro == null)
				return;
			var type = fxPro.BloomParams.GetType();
			var field = type.GetField(property);
			MakeToTween(start, end, duration, (value) =>
			{
				// The float is written into BloomParams through reflection.
				field.SetValue(fxPro.BloomParams, value);
			});
		}

		[Handler("ControlMaterial")]
		private void ControlMaterial(OnGraphStartMessage msg)
		{
			var property = msg.Dictionary["Property"];
			if (property.IsNullOrEmpty())
			{
				Debug.LogError($"Property값을 찾을 수 없습니다.");
				return;
			}
			ChangeMaterialValue(msg.Dictionary, msg.Duration, property);
		}
		#endregion

		private void SetCharacter(string cardName)
		{
			var data = CardDataRepository.FindCardViewData(cardName, CardViewType.Detail);
			characterOffset = new Vector2(data.CharacterOffsetX, data.CharacterOffsetY);
			characterScale = new Vector2(data.CharacterScaleX, data.CharacterScaleY);
			characterSprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
			Vector2? overrideWidthHeight = default;
			var cardData = CardDataRepository.GetCardData(cardName);

			if (cardData.cardType == CardType.EventCard)
			{
				// Event cards use a fixed 738 by 1024 size instead of height-based resizing.
				overrideWidthHeight = new Vector2(738f, 1024f);
			}
			SetSprite(characterImage, overrideWidthHeight: overrideWidthHeight);

			// One copy of mask1's material is shared by all three masks, so a material tween
			// affects them together without touching the original material.
			var material = new Material(characterMask1.material);
			SetSprite(characterMask1, material, overrideWidthHeight: overrideWidthHeight);
       
			SetSprite(characterMask2, material, overrideWidthHeight: overrideWidthHeight);
			SetSprite(characterMask3, material, overrideWidthHeight: overrideWidthHeight);
		}

		private void SetSprite(UnityEngine.UI.Image image, Material material = null, Vector2? overrideWidthHeight = default)
		{
			image.sprite = characterSprite;

			if (!overrideWidthHeight.HasValue)
				image.ResizeImageWithHeight(MagicNumbers.CARDIMAGE_HEIGHT);
			else
            {
				// With both anchors at the same point, sizeDelta becomes the absolute width and
				// height.
				image.rectTransform.anchorMax = image.rectTransform.anchorMin;
				image.rectTransform.sizeDelta = overrideWidthHeight.Value;
				image.SetAllDirty();
			}

			image.rectTransform.localPosition = characterOffset;
			image.rectTransform.localScale = characterScale;
			// null check
			if (material != null)
			{
				image.material = material;
			}
		}

		private IEnumerator SetCardChore(string cardName)
		{
			card.SetActive(true);
			var cardViewComponent = card.GetComponent<CardView>();
			var cardData = CardDataRepository.GetCardData(cardName);
			cardViewComponent.Set(cardData, 1, 0);

			// Waits one frame so the CardView can finish updating before the event card is
			// rendered.
			yield return WaitFor.Update();

			switch (cardData.cardType)
			{
				// 캐릭터 카드가 아닐 때 이미지가 변하도록 수정
				case CardType.MeleeCharacterCard:
				case CardType.RangeCharacterCard:
				case CardType.LeaderCard:
					break;

				case CardType.EventCard:
					// The card is rendered at 520 by 720 into a temporary texture, which then
					// replaces the character image through its material.
					var renderTexture = RenderTexture.GetTemporary(520, 720, 0, RenderTextureFormat.ARGB32);
					GraphicRenderTextureHelper.RenderGraphicNow(renderTexture, card.transform as RectTransform, Color.clear);
					characterImage.sprite = null;
					characterImage.material.mainTexture = renderTexture;
					break;
				default:
					break;
			}

			// detail 이미지
			card.SetActive(false);
			yield break;
		}

		private Tween MakeToTween(float start, float end, float duration, Action<float> action)
		{
			// The getter and setter share this captured local, so the tween always reads the last
			// value it wrote.
			var value = start;
			var tweener = DOTween.To(() => value, (t) =>
			{
				value = t;
				action(value);
			}, end, duration);
			return tweener;
		}

		private FxPro GetFxPro(string objectName)
		{
			// 없으면 찾기
			if (fxProCamera == null || fxProCamera.name != objectName)
			{
				fxProCamera = GameObject.Find(objectName);
				// find를 했는데도 null 이면 문제가 있는 거임
				if (fxProCamera == null)
				{
					Debug.LogError($"{objectName} 을 찾을 수 없습니다.");
					return null;
				}
				fxProInstance = fxProCamera.GetComponent<FxPro>();
				if (fxProInstance == null)
				{
					Debug.LogError($"{objectName}에 FxPro가 없습니다.");
					return null;
				}
			}
			return fxProInstance;
		}

		private void ChangeMaterialValue(SerializableDictionary dictionary, float duration, string propertyName)
		{
			var name = dictionary["Name"];
			float start = dictionary.Get<float>("Start");
			float end = dictionary.Get<float>("End");
			var obj = gameObject.FindChildByName<UnityEngine.UI.MaskableGraphic>(name);
			if (obj == null)
			{
				Debug.LogError($"{name} 을 찾을 수 없습니다.");
				return;
			}
			var tween = MakeToTween(start, end, duration, (value) =>
			{
				obj.materialForRendering.SetFloat(propertyName, value);
			});
			tween.OnComplete(() =>
			{
				// If the graphic is inactive when the tween finishes, the property is restored to
				// its start value.
				if (!obj.IsActive())
					obj.materialForRendering.SetFloat(propertyName, start);
			});
			// The tween is added to Presentation.Holder, unlike the bloom tweens.
			Presentation.Holder.Add(tween);
		}
	}
}
