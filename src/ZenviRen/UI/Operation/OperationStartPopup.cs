/*
 * Drives the pre-operation popup. OnInitPopup clears and rebuilds the stage number, enemy leader
 * image, current deck cards and three reward items from an InitPopupCall, then calls ShowPopup,
 * which slides the window, deck list and reward list in from offset positions. OnHidePopup plays
 * the reverse slides, deactivates every panel at the end, disables the buttons and plays a cancel
 * sound. Awake hides all panels up front so nothing appears until a show runs, and both animations
 * are sequences added to ActiveTweenPool under this component's hash code.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using ZenviRen.UI;
using IxmeZa;
using DG.Tweening;
using Melvezo;
using EvtaRel;
using static ZenviRen.Data.DB;
using Sirenix.OdinInspector;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;

namespace ZenviRen.UI.Operation
{
    class OperationStartPopup : MVUIPartBehaviour
    {
		[SerializeField] private GameObject backGround;
		/// <summary>
		/// Card prefab, passed by ref to BundleResources.LoadIfNull together with a resource path
		/// each time a card is instantiated.
		/// </summary>
		[SerializeField] private GameObject csPrefab;
		[SerializeField] private GameObject deckListGroup;
		/// <summary>
		/// Templates cloned into rewardListGroup on every initialisation; the clones are activated
		/// explicitly after instantiation.
		/// </summary>
		[SerializeField] private GameObject rewardExp;
		[SerializeField] private GameObject rewardGold;
		[SerializeField] private GameObject rewardListGroup;
		[SerializeField] private GameObject rewardPoint;
		[SerializeField] private GameObject window;
		[FoldoutGroup("Object Link"), Indent(1), SerializeField, TitleAttribute("Info")]
		Text numberText;
		[FoldoutGroup("Object Link"), Indent(1), SerializeField]
		Image enemyLeaderImage;

		[FoldoutGroup("Object Link"), Indent(1), SerializeField, TitleAttribute("Button")]
		public Button confirmButton;
		[FoldoutGroup("Object Link"), Indent(1), SerializeField]
		public Button closeButton;

		//--------Publish Methods
		public class InitPopupCall : MessageBase
		{
			/// <summary>
			/// Shown padded to at least two digits, so 7 becomes "07" while 123 stays "123".
			/// </summary>
			public int StageNum { get; set; }
			/// <summary>
			/// Card asset name looked up in the "character" bundle; if no sprite is found, the
			/// leader image is hidden instead.
			/// </summary>
			public string Leader { get; set; }
			public int RewardGold { get; set; }
			public int RewardExp { get; set; }
		}

		public class HidePopupCall: MessageBase
		{

		}

        protected override void Awake()
        {
            base.Awake();

            window.SetActive(false);
            backGround.SetActive(false);
            deckListGroup.SetActive(false);
            rewardListGroup.SetActive(false);
            // Keeps the layout group enabled so the card instances added later are arranged side
            // by side.
            deckListGroup.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }

		//--------Private Methods
		void ShowPopup()
        {
			//----do show anim
			var sequence = DOTween.Sequence();

			// The start offsets are applied when the sequence runs: 300 above, 500 right and 500
			// left of the zero targets the slides below move to.
			sequence.AppendCallbackFix(() =>
			{
				window.transform.localPosition = new Vector3(0f, 300f, 0f);
				deckListGroup.transform.localPosition = new Vector3(500f, -35f, 0f);
				rewardListGroup.transform.localPosition = new Vector3(-500f, -28f, 0f);
			});
			// The panels stay inactive for 0.2 seconds before being switched on.
			sequence.AppendIntervalFix(0.2f);
			sequence.AppendCallbackFix(() =>
			{
				this.SetActive(true);
				window.SetActive(true);
				backGround.SetActive(true);
				deckListGroup.SetActive(true);
				rewardListGroup.SetActive(true);
			});
			// Append followed by two Joins makes all three slides start together and run for 0.3
			// seconds.
			sequence.Append(
				window.transform.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutExpo)
			);
			sequence.Join(
				deckListGroup.transform.DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutExpo)
			);
			sequence.Join(
				rewardListGroup.transform.DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutExpo)
			);

			sequence.Play();
			ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);

			// The buttons are enabled immediately, not when the slide-in finishes.
			confirmButton.enabled = true;
			closeButton.enabled = true;
		}

		[Melvezo.Handler]
		void OnInitPopup(InitPopupCall msg)
		{
			// The count is read once before the loop; DestroyImmediate removes the child at once,
			// so index 0 is always the next one, and three children take three passes.
			for(int i = 0, cnt = rewardListGroup.transform.childCount; i < cnt; i++ )
			{
				DestroyImmediate(rewardListGroup.transform.GetChild(0).gameObject);
			}

			{//----Show StageNum
				var stageText = FontManager.CheckDefaultFont(numberText);
				stageText.text = msg.StageNum.ToString().PadLeft(2, '0');
			}

			{//----Show Leader
				Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.Leader, "character");
				if (sprite)
				{
					enemyLeaderImage.sprite = sprite;
					enemyLeaderImage.SetActive(true);
				}
				else
				{
					enemyLeaderImage.SetActive(false);
				}
			}
		
			{//----Show Cards
				//----Initialize
				for (int i = deckListGroup.transform.childCount, y = 0; y < i; ++y)
				{
					// Same clearing pattern as the reward list, so cards from a previous
					// initialisation never pile up.
					DestroyImmediate(deckListGroup.transform.GetChild(0).gameObject);
				}

				//----
				var deckModule = GameSystem.FindModule<DeckModule>();
				// Only the currently selected deck is shown, with one card instance per CardInfo.
				int curDeckIndex = deckModule.CurrentDeckIndex;
				DeckInfo deckInfo = deckModule.GetDeckInfoByIndex(curDeckIndex);
				foreach (CardInfo cardInfo in deckInfo.Cards)
				{
					GameObject cardObj_sub = Instantiate(BundleResources.LoadIfNull<GameObject>(ref csPrefab, "Prefabs/UI/Card/CARD_Hand"), deckListGroup.transform);
					cardObj_sub.name = "CardSprite";
					// Top-left pivot and 0.6 scale make the cards line up compactly inside the
					// layout group.
					cardObj_sub.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
					cardObj_sub.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

					CardView cardView_sub = cardObj_sub.GetComponent<CardView>();

					var cardData = CardDataRepository.GetCardData(cardInfo.CardName);
					cardView_sub.Set(cardData, cardInfo.Level, 0);
				}
			}


			{//----Show Rewards	
				//----Acquaire CP
				GameObject rewardItem = Instantiate(rewardExp, rewardListGroup.transform);
				rewardItem.SetActive(true);

				var rewardItem_Text = rewardItem.transform.FindChildByName<Text>("Text");
				rewardItem_Text = FontManager.CheckDefaultFont(rewardItem_Text);
				// For example, a RewardExp of 150 is shown as "150EXP".
				rewardItem_Text.text = string.Format("{0}EXP", msg.RewardExp.ToString());
				
				// Each reward item sits at local y -20 and is reparented to the same group it was
				// instantiated under.
				rewardItem.transform.localPosition = new Vector3(0f, -20f, 0f);
				rewardItem.transform.SetParent(rewardListGroup.transform);


				//----Player Gold
				GameObject rewardItem2 = Instantiate(rewardGold, rewardListGroup.transform);
				rewardItem2.SetActive(true);

				var r1_T_text = rewardItem2.transform.FindChildByName<Text>("Text");
				r1_T_text = FontManager.CheckDefaultFont(r1_T_text);
				r1_T_text.text = string.Format("{0}G", msg.RewardGold.ToString());

				rewardItem2.transform.localPosition = new Vector3(0f, -20f, 0f);
				rewardItem2.transform.SetParent(rewardListGroup.transform);


				//----Ranking Point
				GameObject rewardItem3 = Instantiate(rewardPoint, rewardListGroup.transform);
				rewardItem3.SetActive(true);

				var r2_T_text = rewardItem3.transform.FindChildByName<Text>("Text");
				r2_T_text = FontManager.CheckDefaultFont(r2_T_text);
				r2_T_text.text = string.Format("{0}PT", msg.RewardGold.ToString());

				rewardItem3.transform.localPosition = new Vector3(0f, -20f, 0f);
				rewardItem3.transform.SetParent(rewardListGroup.transform);
			}

			// The show animation starts only after all content has been rebuilt.
			ShowPopup();
		}

		[Melvezo.Handler]
		void OnHidePopup(HidePopupCall msg)
		{
			// Reverses ShowPopup in 0.2 seconds with InExpo, moving the panels back to the same
			// offsets the show starts from.
			var sequence = DOTween.Sequence();

			sequence.Append(
				window.transform.DOLocalMoveY(300f, 0.2f).SetEase(Ease.InExpo)
			);
			sequence.Join(
				deckListGroup.transform.DOLocalMoveX(500f, 0.2f).SetEase(Ease.InExpo)
			);
			sequence.Join(
				rewardListGroup.transform.DOLocalMoveX(-500f, 0.2f).SetEase(Ease.InExpo)
			);

			// Deactivation waits until the slides end, so the panels stay visible while moving
			// out.
			sequence.AppendCallbackFix(() =>
			{
				this.SetActive(false);
				window.SetActive(false);
				backGround.SetActive(false);
				deckListGroup.SetActive(false);
				rewardListGroup.SetActive(false);
			});

			sequence.Play();
            ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);

			// Disabled right away, so the buttons cannot be pressed during the exit animation.
			confirmButton.enabled = false;
			closeButton.enabled = false;

			ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Cancel, null);
		}
    }
}
