/*
 * Runs a full-screen card-opening presentation. Setup tallies the drawn card names and picks a
 * presentation controller by how many there are, and StartPresentation switches to the
 * presentation camera and plays the appear sequence. Input messages pass through
 * randomBoxEventFSM's Default, Pushed and Drag states, which forward presses, clicks and drags to
 * that controller. The controller's completion callback, the exit button and the open-all button
 * all reach EndPresentation, while OnDestroy calls SafeEnd directly. SafeEnd uses isSetup and
 * IsPlaying to choose between a completed message, an interrupted message or none.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using ZenviRen.UI;
using ZenviRen.UI.Shop;
using ZenviRen.Presentation;
using Random = UnityEngine.Random;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Melvezo;
using static MVUIInputModule;
using static RandomBoxPresentationHelper;
using ZenviRen.CommonTools;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MainMenu = ZenviRen.UI.MainMenu;

public partial class RandomBoxMainPresentation : MonoBehaviour
{
    /// <summary>
    /// True from StartPresentation until SafeEnd clears it, and EndPresentation reads it before
    /// that to decide whether to tear down.
    /// </summary>
    public bool IsPlaying { get; private set; }

    private void Awake()
    {
        GameSystem.RegisterObject(this, null);
        // Init ends by deactivating this object, so it stays hidden until StartPresentation.
        Init();
    }

    private void OnDestroy()
    {
        GameSystem.UnregisterObject(this, null);
        // With false, this reports an interruption if the presentation was set up but not started,
        // or is still playing, and does nothing otherwise.
        SafeEnd(false);
    }

    public void StartPresentation()
    {
        // Clearing isSetup means that once started, an interruption is reported through SafeEnd's
        // IsPlaying path instead of its setup-only path.
        isSetup = false;
        IsPlaying = true;
        SetOverlayImageColor(Color.white);
        // The overlay goes from opaque white to transparent over 0.2 seconds.
        FadeOverlayImage(1f, 0f, 0.2f);
        modalModule.ChangeCanvasMode(RenderMode.ScreenSpaceOverlay);
        boxComponent.InterBlack.color = boxComponent.InterBlack.color.OverrideAlpha(0f);
        ParticleSystem particle = GetLensFlareInParticle();
        lensFlare = particle.gameObject;
        gameObject.SetActive(true);
        ChangeCamera(true);
        // Simulate(0f) puts the particle system back at time zero so Play starts it from the
        // beginning.
        particle.Simulate(0f);
        particle.Play();
        // controller is only assigned in Setup and is set to null in EndPresentation, so Setup
        // must precede every start.
        controller.PlayAppear();
    }

    public void Setup(List<string> cardNames, RandomBoxCardPackData cardPackData)
    {
        isSetup = true;
        Reset();
        // Duplicates are tallied, so ["A","B","A"] gives A=2 and B=1.
        CardCounts = new Dictionary<string, int>();
        foreach (string cardName in cardNames)
        {
            if (CardCounts.ContainsKey(cardName))
            {
                CardCounts[cardName] = CardCounts[cardName] + 1;
            }
            else
            {
                CardCounts.Add(cardName, 1);
            }
        }
        // Exactly five names select TypeA, and any other count, including zero, selects TypeB.
        if (cardNames.Count == 5)
        {
            controller = new RandomBoxPresentationTypeA(boxComponent, boxData);
        }
        else
        {
            controller = new RandomBoxPresentationTypeB(boxComponent, boxData);
        }
        controller.Initialize(cardNames);
        controller.OnComplete = EndPresentation;
    }

    private void Init()
    {
        PreparePrefabPools();
        gameCamera = Camera.main;
        boxComponent = gameObject.GetComponent<RandomBoxComponent>();
        boxData = gameObject.GetComponent<RandomBoxPresentationData>();
        // Added once here, unlike ExitButton, which ResetButtons rebinds on each Setup.
        boxComponent.OpenAllButton.onClick.AddListener(SkipPresentation);
        randomBoxEventFSM.Setup(this, RandomBoxEventState.Default);
        SetUIActive(false);
        gameObject.SetActive(false);
    }

    private void Reset()
    {
        randomBoxEventFSM.Setup(this, RandomBoxEventState.Default);
        // The current menu state is saved before hiding the menu so EndPresentation can restore
        // it.
        mainMenuState = mainUi.GetMainMenuState();
        mainUi.ShowMainMenu(MainMenu.State.Hide, false);
        ResetButtons();
        ResetInitialPosition();
    }

    private void EndPresentation()
    {
        // SafeEnd clears IsPlaying, so it is read first, and a second call, such as skip followed
        // by exit, returns early without repeating teardown.
        bool wasPlaying = IsPlaying;
        SafeEnd(true);
        if (!wasPlaying)
        {
            return;
        }
        mainUi.ShowMainMenu(mainMenuState, false);
        if (controller != null)
        {
            controller.Clear();
            controller = null;
        }
        if (lensFlare != null && lensFlare.activeInHierarchy)
        {
            EffectTool.Destroy(lensFlare);
        }
        gameObject.SetActive(false);
        ChangeCamera(false);
        // Puts both canvases back in ScreenSpaceCamera after StartPresentation switched the modal
        // one to overlay.
        boxComponent.MainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        modalModule.ChangeCanvasMode(RenderMode.ScreenSpaceCamera);
        boxComponent.ScreenButtonRaycastTarget.SetActive(false);
    }

    private void SafeEnd(bool success)
    {
        // Reached when Setup ran but StartPresentation did not, and since IsPlaying is false here
        // only the interrupted message is sent.
        if (isSetup && !success)
        {
            isSetup = false;
            randomBoxEventFSM.Cleanup(false);
            new PresentationInterrupted().Dispatch(null);
            return;
        }
        if (!IsPlaying)
        {
            return;
        }
        IsPlaying = false;
        randomBoxEventFSM.Cleanup(false);
        if (success)
        {
            new PresentationCompleted().Dispatch(null);
        }
        else
        {
            new PresentationInterrupted().Dispatch(null);
        }
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Default(BeginState e)
    {
        // Reset enters Default before Setup assigns a controller, and Init does so with none at
        // all, so this check is needed.
        if (controller != null)
        {
            controller.InitializeMousePosition();
        }
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Default(MVUIDown msg)
    {
        // A press only moves to Pushed when the controller allows clicks, and otherwise the state
        // stays Default.
        if (controller.IsClickable())
        {
            controller.OnDown();
            randomBoxEventFSM.SwitchTo(RandomBoxEventState.Pushed);
        }
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Pushed(MVUIClick msg)
    {
        // In Pushed, either a click or a release without dragging counts as a screen click and
        // returns to Default.
        controller.OnClickScreen();
        randomBoxEventFSM.SwitchTo(RandomBoxEventState.Default);
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Pushed(MVUIUp msg)
    {
        controller.OnClickScreen();
        randomBoxEventFSM.SwitchTo(RandomBoxEventState.Default);
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Pushed(MVUIBeginDrag msg)
    {
        // A drag that begins after a press moves to Drag, which ends on the next release.
        controller.OnDragStart(msg.Origin);
        randomBoxEventFSM.SwitchTo(RandomBoxEventState.Drag);
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Drag(MVUIDrag msg)
    {
        // Each drag message forwards its origin and delta, and the state stays Drag.
        controller.OnDrag(msg.Origin, msg.Delta);
    }

    [Handler("RandomBoxScreen")]
    [FSM]
    private void Drag(MVUIUp msg)
    {
        controller.OnDragRelease();
        randomBoxEventFSM.SwitchTo(RandomBoxEventState.Default);
    }

    #region -- Initialize --

    private void PreparePrefabPools()
    {
        // Pools are filled once in Awake so later effect spawns can draw from them.
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/Fx_RandomBox_CutIn2", 1);
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/ItemPrefab", 5);
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/ItemPrefab_Purple", 1);
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/ShardMove_5", 1);
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontLensFlareIn", 1);
        EffectPrefabPool.PreparePool("Prefabs/UI/Card/CARD_Detail", 5);
        EffectPrefabPool.PreparePool("Prefabs/Cutscene/RandomBox/Fx_RandomBox_Spacemove", 1);
    }

    private void SkipPresentation()
    {
        SetUIActive(false);
        boxComponent.OpenAllButton.SetActive(false);
        // OnSkip must run before EndPresentation, which clears the controller and sets it to null.
        controller.OnSkip();
        EndPresentation();
        SoundModule.PlayUISound(UISound.Click, boxComponent.OpenAllButton);
    }

    private void SetUIActive(bool active)
    {
        boxComponent.OpenAllButton.interactable = active;
        boxComponent.ScreenButtonRaycastTarget.SetActive(active);
    }

    private void ResetButtons()
    {
        // Removing old listeners first stops handlers from piling up across presentations.
        boxComponent.ExitButton.onClick.RemoveAllListeners();
        boxComponent.ExitButton.onClick.AddListener(delegate
        {
            EndPresentation();
            SoundModule.PlayUISound(UISound.Click, boxComponent.ExitButton);
            // The handler removes itself after firing, so later clicks do nothing until the next
            // Setup rebinds it.
            boxComponent.ExitButton.onClick.RemoveAllListeners();
        });
        boxComponent.OpenAllButton.SetActive(true);
        boxComponent.ExitButton.SetActive(false);
    }

    private void ResetInitialPosition()
    {
        boxComponent.MainCanvas.transform.localPosition = boxComponent.InitialCanvasPos;
        boxComponent.MainCamera.transform.localPosition = boxComponent.InitialCameraPos;
        boxComponent.MainCanvas.transform.localRotation = Quaternion.identity;
        boxComponent.MainCamera.transform.localRotation = Quaternion.identity;
    }

    private void ChangeCamera(bool usePresentationCamera)
    {
        // Exactly one of the game camera and the presentation camera stays active.
        gameCamera.gameObject.SetActive(!usePresentationCamera);
        boxComponent.MainCamera.gameObject.SetActive(usePresentationCamera);
    }

    private void SetOverlayImageColor(Color color)
    {
        boxComponent.OverlayImage.color = color;
    }

    private Tween FadeOverlayImage(float startAlpha, float targetAlpha, float duration = 0.2f)
    {
        // The start alpha is applied immediately so the linear tween always begins from it, and
        // the tween is returned to the caller.
        boxComponent.OverlayImage.color = boxComponent.OverlayImage.color.OverrideAlpha(startAlpha);
        return boxComponent.OverlayImage.DOFade(targetAlpha, duration).SetEase(Ease.Linear);
    }

    private ParticleSystem GetLensFlareInParticle()
    {
        GameObject lensFlareIn = EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontLensFlareIn", boxComponent.MainCamera.transform, true, null, null, false);
        // The flare sits 100 units along the presentation camera's local z axis, scaled down to
        // 0.01.
        lensFlareIn.transform.localPosition = new Vector3(0f, 0f, 100f);
        lensFlareIn.transform.localScale = Vector3.one * 0.01f;
        return lensFlareIn.GetComponent<ParticleSystem>();
    }

    #endregion -- Initialize --
}
