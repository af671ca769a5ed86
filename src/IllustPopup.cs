/*
 * Shows a card illustration in a popup and animates it in and out. ShowCall messages and
 * detail-view clicks both go through Set, which fits the illustration to the popup height,
 * recenters it and resets the overlay and toggle, and on first open starts the fade and
 * character-scale chores. Dragging the background moves the illustration and hides the overlay,
 * and releasing eases it back to center. The toggle switches between fitting by height and fitting
 * by width. Closing clears isShow before restarting the same two chores, because both read isShow
 * to pick their direction.
 */
using System.Collections;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen;
using ZenviRen.UI;

/// <summary>
/// 일러스트 팝업창
/// </summary>
public class IllustPopup : MVUIPartBehaviour
{
    /// <summary>
    /// 표시 요청
    /// </summary>
    public class ShowCall : MessageBase
    {
        /// <summary>
        /// Set uses this card's CardData and CardDetailViewData, and throws if either is null.
        /// </summary>
        public Card Card;
    }

    /// <summary>
    /// 닫힘됨
    /// </summary>
    public class Closed : MessageBase
    {

    }

    /// <summary>
    /// These are resolved from paths relative to this object: canvasGroup covers the whole popup,
    /// and overlayGroup is the part hidden while dragging.
    /// </summary>
    [SceneObject("./")]
    private CanvasGroup canvasGroup = null;
    [SceneObject("./CARD_Illust")]
    private CardViewIllustLayout illustView = null;
    [SceneObject("./OverlayGroup")]
    private CanvasGroup overlayGroup = null;
    [SceneObject("./ViewModeToggle")]
    private Toggle viewModeToggle = null;

    [Tooltip("일러스트 캐릭터을 스케일업하기위한 타겟, null이 아니면 사용한다.")]
    [SerializeField] private CardViewLayout targetView = null;

    /// <summary>
    /// Each chore wraps one coroutine method below. Each is created once in Awake, then restarted
    /// with Reset followed by Execute, or stopped with Cancel.
    /// </summary>
    private Chore returnPositionChore;
    private Chore viewModeSwitchChore;
    private Chore fadeChore;
    private Chore characterScaleChore;

    /// <summary>
    /// isShow is the target state that FadeChore and CharacterScaleChore read, and Set checks it so
    /// an already open popup skips the open animation.
    /// </summary>
    private bool isShow;
    private bool isDragging;
    private bool visibleOverlay;
    /// <summary>
    /// Holds the SmoothDamp state that Update carries from frame to frame.
    /// </summary>
    private float overlayFadeVelocity;

    //================================================================================
    // MonoBehaviour 메서드
    //================================================================================
    protected override void Awake()
    {
        base.Awake();

        returnPositionChore = Chore.Create(ReturnPositionChore);
        viewModeSwitchChore = Chore.Create(ViewModeSwitchChore);
        fadeChore = Chore.Create(FadeChore);
        characterScaleChore = Chore.Create(CharacterScaleChore);
        visibleOverlay = true;
        viewModeToggle.isOn = false;

        // The popup starts hidden at scale 0.85, the same scale FadeChore uses when closed, so
        // opening grows it from 0.85 to 1.
        this.canvasGroup.alpha = 0.0f;
        this.canvasGroup.interactable = false;
        this.canvasGroup.SetActive(false);

        this.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
    }

    [UnityHandler]
    private void Update()
    {
        float value = this.overlayGroup.alpha;
        // The overlay aims for full alpha only while it is enabled and no drag is in progress.
        float target = (this.visibleOverlay && this.isDragging == false) ? 1.0f : 0.0f;
        float velocity = Mathf.SmoothDamp(value, target, ref this.overlayFadeVelocity, 0.025f);
        // The local named velocity holds the damped alpha, and writes stop once it is
        // approximately the target.
        if (Mathf.Approximately(target, velocity) == false)
        {
            // Overlay 페이드 연출
            this.overlayGroup.alpha = velocity;
        }
    }

    //================================================================================
    // Handler 메서드
    //================================================================================

    [Handler]
    private void Handler(ShowCall msg)
    {
        // In this path the view data comes from the card itself.
        Set(msg.Card.CardData, msg.Card.CardDetailViewData);
    }

    [Handler]
    private void Handler(CardViewDetailLayout.Clicked msg)
    {
        // In this path the view data is looked up by the card data's name, and a null result makes
        // Set throw.
        Set(msg.CardData, CardDataRepository.FindCardIllustViewData(msg.CardData.name));
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistDown msg)
    {
        // Pressing cancels the return animation so that a new drag starts from the current
        // position.
        this.returnPositionChore.Cancel();
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistDrag msg)
    {
        this.isDragging = true;
        // The drag delta is added directly to the local position.
        this.illustView.transform.localPosition += (Vector3)msg.Delta;
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistUp msg)
    {
        this.isDragging = false;

        // A return that is already running keeps going from the start point it captured.
        if (this.returnPositionChore.IsExecuting == false)
        {
            this.returnPositionChore.Execute();
        }
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistClick msg)
    {
        // isShow is cleared before the chores run, because both of them read it.
        this.isShow = false;
        this.fadeChore.Reset();
        this.fadeChore.Execute();

        this.characterScaleChore.Reset();
        this.characterScaleChore.Execute();
    }

