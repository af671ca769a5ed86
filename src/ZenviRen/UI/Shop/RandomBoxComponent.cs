/*
 * Holds the scene references for the random box screen and sets that screen's starting state,
 * which the box presentation classes then read and change. Awake registers the component with
 * GameSystem and hides the navigation buttons, the card counter and the upgrade, price and
 * currency widgets. It stores the camera's and canvas's starting local positions and sets up the
 * share button. OnDestroy removes the registration.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;


namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxComponent : MonoBehaviour
    {
        public Button ExitButton;
        public Image InterBlack;
        public Button OpenAllButton;
        public Image OverlayImage;
        public GameObject SpeechBubbleHolder;
        public GameObject ScreenButtonRaycastTarget;
        public Canvas UiCanvas;
        public Transform Contents;
        public Text GoldCountText;
        public Text ParticleCountText;
        public StatusSelector ParticleIconSelector;
        public MeterBase UpgradeGauge;
        public Text UpgradeGaugeText;
        public GameObject CaptureGroup;
        public Text CardCountText;
        public ZenviRen.CardLevelUpScene.ExpIndicator ExpIndicator;
        public Text GoldPriceText;
        public Vector3 InitialCameraPos;
        public Vector3 InitialCanvasPos;
        public Button LeftButton;
        public Camera MainCamera;
        public Canvas MainCanvas;
        public GameObject MoneyProfileGroup;
        public GameObject NonCaptureGroup;
        public StatusSelector ParticlePriceIconSelector;
        public Text ParticlePriceText;
        public Button RightButton;
        public Button ShareButton;
        public Button UpgradeButton;
        public StatusSelector UpgradeStatus;
        /// <summary>
        /// Runs before any presentation uses Root, so anything turned on later starts from this
        /// hidden state.
        /// </summary>
        void Awake()
        {
            GameSystem.RegisterObject(this, null);
            LeftButton.SetActive(false);
            RightButton.SetActive(false);
            CardCountText.SetActive(false);
            // Local positions are stored before anything moves the camera or canvas, so they can
            // serve as the resting positions.
            InitialCameraPos = MainCamera.transform.localPosition;
            InitialCanvasPos = MainCanvas.transform.localPosition;

            var shareButtonHelper = ShareButton.GetOrAddComponent<ShareButtonHelper>();
            // When sharing, the helper captures the screen with NonCaptureGroup and the share
            // button hidden and CaptureGroup shown, then passes the result to onComplete.
            shareButtonHelper.ImageFileForSharing = onComplete =>
            {
                shareButtonHelper.CaptureFileForSharing(new[] { NonCaptureGroup, ShareButton.gameObject }, new[] { CaptureGroup }, onComplete);
            };
            
            UpgradeStatus.gameObject.SetActive(false); // 카드인 경우에만 보여줘야해서 여기에서 끄는게 맞다
            UpgradeButton.gameObject.SetActive(false);
            GoldPriceText.gameObject.SetActive(false);
            ParticlePriceText.gameObject.SetActive(false);
            ParticlePriceIconSelector.gameObject.SetActive(false);
            MoneyProfileGroup.SetActive(false);

            ExpIndicator.SetActive(false);
        }


        /// <summary>
        /// Writes the counter as "current/total", so 3 of 10 cards reads "3/10".
        /// </summary>
        public void SetCardCountText(int current, int total)
        {
            var countLabel = CardCountText.CheckDefaultFont();
            countLabel.text = current + "/" + total;
        }


        private void OnDestroy()
        {
            // Pairs with the RegisterObject call in Awake.
            GameSystem.UnregisterObject(this);
        }
    }
}
