/*
 * Builds a reusable modal that shows either a plain description or a title with content, with an
 * optional confirm and cancel button, in one of two frame colours. Each Initialize overload picks
 * the frame and content layout by name, colours and fills the texts, then adds button and
 * background listeners that record in clickedCancel which side was chosen and call Close. Handlers
 * added to OnClose read clickedCancel to decide whether the confirm, cancel or background callback
 * runs, so the flag must be written before Close. Every overload ends by playing the popup sound
 * and deactivating the object.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using DG.Tweening;
using Melvezo;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class ConfirmCancelPopup : BasePopup
    {
        /// <summary>
        /// Colours chosen by SetTextColor: the _FGB fields apply for FrameColor.GrayBlue and the
        /// _FR fields for FrameColor.Red.
        /// </summary>
        [SerializeField] private Color contentColor_FGB;
        [SerializeField] private Color contentColor_FR;
        [SerializeField] private Color descriptionColor_FGB;
        [SerializeField] private Color descriptionColor_FR;
        [SerializeField] private Color titleColor_FGB;
        [SerializeField] private Color titleColor_FR;
        // 팝업 프레임
        [SceneObject("./Frame")]
        StatusSelector frameSelector = null;
        [SceneObject("./Contents")]
        StatusSelector contentsSelector = null;
        // 백그라운드 트리거
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger = null;

        // 제목 텍스트
        [SceneObject("./TitleText")]
        Text titleText = null;
        // 내용 텍스트
        [SceneObject("./ContentText")]
        Text contentText = null;
        // 내용 미설명문구
        [SceneObject("./DescriptionText")]
        Text descriptionText = null;

        // 내용 확인 버튼
        [SceneObject("./ConfirmButton")]
        Button confirmButton = null;
        [SceneObject("./ConfirmButton/Text")]
        Text confirmText = null;
        [SceneObject("./ConfirmButton/TextDisable")]
        Text confirmDisableText = null;

        [SceneObject("./CancelButton")]
        Button cancelButton = null;
        [SceneObject("./CancelButton/Text")]
        Text cancelText = null;
        [SceneObject("./CancelButton/TextDisable")]
        Text cancelDisableText = null;

        // 팝업을 열어 둔 상태
        bool opened = false;
        // 팝업을 닫을 때 취소했는 지 여부
        bool clickedCancel = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfirmCancelPopup()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            // opened is set when the popup opens and cleared on close, but only if it was set.
            this.OnOpen += () => opened = true;
            this.OnClose += () =>
            {
                if (!opened) return;

                opened = false;
            };
        }

        #region 단순 정보

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string description, Action backgroundAction, FrameColor color = FrameColor.GrayBlue)
        {
            // Passes the enum name as a string, so FrameColor.Red passes "Red" to the frame
            // selector.
            frameSelector.Set(color.ToString());

            contentsSelector.Set("UnTitle");

            SetTextColor(color);
            // A background click leaves clickedCancel true, so the close handler added here runs
            // backgroundAction.
            SetBGTrigger(backgroundAction);
            SetUnTitleContent(description);

            // Both buttons are hidden, so the background trigger is the only input this overload
            // wires.
            confirmButton.SetActive(false);
            cancelButton.SetActive(false);

            SoundModule.PlayUISound(UISound.Popup, this.gameObject);

            gameObject.SetActive(false);
        }

        #endregion

        #region 단순 정보 및 Confirm Button

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string description, string confirmText, Action confirmAction, FrameColor color = FrameColor.GrayBlue)
        {
            frameSelector.Set(color.ToString());

            contentsSelector.Set("UnTitle");

            SetTextColor(color);
            // A background click and a confirm click both end in confirmAction. The background
            // sets clickedCancel true, so the background handler runs it. The confirm button sets
            // clickedCancel false, so the SetConfirm handler runs it and the background handler
            // skips.
            SetBGTrigger(confirmAction);
            SetUnTitleContent(description);
            SetConfirm(confirmText, confirmAction);

            cancelButton.SetActive(false);

            SoundModule.PlayUISound(UISound.Popup, this.gameObject);

            gameObject.SetActive(false);
        }

        #endregion

        #region 큰 제목 정보 및 Confirm Button

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string title, string content, string confirmText, Action confirmAction, FrameColor color = FrameColor.GrayBlue)
        {
            frameSelector.Set(color.ToString());

            contentsSelector.Set("Title");

            SetTextColor(color);
            SetBGTrigger(confirmAction);
            SetTitleContent(title, content);
            SetConfirm(confirmText, confirmAction);

            cancelButton.SetActive(false);

            SoundModule.PlayUISound(UISound.Popup, this.gameObject);

            gameObject.SetActive(false);
        }

        #endregion

        #region 단순 정보 및 Confirm Button, Cancel Button

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string description, string confirmText, string cancelText, Action confirmAction, Action cancelAction, FrameColor color = FrameColor.GrayBlue, bool useBackgroundClose = false)
        {
            frameSelector.Set(color.ToString());

            contentsSelector.Set("UnTitle");

            SetTextColor(color);

            // When false, the background gets no listeners from this class, so clicking it does
            // nothing here.
            if (useBackgroundClose)
            {
                // With a null action the background handler never calls anything. The click still
                // sets clickedCancel true and closes, so SetCancel's handler runs cancelAction and
                // the background acts as Cancel.
                SetBGTrigger();
            }

            SetUnTitleContent(description);
            SetConfirm(confirmText, confirmAction);
            SetCancel(cancelText, cancelAction);

            SoundModule.PlayUISound(UISound.Popup, this.gameObject);

            gameObject.SetActive(false);
        }

        #endregion

        #region 큰 제목 정보 및 Confirm Button, Cancel Button

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string title, string content, string confirmText, string cancelText, Action confirmAction, Action cancelAction, FrameColor color = FrameColor.GrayBlue, bool useBacgroundClose = false)
        {
            frameSelector.Set(color.ToString());

            contentsSelector.Set("Title");

            SetTextColor(color);

            if (useBacgroundClose)
            {
                // As in the description overload, a background click here behaves like the cancel
                // button.
                SetBGTrigger(null);
            }

            SetTitleContent(title, content);
            SetConfirm(confirmText, confirmAction);
            SetCancel(cancelText, cancelAction);

            SoundModule.PlayUISound(UISound.Popup, this.gameObject);

            gameObject.SetActive(false);
        }

        #endregion

        #region Merged Methods

        // 팝업 텍스트 색상 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetTextColor(FrameColor color)
        {
            // Only GrayBlue and Red are handled; any other FrameColor leaves the three text
            // colours as they were.
            switch (color)
            {
                case FrameColor.GrayBlue:
                    titleText.color = titleColor_FGB;
                    contentText.color = contentColor_FGB;
                    descriptionText.color = descriptionColor_FGB;
                    break;
                case FrameColor.Red:
                    titleText.color = titleColor_FR;
                    contentText.color = contentColor_FR;
                    descriptionText.color = descriptionColor_FR;
                    break;
            }
        }

        // 백그라운드 트리거 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetBGTrigger(Action backgroundAction = null)
        {
            // Runs on every close, but acts only when backgroundAction exists and the last click
            // recorded cancel; a confirm click sets clickedCancel false, so this handler is
            // skipped.
            OnClose += () =>
            {
                if (backgroundAction != null && clickedCancel)
                {
                    backgroundAction();
                }
            };

            // Listener order matters: the flag is set before Close, so the OnClose handlers see
            // the cancel choice.
            bgTrigger.AddListener(() => clickedCancel = true);
            bgTrigger.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject));
            bgTrigger.AddListener(Close);
        }

        // 내용 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetUnTitleContent(string description)
        {
            descriptionText.CheckDefaultFont().CheckDefaultFont().text = description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetTitleContent(string title, string content)
        {
            titleText.CheckDefaultFont().CheckDefaultFont().text = title;
            contentText.CheckDefaultFont().CheckDefaultFont().text = content;
        }

        // Confirm 버튼 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetConfirm(string confirmText, Action confirmAction)
        {
            this.confirmText.CheckDefaultFont().CheckDefaultFont().text = confirmText;
            confirmDisableText.CheckDefaultFont().CheckDefaultFont().text = confirmText;

            // Acts only when the last recorded choice was confirm. clickedCancel starts true, so
            // if OnClose fires before any button click, the cancel side runs instead.
            OnClose += () =>
            {
                if (clickedCancel)
                    return;

                if (confirmAction != null)
                    confirmAction();
            };

            // Sets the shared flag first so the OnClose handlers, which run when the popup closes,
            // take the confirm path.
            confirmButton.onClick.AddListener(() => clickedCancel = false);
            confirmButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject));

            confirmButton.onClick.AddListener(Close);
        }

        // Cancel 버튼 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetCancel(string cancelText, Action cancelAction)
        {
            this.cancelText.CheckDefaultFont().CheckDefaultFont().text = cancelText;
            cancelDisableText.CheckDefaultFont().CheckDefaultFont().text = cancelText;

            // Mirror of the confirm handler: runs cancelAction only while clickedCancel is true,
            // which the cancel button and the background trigger both set.
            OnClose += () =>
            {
                if (!clickedCancel)
                    return;

                if (cancelAction != null)
                    cancelAction();
            };

            cancelButton.onClick.AddListener(() => clickedCancel = true);
            cancelButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject));

            cancelButton.onClick.AddListener(Close);

            // Only this method shows the cancel button; the description-only and confirm-only
            // overloads hide it instead.
            cancelButton.SetActive(true);
        }

        #endregion
    }
}
