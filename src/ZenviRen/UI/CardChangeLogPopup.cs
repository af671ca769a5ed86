/*
 * Shows a popup comparing a card before and after a balance change at one level: cost, attack, HP
 * and description side by side, the signed difference for each stat, the player's particle count
 * for the card's rarity, and a button that leads on to decomposing copies. Initialize fills every
 * view and opens the popup, then a coroutine forces the card layout to rebuild over the next two
 * frames. The background and decompose listeners are registered in Awake. The decompose path sends
 * a Call_DecomposePopup message carrying the name saved by Initialize.
 */
using ZenviRen.Data;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Sound;
    using EvtaRel.Data;
    using EvtaRel.Duel;
    using Melvezo;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using MoneyModule = ZenviRen.MoneyModule;

    public class CardChangeLogPopup : BasePopup
    {
        /// <summary>
        /// Localized line whose format argument is the copy count passed to Initialize.
        /// </summary>
        [UnityEngine.SerializeField] private TextTranslator decomposableText;
        /// <summary>
        /// Hidden together with both description texts when the two descriptions come out
        /// identical.
        /// </summary>
        [UnityEngine.SerializeField] private UnityEngine.GameObject lineGroup;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./ParticleGroup")]
        private ZenviRen.UI.StateSelector.StateSelector_V3 particleGroup;
        [SceneObject("./Text_Particle")]
        private Text particleCounText;
        [SceneObject("./CardGroup")]
        private LayoutGroup layoutGroup;
        [SceneObject("./CARD_Detail_Before")]
        private GraphicRenderTexture beforeCard;
        [SceneObject("./CARD_Detail_After")]
        private CardView afterCard;
        [SceneObject("./BeforeBalance/Text_Cost")]
        private Text beforeCostText;
        [SceneObject("./BeforeBalance/Text_Atk")]
        private Text beforeAtkText;
        [SceneObject("./BeforeBalance/Text_Hp")]
        private Text beforeHpText;
        [SceneObject("./BeforeBalance/Text_Description")]
        private Text beforeDescText;
        [SceneObject("./AfterBalance/Text_Cost")]
        private Text afterCostText;
        [SceneObject("./AfterBalance/Text_Atk")]
        private Text afterAtkText;
        [SceneObject("./AfterBalance/Text_Hp")]
        private Text afterHpText;
        [SceneObject("./AfterBalance/Text_Description")]
        private Text afterDescText;
        [SceneObject("./AfterBalance/Text_DiffCost")]
        private Text diffCostText;
        [SceneObject("./AfterBalance/Text_DiffAtk")]
        private Text diffAtkText;
        [SceneObject("./AfterBalance/Text_DiffHp")]
        private Text diffHpText;
        [SceneObject("./Button_Decompose")]
        private Button decomposeButton;

        /// <summary>
        /// Name of the after-change card, set by Initialize and sent with Call_DecomposePopup; it
        /// is null until Initialize has run.
        /// </summary>
        private string cardName;

        protected override void Awake()
        {
            base.Awake();
            // The listeners are added once here rather than in Initialize, so reopening the popup
            // does not stack duplicate handlers.
            this.bgTrigger.AddListener(this.OnBgClick);
            this.decomposeButton.onClick.AddListener(this.OnDecomposeButtonClick);
        }

        /// <summary>
        /// Both cards are evaluated at the same level. count is the number of copies that can be
        /// decomposed; it also decides whether the decompose button is pressable.
        /// </summary>
        public void Initialize(CardData beforeCardData, CardData afterCardData, int level, int count)
        {
            // The currency key is the after card's rarity followed by "Particle", and the same key
            // selects the state shown by particleGroup.
            var particle = string.Concat(afterCardData.rarity, "Particle");

            var moneyQuery = new MoneyModule.GetMoneyQuery(particle);
            this.particleGroup.Set(particle);
            // If the query fails, the count shows 0.
            this.particleCounText.CheckDefaultFont().text = moneyQuery.Query() ? moneyQuery.Money.GetLocaleValue() : 0.ToString();

            this.decomposableText.SetStringFormatArgs(count);
            this.decomposableText.ApplyTranslate();

            // Attack and HP are scaled to the given level through the enhance table, and these
            // computed values are reused for the differences below, so the shown numbers and the
            // diffs agree.
            int beforeAtk = DuelCalculator.GetCharacterAttackByLevel(beforeCardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, beforeCardData.rarity, 0);
            int beforeHp = DuelCalculator.GetCharacterHpByLevel(beforeCardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, beforeCardData.rarity, 0);
            // The level-dependent trigger values become the format arguments of the description
            // key.
            List<string> beforeDescList = TriggerDataRepository.GetTriggerValueByLevel(beforeCardData, level);
            this.beforeCostText.CheckDefaultFont().text = beforeCardData.cost.ToString();
            this.beforeAtkText.CheckDefaultFont().text = beforeAtk.ToString();
            this.beforeHpText.CheckDefaultFont().text = beforeHp.ToString();
            this.beforeDescText.SetTextTranslator(beforeCardData.textKey, beforeDescList.ToArray());

            // Order matters: afterCard is first set to the before data, beforeCard.RenderNow() is
            // called while it shows that card, and only then is afterCard switched to the new
            // data.
            this.afterCard.Set(beforeCardData, level);
            this.beforeCard.RenderNow();
            this.afterCard.Set(afterCardData, level);

            int afterAtk = DuelCalculator.GetCharacterAttackByLevel(afterCardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, afterCardData.rarity, 0);
            int afterHp = DuelCalculator.GetCharacterHpByLevel(afterCardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, afterCardData.rarity, 0);

            List<string> afterDescList = TriggerDataRepository.GetTriggerValueByLevel(afterCardData, level);
            this.afterCostText.CheckDefaultFont().text = afterCardData.cost.ToString();
            this.afterAtkText.CheckDefaultFont().text = afterAtk.ToString();
            this.afterHpText.CheckDefaultFont().text = afterHp.ToString();
            this.afterDescText.SetTextTranslator(afterCardData.textKey, afterDescList.ToArray());

            // Example: cost 3 before and 5 after gives "+2"; 5 before and 3 after gives "-2"
            // through ToString. Equal costs clear the diff text and hide the parents of both cost
            // texts, so an unchanged stat drops out of the comparison.
            int diffCost = afterCardData.cost - beforeCardData.cost;
            if (diffCost > 0)
            {
                this.diffCostText.CheckDefaultFont().text = "+" + diffCost;
            }
            else if (diffCost < 0)
            {
                this.diffCostText.CheckDefaultFont().text = diffCost.ToString();
            }
            else
            {
                this.diffCostText.CheckDefaultFont().text = string.Empty;
                this.beforeCostText.transform.parent.SetActive(false);
                this.afterCostText.transform.parent.SetActive(false);
            }

            // This uses the level-scaled values, not the raw atk fields, so the diff shows the
            // change as it takes effect at this level.
            int diffAtk = afterAtk - beforeAtk;
            if (diffAtk > 0)
            {
                this.diffAtkText.CheckDefaultFont().text = "+" + diffAtk;
            }
            else if (diffAtk < 0)
            {
                this.diffAtkText.CheckDefaultFont().text = diffAtk.ToString();
            }
            else
            {
                this.diffAtkText.CheckDefaultFont().text = string.Empty;
                this.beforeAtkText.transform.parent.SetActive(false);
                this.afterAtkText.transform.parent.SetActive(false);
            }

            // The same three cases as for cost and attack, applied to level-scaled HP.
            int diffHp = afterHp - beforeHp;
            if (diffHp > 0)
            {
                this.diffHpText.CheckDefaultFont().text = "+" + diffHp;
            }
            else if (diffHp < 0)
            {
                this.diffHpText.CheckDefaultFont().text = diffHp.ToString();
            }
            else
            {
                this.diffHpText.CheckDefaultFont().text = string.Empty;
                this.beforeHpText.transform.parent.SetActive(false);
                this.afterHpText.transform.parent.SetActive(false);
            }

            // The comparison runs on the final text after translation and format arguments, so two
            // different keys that render the same string count as unchanged.
            bool isBeforeDescEqualsAfterDesc = this.beforeDescText.text.CompareTo(this.afterDescText.text) == 0;
            if (isBeforeDescEqualsAfterDesc)
            {
                this.beforeDescText.SetActive(false);
                this.afterDescText.SetActive(false);
                this.lineGroup.SetActive(false);
            }

            this.cardName = afterCardData.name;

            // With no copies the button stays visible but cannot be pressed.
            this.decomposeButton.interactable = count > 0;

            this.Open();
            this.StartCoroutine(this.InitializeLayoutGroup());
        }

        private IEnumerator InitializeLayoutGroup()
        {
            // 프레임 동기화 문제로 한 프레임 쉬어준다.
            yield return null;
            // Turning the LayoutGroup off and on again marks its layout for rebuild, so the card
            // group is re-arranged around the newly set contents.
            this.layoutGroup.enabled = false;
            this.layoutGroup.enabled = true;
            // GPU 바인딩 문제로 이부분도 한 프레임 쉬어줘야함
            yield return null;
            this.layoutGroup.enabled = false;
            this.layoutGroup.enabled = true;
        }

        private void OnBgClick()
        {
            this.Close();
            SoundModule.PlayUISound(UISound.Confirm, this.bgTrigger);
        }

        private void OnDecomposeButtonClick()
        {
            // The card name sent is the one Initialize stored from the after card.
            this.QuickClose();

            SoundModule.PlayUISound(UISound.Cancel, this.decomposeButton.gameObject);
            new Call_DecomposePopup()
            {
                CardName = this.cardName,
            }.Dispatch();
        }

        /// <summary>
        /// Message asking for the decompose popup for the named card; this class only sends it.
        /// </summary>
        public class Call_DecomposePopup : MessageBase
        {
            public string CardName;
        }
    }
}