    [Handler("ViewModeToggle", Local = true)]
    private void Handler_ViewModeToggle(MVUIMessage.AssistClick msg)
    {
        // Reset followed by Execute restarts the switch even if it is midway through.
        this.viewModeSwitchChore.Reset();
        this.viewModeSwitchChore.Execute();
    }

    [Handler("CloseButton", Local = true)]
    private void Handler_CloseButton(MVUIMessage.AssistClick msg)
    {
        this.isShow = false;
        this.fadeChore.Reset();
        this.fadeChore.Execute();

        this.characterScaleChore.Reset();
        this.characterScaleChore.Execute();
    }

    private void Set(CardData cardData, CardViewData viewData)
    {
        if (cardData == null || viewData == null)
        {
            throw new System.ArgumentException();
        }

        this.illustView.Set(cardData);

        var parent = (RectTransform)this.transform;
        var illustRect = (RectTransform)this.illustView.transform;

        // This fits the illustration height to the popup height; for example, a popup 1080 tall
        // and an illustration 1920 tall give a scale of 0.5625.
        float scale = parent.rect.size.y / illustRect.rect.size.y;

        this.illustView.transform.localScale = new Vector3(scale, scale, 1.0f);
        this.illustView.transform.localPosition = Vector3.zero;

        // The overlay and the toggle go back to fit-height mode, which matches the scale set
        // above.
        this.visibleOverlay = true;
        this.viewModeToggle.isOn = false;

        // Any running return or mode switch is stopped so it cannot overwrite the new position and
        // scale.
        this.returnPositionChore.Cancel();
        this.viewModeSwitchChore.Cancel();

        // Showing another card while the popup is open only swaps the content, without replaying
        // the open animation.
        if (isShow == false)
        {
            this.isShow = true;
            this.fadeChore.Reset();
            this.fadeChore.Execute();

            this.characterScaleChore.Reset();
            this.characterScaleChore.Execute();
        }
    }

    //================================================================================
    // Chore 메서드
    //================================================================================

