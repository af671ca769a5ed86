/*
 * Runs a repeating portrait slideshow: each cycle waits for a timer and for the preloader to
 * finish, checks that every queued bundle is intact, cross-fades every portrait to its next
 * bundle, and then arranges the next cycle. Poll drives everything through pollAction, which
 * switches between two states: a normal wait-and-play state and a texture-repair state that
 * retries broken bundles. Start must be called before Poll does anything. Pause and Resume freeze
 * and restore the timers, the delayed preload sequence and each portrait's fade. Preloading the
 * next cycle is delayed until the current wave of fades has finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using System;
using Melvezo;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /// <summary>
    /// タイミング系のことはこのクラスに任せよう
    /// </summary>
    public partial class PortraitPresentationScheduler
    {
        private ValidAssetBundleRepository validAssetBundleRepository;
        private PortraitBundlePreloader preloader;
        /// <summary>
        /// Holds the delayed call that starts the next preload, so that Pause, Resume and
        /// EndScheduler can act on it.
        /// </summary>
        private Sequence preloadSequence;
        private TimeTracker presentationTimer;
        private TimeTracker tryReloadTexturesTimer;
        private TimeTracker tryReloadTexturesTimeOutTimer;
        private DownloadPresentationLayerParameter parameter;
        private bool isStarted = false;
        private bool isPaused = false;
        /// <summary>
        /// Time left in the current presentation when Pause ran; Resume restarts presentationTimer
        /// with it.
        /// </summary>
        private float remainedTimeFromPause;
        /// <summary>
        /// Counts completed play calls; zero means nothing has been shown yet, and SkipAllDelay
        /// does nothing until it is above zero.
        /// </summary>
        private int playCounter = 0;
        /// <summary>
        /// Current poll state: WaitPreloadAndPlay normally, or WaitForTexturesAllLoaded while
        /// broken bundles are retried.
        /// </summary>
        private Action pollAction;
        /// <summary> Trueだとスクロールを伴わないクロスフェードをやる </summary>
        public bool UseSyncedCrossFade = false;

        /// <summary>
        /// Interval between texture repair attempts, and the limit after which the repair state
        /// hands control back to the play state.
        /// </summary>
        private readonly float tryReloadTexturesPeriod = 0.1f;
        private readonly float tryReloadTextureTimeOutLimit = 10f;

        /// <summary>
        /// バックグラウンド表示はportraitBundleType指定すればいい。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PortraitPresentationScheduler(List<SwappablePortrait> swappablePortraits, DownloadPresentationLayerParameter parameter,
                                             ValidAssetBundleRepository validAssetBundleRepository, PortraitBundleType portraitBundleType, float startDelay = 0.1f)
        {
            this.portraits = swappablePortraits;
            
            this.validAssetBundleRepository = validAssetBundleRepository;
            this.preloader = new PortraitBundlePreloader(portraitBundleType);
            this.parameter = parameter;
            
            // This startDelay only lasts until Start, which resets the same timer to 0.1.
            presentationTimer.Reset(startDelay);
            tryReloadTexturesTimer.Reset(tryReloadTexturesPeriod);
            // The scheduler begins in the normal wait-and-play state.
            pollAction = () => { WaitPreloadAndPlay();};
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Poll()
        {
            // Nothing runs before Start or while paused, so the timers set in Start and Resume are
            // not checked early.
            if (!isStarted || isPaused) return;
                
            pollAction();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitPreloadAndPlay()
        {
            if(!presentationTimer.IsIntervalOver)
                return;
            
            // Playing before the preloader finishes would cross-fade to bundles that are not
            // initialized yet.
            if(!preloader.PreloadComplete)
                return;

            // 画像の整合性チェック（も兼ねている）
            if (!CheckTexturesIntegrity())
            {
                // Switches to the repair state and starts its time limit; the wait timer is not
                // reset, so the play attempt repeats as soon as control returns.
                pollAction = () => { WaitForTexturesAllLoaded(); };
                tryReloadTexturesTimeOutTimer.Reset(tryReloadTextureTimeOutLimit);
                return;
            }

            if (UseSyncedCrossFade) {
                PlayPresentationsWithoutDelay();
            }
            else {
                PlayPresentations();
            }

            // Order matters: the fades must start before TriggerPreloading and ResetTimer, because
            // both use PresentationEndTimeLength to wait out this wave.
            TriggerPreloading();
            ResetTimer();
        }

        /// <summary>
        /// draw関係で壊れる場合があるので定期的に読み込みを行い確かめる
        /// 壊れてたらTryReloadTexturesが走ってtextureの再ロードも可能　Invokeは鈍いのでUpdate
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitForTexturesAllLoaded()
        {
            if (tryReloadTexturesTimer.IsIntervalOver)
            {
                // Every 0.1 period, reloads the broken bundles and returns to the play state once
                // none is broken.
                EnsureTexturesAreLoaded();

                if (CheckTexturesIntegrity())
                    pollAction = () => { WaitPreloadAndPlay(); };

                tryReloadTexturesTimer.Reset(tryReloadTexturesPeriod);
            }

            // On timeout, control returns to WaitPreloadAndPlay, which runs the integrity check
            // again; a bundle that is still broken sends it back here with a fresh limit.
            if(tryReloadTexturesTimeOutTimer.IsIntervalOver)
                pollAction = () => { WaitPreloadAndPlay(); };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckTexturesIntegrity()
        {
            for (int i = 0; i < portraits.Count; i++)
            {
                // Portraits with nothing queued are skipped, so an empty list or no queued bundles
                // counts as intact.
                if (portraits[i].NextBundleToSwap == null)
                    continue;

                if (portraits[i].NextBundleToSwap.IsBroken())
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnsureTexturesAreLoaded()
        {
            for (int i = 0; i < portraits.Count; i++)
            {
                if (portraits[i].NextBundleToSwap == null)
                    continue;

                // Only broken bundles are reloaded; the caller checks the result afterwards.
                if (portraits[i].NextBundleToSwap.IsBroken())
                    portraits[i].NextBundleToSwap.TryReloadSprite();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayPresentations()
        {
            for (int i = 0; i < portraits.Count; i++)
            {
                // Staggers the fades into a wave. With WaveInterval 0.5, portraits 0, 1 and 2
                // start after 0, 0.5 and 1.0.
                var delay = i * parameter.WaveInterval;
                portraits[i].CrossFade(portraits[i].NextBundleToSwap, delay);
            }

            playCounter++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayPresentationsWithoutDelay()
        {
            for (var i = 0; i < portraits.Count; i++) {
                portraits[i].CrossFade(portraits[i].NextBundleToSwap);
            }

            playCounter++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TriggerPreloading()
        {
            // Starts picking and loading the next bundles only after this wave's total length has
            // passed. Example: with WaveInterval 0.5, four portraits and a 1.0 fade, the delay is
            // 0.5*4+1.0 = 3.0.
            preloadSequence = DOVirtualEx.DelayedCallFix(PresentationEndTimeLength(), PreloadNextCycle);
            preloadSequence.Play();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPresentationCompleted()
        { return portraits.All((portrait) => !portrait.IsSwapping); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            if(!isPaused)
            {
                // Example: with a wave length of 3.0 and 1.0 already elapsed, Resume restarts the
                // timer with 2.0. The value can be negative if the pause falls in the idle time
                // after the wave.
                remainedTimeFromPause = PresentationEndTimeLength() - presentationTimer.ElapsedTime;
                PausePreloadSequence();
                PauseProcesses();
            }

            // Repeated Pause calls keep the first recorded remaining time, because the capture
            // runs only when not already paused.
            isPaused = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume()
        {
            if(isPaused)
            {
                presentationTimer.Reset(remainedTimeFromPause);

                // Restarts both texture repair timers so that time spent paused does not count
                // toward the retry period or the limit.
                tryReloadTexturesTimer.Reset();
                tryReloadTexturesTimeOutTimer.Reset();
                
                ResumePreloadSequence();
                ResumeProcesses();

                isPaused = false;
            }
        }
        
        /// <summary>
        /// 何かしら表示されたことがないか、を判定する。
        /// ログイン直後などが該当する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNothingShownYet()
        { return playCounter == 0; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SkipAllDelay()
        {
            // Before the first play no fade has been started, so there is no delay to skip.
            if(playCounter > 0)
            {
                SkipProcessesDelay();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndScheduler()
        {
            // Stops an in-progress preload and the pending delayed preload so that no further
            // bundles are queued.
            preloader.Cancel();
            KillPreloadSequence();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KillPreloadSequence()
        {
            if (preloadSequence != null)
                preloadSequence.Kill();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PausePreloadSequence()
        {
            if (preloadSequence != null)
                preloadSequence.Pause();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumePreloadSequence()
        {
            if (preloadSequence != null)
                preloadSequence.Play();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PauseProcesses()
        {
            foreach (var portrait in portraits)
            {
                portrait.Pause();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumeProcesses()
        {
            foreach (var portrait in portraits)
            {
                portrait.Resume();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SkipProcessesDelay()
        {
            foreach (var portrait in portraits)
            {
                portrait.SkipCrossFadeDelay();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetTimer()
        {
            // The next cycle waits for this wave to finish and then for the idle time. Example: a
            // 3.0 wave with IdleTime 5 gives 8.0.
            presentationTimer.Reset(parameter.IdleTime + PresentationEndTimeLength());
        }

        /// <summary>
        /// Updateで判定をかけるために用意。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            if(!isStarted)
            {
                // Guarded by isStarted, so repeated calls do not restart the cycle. The first
                // preload is started here, and the short timer then lets Poll play as soon as it
                // finishes.
                presentationTimer.Reset(0.1f);
                PreloadNextCycle();
                isPaused = false;
                isStarted = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start(float delay)
        {
            // Calls Start after the delay; the isStarted guard makes extra delayed calls harmless.
            DOVirtualEx.DelayedCallFix(delay, Start);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PreloadNextCycle()
        { 
            // Chooses a bundle name for each portrait from the currently valid bundle names, then
            // hands the result to the preloader to queue.
            var decisionMaker = new PortraitBundleDecisionMaker(validAssetBundleRepository.ValidAssetBundleNames(), portraits);
            var portraitBundleSet = decisionMaker.Decide();
            preloader.PreloadAndApply(portraitBundleSet);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float PresentationEndTimeLength()
        {
            // Approximate length of one wave: one WaveInterval per portrait plus the last
            // portrait's fade.
            return parameter.WaveInterval * portraits.Count + FadeTimeOfLastProcess(); 
        }
        
        [MethodImpl( MethodImplOptions.NoInlining )]
        private float FadeTimeOfLastProcess()
        {
            var lastPortrait = portraits.LastOrDefault();
            // LastOrDefault gives null for an empty list, and the negation then yields 0 fade
            // time.
            return !lastPortrait ? 0f : lastPortrait.Parameter.FadeDuration;
        }
    }
        
    /// <summary>
    /// Pairs each portrait with the bundle name chosen for it, in the order the pairs were added.
    /// </summary>
    public class PortraitBundleSet
    {
        public List<PortraitBundleSetElement> Elements { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PortraitBundleSet() { Elements = new List<PortraitBundleSetElement>(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(SwappablePortrait portrait, string cardAssetBundleName)
        { Elements.Add(new PortraitBundleSetElement(portrait, cardAssetBundleName)); }
    }
    
    public partial class PortraitBundleSetElement
    {
        public SwappablePortrait BindedPortrait { get; private set; }
        /// <summary>
        /// PathではないことそしてWebからDLすることでキャッシュにロックがかかることに注意
        /// </summary>
        public string CardAssetBundleName { get; private set; }
    }
    
    public class PortraitBundlePreloader
    {
        public PortraitBundleType PreloadPortraitBundleType { get; private set; }
        public bool PreloadComplete { get; private set; } = false;
        /// <summary>
        /// Coroutine handle for the latest PreloadAndApply; each call replaces it, and Cancel only
        /// affects that latest run.
        /// </summary>
        private Chore chore;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PortraitBundlePreloader(PortraitBundleType preloadBundleType) 
        { PreloadPortraitBundleType = preloadBundleType; }
        
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void PreloadAndApply(PortraitBundleSet portraitBundleSet)
        {
            chore = Chore.Execute(PreloadAndApplyChore(portraitBundleSet));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cancel()
        {
            if(chore == null)
                return;

            // Cancel does nothing if no preload has started or if the latest one has already
            // finished.
            if(chore.IsExecuting)
                chore.Cancel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.IEnumerator PreloadAndApplyChore(PortraitBundleSet portraitBundleSet)
        {
            // Cleared first, so the scheduler does not play while this batch is loading.
            PreloadComplete = false;

            foreach (var element in portraitBundleSet.Elements)
            {
                // A portrait whose next bundle is already initialized is not queued again.
                if(element.BindedPortrait.NextBundleToSwap.IsInitialized)
                    continue;

                //キューに追加する。
                element.BindedPortrait.AddToSwap(element.CardAssetBundleName);
            }

            //キューに追加したのでここで完了を待つ
            while (portraitBundleSet.Elements.Any(element => !element.BindedPortrait.NextBundleToSwap.IsInitialized))
                yield return null;

            // Set only after every element's next bundle is initialized; the loop checks this once
            // per frame.
            PreloadComplete = true;
        }
    }
}
