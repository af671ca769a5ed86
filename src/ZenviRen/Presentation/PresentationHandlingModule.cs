/*
 * Runs one UI presentation at a time and queues any that arrive while another is playing. Each
 * Show handler either enqueues its message or starts a helper and sets isPresentationPlaying.
 * PresentationEnd clears the flag, runs that message's MustComplete, and dispatches the next
 * queued message back into its handler. A scene transition empties the queue. The overlay canvas
 * is created lazily from a prefab and gives black fades around presentations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Module = Melvezo.Module;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// UI에 관련 연출을 처리하는 모듈
    /// </summary>
    public class PresentationHandlingModule : Module
    {
		private readonly string OverlayPrefabPath = "Presentation/PresentationOverlay";

		#region PresentationHandling
		/// <summary>
		/// The queue is first in, first out, so waiting presentations play in arrival order.
		/// </summary>
		private Queue<ShowPresentation> presentationQueue = new Queue<ShowPresentation>();
		private bool isPresentationPlaying;
		/// <summary>
		/// Created on the first fade and reused afterwards; each fade hides it when it finishes.
		/// </summary>
		private GameObject overlayCanvas;

        [Handler]
        private void OnHandle(SceneTransition.TransitSceneMessage msg)
        {
            // Queued presentations are dropped without playing. Only their MustComplete callbacks
            // run, and OnComplete does not.
            while(presentationQueue.Count > 0)
            {
                var message = presentationQueue.Dequeue();
                if(message.MustComplete != null)
                {
                    message.MustComplete();
                }
            }
        }

        [Handler]
        private void OnHandle(PresentationEnd msg)
        {
            Debug.Log("Presentation End");
            isPresentationPlaying = false;

            // The ended message's MustComplete runs before the next message is dispatched.
            if(msg.MustComplete != null)
            {
                msg.MustComplete();
            }

            if(presentationQueue.Count > 0)
            {
                // Only one message is dispatched here. Its handler sees the flag cleared and
                // starts it, and the rest wait for that presentation's own PresentationEnd.
                ShowPresentation p = presentationQueue.Dequeue();
                p.Dispatch();
            }
        }
        #endregion

        #region PresentationPrefabHandling
        [Handler]
		private void OnHandle(PreparePrefabOnRoot msg)
		{
			var loadedPrefab = BundleResources.Load<GameObject>(msg.PrefabPath);
            if (loadedPrefab == null)
                return;

			// An existing child of the same name under Root is reused, so repeated prepares don't
			// create duplicates. The object stays inactive until a presentation turns it on.
			var loadedObject = PresentationUtility.GetOrCreateGameObjectOnRoot(loadedPrefab, msg.Name);
            if (msg.PresentationType != null )
                Melvezo.GameObjectExtMethod.GetOrAddComponent(loadedObject, msg.PresentationType);
			loadedObject.SetActive(false);
        }
        #endregion


        #region Pennant
        [Handler]
        private void OnHandle(ShowLeaderGet msg)
        {
            if (isPresentationPlaying)
            {
                presentationQueue.Enqueue(msg);
                return;
            }

            Action onComplete = null;
            if (msg.OnComplete != null)
                onComplete += msg.OnComplete;

            // When this runs, it fades black to clear over 1 second, but only if nothing is
            // queued. That way, a queued presentation starts without a flash of the scene.
            onComplete += () =>
            {
                if (presentationQueue.Count < 1)
                    SimpleOverlayFade(Color.black, 1, 0, 1, null);
            };

            new LeaderGetPresentationHelper(msg.LeaderName, onComplete, msg.MustComplete);

            isPresentationPlaying = true;
        }
        #endregion

        #region CardLevelUp
        [Handler]
        private void OnHandle(ShowCardLevelUp msg)
        {
            // The loop body runs once, and both paths break out of it.
            for (; ; )
            {
                if (isPresentationPlaying)
                {
                    presentationQueue.Enqueue(msg);
                    break;
                }

                Action onComplete = null;
                if (msg.OnComplete != null)
                    onComplete += msg.OnComplete;

                onComplete += () =>
                {
                    if (presentationQueue.Count < 1)
                        SimpleOverlayFade(Color.black, 1, 0, duration: .5f, onComplete: null);
                };

                var helper = new CardLevelUpPresentationHelper(msg.CardName, onComplete, msg.MustComplete, 
                                                                    msg.BeforeLevel, msg.AfterLevel, msg.BeforeUserLevel,
                                                                    msg.BeforeUserValue, msg.RewardExp);

                // The helper starts only when the half-second fade to black ends.
                var tween = SimpleOverlayFade(Color.black, 0, 1, duration: .5f, onComplete: () => { helper.StartPresentation(); });
                isPresentationPlaying = true;
                break;
            }

        }
        #endregion
        #region CardGet
        [Handler]
        private void OnHandle(ShowCardGet msg)
        {
            if (isPresentationPlaying)
            {
                presentationQueue.Enqueue(msg);
                return;
            }

            Action onComplete = null;
            if (msg.OnComplete != null)
                onComplete += msg.OnComplete;

            onComplete += () =>
            {
                if (presentationQueue.Count < 1)
                    SimpleOverlayFade(Color.black, 1, 0, duration: .5f, onComplete: null);
            };

            var helper = new CardGetPresentationHelper(msg.CardName, onComplete, msg.MustComplete);

            // Here the overlay fades to black, starts the helper, then fades straight back out
            // over another half second. The level-up path differs: it starts the helper once the
            // overlay is black and plays no fade back out of its own.
            SimpleOverlayTransition(Color.black, 0, 1, duration: .5f, inBetween: () => { helper.StartPresentation(); });
            isPresentationPlaying = true;
        }
        #endregion
        #region RandomBox
        [Handler]
        private void OnHandle(ShowRandomBox msg)
        {
			for (; ;)
			{
				if (isPresentationPlaying)
				{
					presentationQueue.Enqueue(msg);
					break;
				}

				// This path has no overlay fade and no queue-dependent callback; msg.OnComplete is
				// passed through as it is.
				new RandomBoxPresentationHelper(msg.CardNames, msg.CardPackData, msg.SkipIntro, msg.OnComplete, msg.MustComplete, true);
				isPresentationPlaying = true;
				break;
			}
		}
        #endregion

        #region UtilityPresentation
        /// <summary>
        /// Sets the image to the start alpha at once and tweens it to the end alpha. On finish, it
        /// hides the canvas before calling onComplete, so even a fade to black ends with the canvas
        /// hidden.
        /// </summary>
        private Tween SimpleOverlayFade(Color color, float startAlpha, float endAlpha, float duration, Action onComplete = null)
        {
            if (overlayCanvas == null)
            {
                var prefab = BundleResources.Load<GameObject>(this.OverlayPrefabPath);
                overlayCanvas = GameObject.Instantiate(prefab);
            }

            overlayCanvas.SetActive(true);

            var overlay = (Image)overlayCanvas.FindChildByName(typeof(Image), "OverlayImage");
            overlay.color = color.OverrideAlpha(startAlpha);
            var fade = overlay.DOFade(endAlpha, duration)
                .OnComplete(() => { 
                    overlayCanvas.SetActive(false);
                    if(onComplete != null)
                    {
                        onComplete();
                    }
                });

            return fade;
        }

        /// <summary>
        /// Fades to endAlpha, calls inBetween, then fades back to startAlpha and hides the canvas.
        /// The total time is twice duration, so 0.5 gives 1 second.
        /// </summary>
        private void SimpleOverlayTransition(Color color, float startAlpha, float endAlpha, float duration, Action inBetween = null)
        {
            if (overlayCanvas == null)
            {
                var prefab = BundleResources.Load<GameObject>(this.OverlayPrefabPath);
                overlayCanvas = GameObject.Instantiate(prefab);
            }

            overlayCanvas.SetActive(true);

            var overlay = (Image)overlayCanvas.FindChildByName(typeof(Image), "OverlayImage");
            overlay.color = color.OverrideAlpha(startAlpha);
            overlay.DOFade(endAlpha, duration)
                .OnComplete(() =>
                {
                    if (inBetween != null)
                    {
                        inBetween.Invoke();
                    }

                    overlay.DOFade(startAlpha, duration)
                    .OnComplete(() => {
                        overlayCanvas.SetActive(false);
                    });
                });
        }
        #endregion
    }
}
