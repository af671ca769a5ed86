/*
 * Ties a CharacterPortraitPresentation to this component's lifecycle. Awake builds the
 * presentation from the inspector parameters and a new ValidCardAssetBundleRepository, then starts
 * it. OnEnable resets and restarts the presentation, and OnDisable ends it. Update runs whatever
 * updateAction holds: a call to Poll between StartPresentation and EndPresentation, and an empty
 * action otherwise.
 */
using System;
using UnityEngine;
using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;

namespace ZenviRen.Presentation
{
    public partial class CharacterPortraitPresentationLayer : MonoBehaviour
    {
        public DownloadPresentationLayerParameter IllustPortraitPresentationParameter;
        public DownloadPresentationLayerParameter BackgroundPortraitPresentationParameter;
        public float EffectImageFadeInDuration = 0.5f;
        public float ShowCharactersWaitingDuration;
        public float ShowBackgroundWaitingDuration;

        private CharacterPortraitPresentation portraitPresentation;
        private ValidCardAssetBundleRepository validAssetBundleRepository;
        private System.Action updateAction;

        void Awake()
        {
            Initialize();
            StartPresentation();
        }

        void OnEnable()
        {
            // On first activation Unity runs this right after Awake, so the presentation is
            // started, reset and then started again.
            portraitPresentation.Reset();
            StartPresentation();
        }

        void OnDisable()
        {
            EndPresentation();
        }

        void Update()
        {
            updateAction();
        }

        void Initialize()
        {
            InitializeValidCardAssetBundleRepository();

            portraitPresentation = new CharacterPortraitPresentation(
                gameObject,
                IllustPortraitPresentationParameter,
                BackgroundPortraitPresentationParameter,
                EffectImageFadeInDuration,
                validAssetBundleRepository);
            portraitPresentation.InitializeLogics();

            // The empty placeholder keeps Update from invoking a null delegate until
            // StartPresentation installs the poller.
            updateAction = () =>
            {
            };
        }

        void InitializeValidCardAssetBundleRepository()
        {
            validAssetBundleRepository = new ValidCardAssetBundleRepository();
        }

        public void StartPresentation()
        {
            portraitPresentation.Start(ShowCharactersWaitingDuration, ShowBackgroundWaitingDuration);
            // Swapping the delegate, rather than checking a flag, limits polling to the time the
            // presentation is running.
            updateAction = () => portraitPresentation.Poll();
        }

        public void EndPresentation()
        {
            portraitPresentation.End();
            updateAction = DoNothingAction();
        }

        Action DoNothingAction()
        {
            return () => { };
        }

        /// <summary>
        /// The Odin attributes show this method as an inspector button that is disabled in play
        /// mode.
        /// </summary>
        [Sirenix.OdinInspector.DisableInPlayMode]
        [Sirenix.OdinInspector.Button("프리팹 Apply 전에 반드시 눌러주세요")]
        void DestroyEveryExistingPortraitImages()
        {
            // GetComponentsInChildren is called without includeInactive, so only testers on active
            // objects are cleared.
            foreach (var tester in gameObject.GetComponentsInChildren<SwappablePortraitTester>())
            {
                tester.ClearChildren();
            }
        }
    }
}
