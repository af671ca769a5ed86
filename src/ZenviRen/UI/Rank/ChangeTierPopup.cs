/*
 * Announces a rank tier change with the new tier's icon and a tier-up or tier-down message, and
 * runs an optional callback when the player dismisses it. Awake registers Close and then the
 * callback on both the background and the confirm button, so closing happens before the callback
 * runs. Start hides the object, and Init opens and fills it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.UI.Rank
{
    /// <summary>
    /// 랭크의 티어가 이동시 보여줄 UI입니다.
    /// </summary>
    public class ChangeTierPopup: BasePopup
    {
        #region SceneObjects
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./DescriptionText")]
        private Text descriptionText;
        [SceneObject("./TierIcon_Large")]
        private TierIcon tierIcon;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;
        #endregion

        private Action onCompleteCallback;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(Close);
            confirmButton.onClick.AddListener(Close);
            // The lambdas read the field when clicked, so the callback given to the latest Init is
            // the one that runs, not whichever was set at registration.
            bgTrigger.AddListener(() => onCompleteCallback?.Invoke());
            confirmButton.onClick.AddListener(() => onCompleteCallback?.Invoke());
        }
        
        protected override void Start()
        {
            // Start deactivates the object, so it only becomes visible through Init's Open.
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Each call replaces the onComplete invoked by the background and the confirm button.
        /// </summary>
        public void Init(PVPTierData tier, bool isTierUp, Action onComplete = null)
        {
            Open();

            onCompleteCallback = onComplete;

            // When tier is null, the popup opens with its earlier icon and text, but the callback
            // has still been replaced.
            if (tier == null) return;

            tierIcon.SetTier(tier.Icon, isTierUp, isTierUp);

            string str = isTierUp ? "Text/Rank/Result/TierUp" : "Text/Rank/Result/TierDown";
            descriptionText.SetTextTranslator(str, tier.DisplayName);
        }
    }
}