    private IEnumerator ReturnPositionChore()
    {
        Vector3 startPosition = this.illustView.transform.localPosition;
        // The illustration eases from its captured start position to the origin over 0.25 seconds
        // with cubic-out.
        TimeTracker timeTracker = TimeTracker.Create(0.25f, ClockType.DateTime);

        while (timeTracker.IsIntervalOver == false)
        {
            yield return WaitFor.Update();

            float rate = Easing.CubicOut(timeTracker.IntervalRate01);
            this.illustView.transform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, rate);
        }
    }

    private IEnumerator ViewModeSwitchChore()
    {
        // Waits one update before reading the toggle and the rect sizes.
        yield return WaitFor.Update();

        float parentRate, targetRate;
        RectTransform parent = (RectTransform)this.transform;
        RectTransform illustRect = (RectTransform)this.illustView.transform;

        // With the toggle on, the scale fits the width; with it off, it fits the height, the same
        // ratio Set uses.
        if (viewModeToggle.isOn)
        {
            parentRate = parent.rect.size.x / illustRect.rect.size.x;
        }
        else
        {
            parentRate = parent.rect.size.y / illustRect.rect.size.y;
        }

        targetRate = parentRate;
        Vector3 before = illustRect.localScale;
        Vector3 after = new Vector3(targetRate, targetRate, 1.0f);

        TimeTracker timeTracker = TimeTracker.Create(0.25f, ClockType.DateTime);

        while (timeTracker.IsIntervalOver == false)
        {
            yield return WaitFor.Update();

            float rate = Easing.CubicOut(timeTracker.IntervalRate01);
            illustRect.localScale = Vector3.Lerp(before, after, rate);
        }
    }

    private IEnumerator FadeChore()
    {
        float before = this.canvasGroup.alpha;
        float after = this.isShow ? 1.0f : 0.0f;
        float motionScale = this.isShow ? 1.0f : 0.85f;
        Vector3 beforeScale = this.transform.localScale;
        Vector3 afterScale = new Vector3(motionScale, motionScale, 1.0f);
        // The duration scales with the remaining alpha distance; for example, closing from alpha
        // 0.6 takes 0.15 seconds, and an alpha already at the target gives zero duration.
        float showRate = Mathf.Abs(after - before);

        TimeTracker timeTracker = TimeTracker.Create(0.25f * showRate, ClockType.DateTime);

        // Interactability changes at the start, so closing blocks input right away.
        this.canvasGroup.interactable = this.isShow;

        if (this.isShow == true)
        {
            // The group is activated before fading in and deactivated only after fading out.
            this.canvasGroup.SetActive(true);
        }

        while (timeTracker.IsIntervalOver == false)
        {
            yield return WaitFor.Update();

            // Opening eases out and closing eases in.
            float rate = this.isShow
                ? Easing.CubicOut(timeTracker.IntervalRate01)
                : Easing.CubicIn(timeTracker.IntervalRate01);
            this.canvasGroup.alpha = Mathf.Lerp(before, after, rate);
            this.transform.localScale = Vector3.Lerp(beforeScale, afterScale, rate);
        }

        if (this.isShow == false)
        {
            this.canvasGroup.SetActive(false);
        }
    }

    private IEnumerator CharacterScaleChore()
    {
        // Without a targetView there is nothing to move between, so no animation runs.
        if (targetView == null)
        {
            yield break;
        }

        Transform selfTransform;

        Vector3 startIllustPosition;
        // Both views must have a child named "Character", and its world positions are the ones
        // being interpolated.
        selfTransform = illustView.transform.FindChildByName<Transform>("Character");
        Vector3 startIllustScale;
        startIllustScale = illustView.transform.localScale;
        Vector3 startTargetPosition;
        startTargetPosition = targetView.transform.FindChildByName<Transform>("Character").position;
        // The illustration character's resting position is world x and y of zero, keeping its
        // current z.
        startIllustPosition = new Vector3(0, 0, selfTransform.position.z);

        Vector2 startTargetOffset;
        Vector2 startSelfOffset;
        startTargetOffset = targetView.CharacterOffset;
        startSelfOffset = illustView.CharacterOffset;
        Vector2 startTargetScale;
        startTargetScale = targetView.CharacterScale;
        Vector2 startSelfScale;
        startSelfScale = illustView.CharacterScale;


        // The loops below index these target lists up to illustView.FxCount, so targetView needs
        // at least as many fx as illustView.
        List<Vector3> startTargetFxPosition = new List<Vector3>();
        List<Vector2> startTargetFxOffset = new List<Vector2>();
        List<Vector2> startTargetFxScale = new List<Vector2>();

        for (int i = 0; i < targetView.FxCount; i++)
        {
            startTargetFxPosition.Add(targetView.GetFx(i).transform.position);
            startTargetFxOffset.Add(targetView.GetFx(i).Offset);
            startTargetFxScale.Add(targetView.GetFx(i).Scale);
        }

        List<Vector3> startSelfFxPosition = new List<Vector3>();
        List<Vector2> startSelfFxOffset = new List<Vector2>();
        List<Vector2> startSelfFxScale = new List<Vector2>();

        for (int i = 0; i < illustView.FxCount; i++)
        {
            // Each fx of the illustration rests at world x and y of zero, keeping its own z.
            startSelfFxPosition.Add(new Vector3(0, 0, illustView.GetFx(i).transform.position.z));
            startSelfFxOffset.Add(illustView.GetFx(i).Offset);
            startSelfFxScale.Add(illustView.GetFx(i).Scale);
        }

        TimeTracker timeTracker = TimeTracker.Create(0.25f, ClockType.DateTime);
        float rate;
        while (timeTracker.IsIntervalOver == false)
        {
            yield return WaitFor.Update();

            rate = Easing.CubicOut(timeTracker.IntervalRate01);

            // On opening, the character and fx move from targetView's values to the illustration's
            // own values, and continue skips the closing branch; the scale is left as Set applied
            // it.
            if (isShow)
            {
                selfTransform.position = Vector3.Lerp(startTargetPosition, startIllustPosition, rate);
                illustView.CharacterOffset = Vector2.Lerp(startTargetOffset, startSelfOffset, rate);
                illustView.CharacterScale = Vector2.Lerp(startTargetScale, startSelfScale, rate);
                for (int i = 0; i < illustView.FxCount; i++)
                {
                    illustView.GetFx(i).transform.position = Vector3.Lerp(startTargetFxPosition[i], startSelfFxPosition[i], rate);
                    illustView.GetFx(i).Offset = Vector2.Lerp(startTargetFxOffset[i], startSelfFxOffset[i], rate);
                    illustView.GetFx(i).Scale = Vector2.Lerp(startTargetFxScale[i], startSelfFxScale[i], rate);
                }
                continue;
            }
            // On closing, the motion runs in reverse and the illustration scale also returns to
            // one, so it lines up with targetView.
            selfTransform.position = Vector3.Lerp(startIllustPosition, startTargetPosition, rate);

            illustView.transform.localScale = Vector3.Lerp(startIllustScale, Vector3.one, rate);
            illustView.CharacterOffset = Vector2.Lerp(startSelfOffset, startTargetOffset, rate);
            illustView.CharacterScale = Vector2.Lerp(startSelfScale, startTargetScale, rate);
            for (int i = 0; i < illustView.FxCount; i++)
            {
                illustView.GetFx(i).transform.position = Vector3.Lerp(startSelfFxPosition[i], startTargetFxPosition[i], rate);
                illustView.GetFx(i).Offset = Vector2.Lerp(startSelfFxOffset[i], startTargetFxOffset[i], rate);
                illustView.GetFx(i).Scale = Vector2.Lerp(startSelfFxScale[i], startTargetFxScale[i], rate);
            }
        }
    }
}
