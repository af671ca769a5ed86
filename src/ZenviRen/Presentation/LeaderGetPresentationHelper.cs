/*
 * Plays the two-part leader-get presentation: a start cut, then an end cut for the given leader.
 * Both prefabs are built and set up in the constructor, which registers the helper and starts at
 * once. ChangeToEndSequence hands over to the end cut. Every switch goes through a ChangeCamera
 * message, whose handler keeps one of the game, start or end cameras active. PresentationCompleted
 * restores the game camera and then ends. PresentationInterrupted only ends. Ending runs once
 * through SafeEnd, which unregisters the helper and dispatches PresentationEnd carrying
 * mustComplete.
 */
using System;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    public partial class LeaderGetPresentationHelper
    {
        private readonly string startPrefabPath = "Prefab/Presentation/LeaderGetPresentation/LeaderGetPresentation_Start";
        private readonly string endPrefabPath = "Prefab/Presentation/LeaderGetPresentation/LeaderGetPresentation_End";
        private bool _isPlaying;
        private Camera gameCamera;
        private Action onComplete;
        private Action mustComplete;
        private LeaderGetStartPresentation startPresentation;
        private LeaderGetEndPresentation endPresentation;

        /// <summary>
        /// Builds both halves (the start cut and the end cut for leaderName), registers for the
        /// presentation messages and starts at once.
        /// </summary>
        public LeaderGetPresentationHelper(string leaderName, Action onComplete, Action mustComplete)
        {
            this.onComplete = onComplete;
            this.mustComplete = mustComplete;
            // Cached here because Camera.main only finds an enabled camera tagged MainCamera, so
            // it could not be used to turn the game camera back on after deactivating it.
            gameCamera = Camera.main;
            startPresentation = EffectPrefabPool.Instantiate(startPrefabPath, (Transform)null).GetComponent<LeaderGetStartPresentation>();
            endPresentation = EffectPrefabPool.Instantiate(endPrefabPath, (Transform)null).GetComponent<LeaderGetEndPresentation>();
            startPresentation.Setup();
            endPresentation.Setup(leaderName);
            GameSystem.RegisterObject(this);
            StartPresentation();
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            private set => _isPlaying = value;
        }

        public void StartPresentation()
        {
            IsPlaying = true;
            // Switching goes through a dispatched message rather than a direct call, so the one
            // ChangeCamera handler holds all the camera rules.
            new ChangeCamera { CameraState = CameraState.StartCamera }.Dispatch();
            startPresentation.StartPresentation();
        }

        [Handler]
        private void OnHandle(PresentationCompleted msg)
        {
            // Dispatched before SafeEnd, while the helper is still registered, so its own
            // ChangeCamera handler can run.
            new ChangeCamera { CameraState = CameraState.GameCamera }.Dispatch();

            SafeEnd();

            SoundModule.ReturnToMenuPlaylist();

            onComplete?.Invoke();
        }

        [Handler]
        private void OnHandle(ChangeToEndSequence msg)
        {
            // The end camera is activated before the end cut starts playing.
            new ChangeCamera { CameraState = CameraState.EndCamera}.Dispatch();
            
            endPresentation.StartPresentation();
        }

        [Handler]
        private void OnHandle(ChangeCamera msg)
        {
            // In each case the cameras being left are turned off before the target one is turned
            // on. An unlisted state changes nothing.
            switch (msg.CameraState)
            {
                case CameraState.StartCamera:
                    gameCamera.gameObject.SetActive(false);
                    endPresentation.SetCamera(false);
                    startPresentation.SetCamera(true);
                    break;
                case CameraState.EndCamera:
                    gameCamera.gameObject.SetActive(false);
                    startPresentation.SetCamera(false);
                    endPresentation.SetCamera(true);
                    break;
                case CameraState.GameCamera:
                    startPresentation.SetCamera(false);
                    endPresentation.SetCamera(false);
                    gameCamera.gameObject.SetActive(true);
                    break;
            }
        }

        [Handler]
        private void OnHandle(PresentationInterrupted msg)
        {
            // Unlike completion, this path dispatches no ChangeCamera, does not return to the menu
            // playlist and does not invoke onComplete.
            SafeEnd();
        }
        
        private void SafeEnd()
        {
            if (!IsPlaying)
                return;

            // Cleared before unregistering, so a second completion or interruption message returns
            // early from the guard above.
            IsPlaying = false;
            GameSystem.UnregisterObject(this);
            
            var presentationEnd = new PresentationEnd ();

            presentationEnd.MustComplete = mustComplete;
        
            presentationEnd.Dispatch ();
        }
        
        public class PresentationCompleted : MessageBase
        {
        }

        public class PresentationInterrupted : MessageBase
        {
        }

        public class ChangeToEndSequence : MessageBase
        {
            
        }

        public class ChangeCamera : MessageBase
        {
            /// <summary>
            /// Selects which of the three cameras the handler leaves active.
            /// </summary>
            public CameraState CameraState;
        }
        
        public enum CameraState
        {
            GameCamera,
            StartCamera,
            EndCamera
        }
    }
}
