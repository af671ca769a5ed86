/*
 * Plays a timed intro for opening a card pack. Setup supplies card names, pack data and a camera
 * and starts a fresh tween list; StartPresentation then builds the pack image and a screen dim,
 * blocks input, and schedules delayed callbacks that show, glow, shake and open the pack, add an
 * aura when an Epic card was drawn, and finish. Every scheduled call is kept in tweenKeeper so an
 * early end can kill it. A normal finish dispatches OpenRandomBox and destroys the object, while
 * destruction mid-play kills pending tweens, removes the dim, lifts the input block and dispatches
 * PresentationInterrupted.
 */
using System.Collections.Generic;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Shop;
using EvtaRel.Data;
using DG.Tweening;
using IxmeZa;
using Manager;
using static RandomBoxPresentationHelper;
using UnityEngine;

public partial class RandomBoxIntroPresentation : MonoBehaviour
{
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// After a successful end has destroyed the object, IsPlaying is already false and isSetup was
    /// cleared at start, so this call does nothing.
    /// </summary>
    private void OnDestroy()
    {
        this.SafeEnd(false);
    }

    public void StartPresentation()
    {
        // Clearing isSetup marks the presentation as started, so a later SafeEnd(false) takes the
        // full cleanup path instead of the setup-only interrupt.
        this.isSetup = false;

        this.IsPlaying = true;
        // The pack image must exist before the timed callbacks below run, since each one uses
        // cardPackImage.
        this.ResetCardPackImageOnCamera(this.gameCamera);
        this.SetScreenDim();

        SoundModule.PlayPlaylistSimple(Playlist.RandomBoxIntro);

        this.DisableTouch();
        this.cardPackImage.Hide();

        // Schedule in seconds: 0.05 show, glow and shake; 1.0 open; 1.3 aura; 1.5 curtain; 2.5
        // end; 2.6 unblock input; 2.7 remove image and dim.
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(0.05f, this.ShowCardPackCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(0.05f, this.PlayGlowCardPackImageCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(0.05f, this.PlayShakeCardPackImageCallback()));

        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(1.0f, this.PlayOpenEffectCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(1.3f, this.PlayAuraEffectIfEpicCardExistTweenCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(1.5f, this.PlayFrontCurtainEffectTweenCallback()));

        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(2.5f, this.PlayRandomBoxTweenCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(2.6f, this.EnableTouchTweenCallback()));
        this.tweenKeeper.Add(DOVirtualEx.DelayedCallFix(2.7f, this.DestroyPresentationTweenCallback()));
    }

    public void Setup(List<string> cardNames, RandomBoxCardPackData cardPackData, Camera gameCamera)
    {
        this.isSetup = true;
        
        // Setup must run before StartPresentation, because the schedule adds tweens to the list
        // created here.
        this.Reset();

        this.cardNames = cardNames;
        this.randomBoxCardPackData = cardPackData;
        this.gameCamera = gameCamera;
    }

    private void Reset()
    {
        this.tweenKeeper = new List<Tween>();
    }

    private void EndPresentation()
    {
        this.SafeEnd(true);
    }

    private void SafeEnd(bool success)
    {
        // Destroyed after Setup but before StartPresentation: there is nothing to clean up, so
        // only the interrupt is reported.
        if (true == this.isSetup && false == success)
        {
            this.isSetup = false;

            new RandomBoxPresentationHelper.PresentationInterrupted().Dispatch();

            return;
        }

        // Covers repeated calls and ends that happen before any start.
        if (false == this.IsPlaying)
        {
            return;
        }

        this.IsPlaying = false;
        if (true == success)
        {
            new OpenRandomBox().Dispatch();
            Destroy(this.gameObject);
            return;
        }

        // Only tweens still running are killed; ones that have already fired are skipped.
        foreach (Tween tween in this.tweenKeeper)
        {
            if (true == tween.IsPlaying())
            {
                tween.Kill();
            }
        }

        // The 2.7s cleanup callback no longer runs, so the separately created dim is removed here.
        this.screenDimImage.DestroySelf();

        // The 2.6s callback that lifts the block raised by DisableTouch is killed above, so the
        // block is lifted here.
        new ZenviRen.UI.Modal.ModalModule.DisableInputBlock().Dispatch();

        new RandomBoxPresentationHelper.PresentationInterrupted().Dispatch();
    }

    private void ResetCardPackImageOnCamera(Camera camera)
    {
        this.cardPackImage = new RandomBoxCardPackImage("BoxImage", this.randomBoxCardPackData);
        this.cardPackImage.SetParent(this.transform);
        this.cardPackImage.SetSize(this.randomBoxImageSize);
    }

    private void SetScreenDim()
    {
        // One below openingPresentationSortingOrder, so the dim draws beneath the presentation.
        this.screenDimImage = new ScreenDimImage(
            this.screenDimGameObjectName,
            this.openingPresentationSortingOrder - 1,
            this.screenResolution,
            this.dimColor);
    }

    private void DisableTouch()
    {
        new ZenviRen.UI.Modal.ModalModule.EnableInputBlock().Dispatch();
    }

    private TweenCallback ShowCardPackCallback()
    {
        return () => { this.cardPackImage.Show(); };
    }

    private TweenCallback EnableTouchTweenCallback()
    { 
        return () => { new ZenviRen.UI.Modal.ModalModule.DisableInputBlock().Dispatch(); };
    }

    private TweenCallback PlayShakeCardPackImageCallback()
    {
        return () => { this.PlayShakeCardPackImage(); };
    }

    private void PlayShakeCardPackImage()
    {
        // shakeFactor rises from 0 to shakeMagnitude with an InCubic ease and scales every
        // position the shake writes, so the motion starts still and grows sharply toward the end.
        float shakeFactor = 0f;

        DOTween.To(
            () => shakeFactor,
            value => shakeFactor = value,
            this.shakeMagnitude,
            this.shakeDuration)
                .SetEase(Ease.InCubic);

        float vibratoFactor = 50;

        DOTween.To(
            () => vibratoFactor,
            value => vibratoFactor = value,
            100,
            this.shakeDuration)
                .SetEase(Ease.InCubic);

        // Shake arguments: strength 1, randomness 90, snapping on, no fade-out; the vibrato passed
        // is vibratoFactor as read at this moment.
        DOTween.Shake(
            () => (Vector3)this.cardPackImage.ImageComponent.rectTransform.anchoredPosition,
            value => this.cardPackImage.ImageComponent.rectTransform.anchoredPosition = value * shakeFactor,
            this.shakeDuration,
            1f,
            (int)vibratoFactor,
            90,
            true,
            false);
    }

    private TweenCallback PlayGlowCardPackImageCallback()
    {
        return () => { this.PlayGlowCardPackEffect(); };
    }

    private void PlayGlowCardPackEffect()
    {
        RectTransform rectTransform = this.cardPackImage.ImageComponent.rectTransform;

        // The glow is spawned once from the pool, while the back effect loops under the pack.
        EffectPrefabPool.Spawn(this.glowEffectPrefabPath, rectTransform);
        EffectTool.PlayLoop(this.openBackEffectPrefabPath, rectTransform);
    }

    private TweenCallback PlayOpenEffectCallback()
    {
        return () => { this.PlayOpenEffect(); };
    }

    private void PlayOpenEffect()
    {
        EffectPrefabPool.Spawn(this.openStartEffectPrefabPath, this.cardPackImage.ImageComponent.rectTransform);
    }

    private TweenCallback PlayAuraEffectIfEpicCardExistTweenCallback()
    {
        return () => { this.PlayAuraEffectIfEpicCardExist(); };
    }

    private void PlayAuraEffectIfEpicCardExist()
    {
        // Returns at the first Epic card, so the aura plays at most once; an empty list plays
        // none.
        foreach (string cardName in this.cardNames)
        {
            if (CardRarity.Epic == CardDataRepository.GetCardData(cardName).rarity)
            {
                EffectTool.PlayOnce(
                    this.auraEffectPrefabPath,
                    this.cardPackImage.ImageComponent.transform);

                return;
            }
        }
    }

    private TweenCallback PlayFrontCurtainEffectTweenCallback()
    {
        return () =>
            {
                EffectTool.PlayOnce(
                    this.frontCurtainEffectPrefabPath,
                    this.cardPackImage.ImageComponent.transform);
            };
    }

    private TweenCallback PlayRandomBoxTweenCallback()
    {
        // Ends successfully at 2.5s, which dispatches OpenRandomBox and destroys this object.
        return () => { this.EndPresentation(); };
    }

    private TweenCallback DestroyPresentationTweenCallback()
    {
        return () =>
            {
                this.cardPackImage.DestroySelf();
                this.screenDimImage.DestroySelf();
            };
    }
}
