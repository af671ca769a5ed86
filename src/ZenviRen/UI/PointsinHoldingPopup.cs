/*
 * Popup that lists the player's gems and gold, each split into a purchased amount, a free amount
 * and their total. Awake wires both the background and the OK button so that either one closes the
 * popup and plays a click sound. Callers pass the four amounts to Initialize, which fills the
 * texts and then opens the popup.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class PointsinHoldingPopup : BasePopup
    {
        #region scene objects

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./Text_TotalGem")]
        Text totalGemText;
        [SceneObject("./Text_BuyGem")]
        Text buyGemText;
        [SceneObject("./Text_FreeGem")]
        Text freeGemText;
        [SceneObject("./Text_TotalGold")]
        Text totalGoldText;
        [SceneObject("./Text_BuyGold")]
        Text buyGoldText;
        [SceneObject("./Text_FreeGold")]
        Text freeGoldText;
        [SceneObject("./Button_OK")]
        Button confirmButton;

        #endregion

        #region life cycle

        public PointsinHoldingPopup()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // Tapping the background closes the popup in the same way as the OK button.
            this.bgTrigger.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Click, bgTrigger);
            });

            this.confirmButton.onClick.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Click, confirmButton);
            });
        }

        #endregion

        #region public

        public void Initialize(int cashGem, int freeGem, int cashGold, int freeGold)
        {
            // The totals are worked out here as purchased plus free; for example, 120 bought and
            // 30 free show 150.
            this.totalGemText.CheckDefaultFont().text = $"{cashGem + freeGem}";
            this.buyGemText.CheckDefaultFont().text = $"{cashGem}";
            this.freeGemText.CheckDefaultFont().text = $"{freeGem}";
            this.totalGoldText.CheckDefaultFont().text = $"{cashGold + freeGold}";
            this.buyGoldText.CheckDefaultFont().text = $"{cashGold}";
            this.freeGoldText.CheckDefaultFont().text = $"{freeGold}";

            // Open is called only after every text has been set, so the popup appears with the new
            // amounts already in place.
            this.Open();
        }

        #endregion
    }
}
