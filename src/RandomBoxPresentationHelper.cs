/*
 * Runs the gift box presentation. The constructor registers this helper for message handling.
 * Unless the intro is skipped, it builds an intro on a camera-overlay image container. It then
 * finds or spawns the box root and sets up the main presentation. Main playback starts directly
 * when the intro is skipped, otherwise on an OpenRandomBox message. A PresentationCompleted
 * message ends playback, returns to the menu playlist and invokes onComplete, while
 * PresentationInterrupted ends playback without it.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Shop;
using Melvezo;
using UnityEngine;

/// <summary>
///     기프트박스(랜덤박스) 연출 실행을 담당하는 헬퍼 클래스.
/// </summary>
public partial class RandomBoxPresentationHelper
{
    public const string RANDOMBOX_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/RandomBoxRoot";
    public const string RANDOMBOX_NAME        = "RandomBoxRoot";

    private readonly int     openingPresentationSortingOrder = 5000;
    private readonly Vector2 screenResolution                = new Vector2(720f, 1280f);

    public bool  IsPlaying { get; private set; }
    private Action onComplete;
    private Action mustComplete;

    private bool skipIntro;

    public RandomBoxPresentationHelper(List<string>                       cardNames
                                     , RandomBoxCardPackData              cardPackData
                                     , bool                               skipIntro
                                     , Action                             onComplete
                                     , Action                             mustComplete
                                     , bool                               autoPlay = true
                                      )
    {
        // Registration comes first so the Handler methods below can receive messages; SafeEnd
        // undoes it.
        GameSystem.RegisterObject(this, null);

        this.onComplete = onComplete;
        this.mustComplete = mustComplete;
        this.skipIntro = skipIntro;

        // 메인 카메라 사용
        var cameraResource = Camera.main;

        // When skipIntro is true, introPresentation is never set up, and StartPresentation goes
        // straight to the main presentation.
        if (!skipIntro)
        {
            var imageContainerOnCamera = new ImageContainerOnCamera("BoxImageContainer", cameraResource, openingPresentationSortingOrder, screenResolution);
            introPresentation = imageContainerOnCamera.ImageContainerGameObject.GetOrAddComponent<RandomBoxIntroPresentation>();
            introPresentation.Setup(cardNames, cardPackData, cameraResource);
        }

        // 랜덤 박스 프리팹을 인스턴스화하거나 가져오기
        var randomBoxRoot = GetOrCreateRandomBox();
        // A box found under "Root" may have been left inactive, so it is reactivated on every
        // construction.
        randomBoxRoot.SetActive(true);

        mainPresentation = randomBoxRoot.GetOrAddComponent<RandomBoxMainPresentation>();
        mainPresentation.Setup(cardNames, cardPackData);

        // 연출 시작
        if (autoPlay)
            StartPresentation();
    }

    public void StartPresentation()
    {
        IsPlaying = true;

        // With the intro, the main presentation starts only once an OpenRandomBox message arrives.
        if (!skipIntro)
        {
            introPresentation.StartPresentation();
        }
        else
        {
            mainPresentation.StartPresentation();
        }
    }

    /// <summary>
    ///     MainPresentation 완료 시 연출을 종료하고 콜백을 호출한다.
    /// </summary>
    [Handler]
    private void OnHandle(PresentationCompleted msg)
    {
        // 연출 종료
        SafeEnd();

        ZenviRen.Sound.SoundModule.ReturnToMenuPlaylist(true);
        // 콜백 호출
        onComplete?.Invoke();
    }

    public class PresentationCompleted : MessageBase
    {
    }

    /// <summary>
    ///     연출 인터럽트 처리 - 즉시 연출을 종료한다.
    ///     콜백은 호출하지 않음
    /// </summary>
    [Handler]
    private void OnHandle(PresentationInterrupted msg)
    {
        SafeEnd();
    }

    public class PresentationInterrupted : MessageBase
    {
    }

    /// <summary>
    ///     랜덤 박스 메인 연출 시작
    /// </summary>
    [Handler]
    private void OnHandle(OpenRandomBox msg)
    {
        mainPresentation.StartPresentation();
    }

    public class OpenRandomBox : MessageBase
    {
    }

    /// <summary>
    ///     연출 종료 - 복귀용
    /// </summary>
    private void SafeEnd()
    {
        // This guard turns repeated completion or interrupt messages into no-ops, so unregistering
        // and dispatching PresentationEnd happen once per StartPresentation.
        if (!IsPlaying)
            return;

        IsPlaying = false;

        GameSystem.UnregisterObject(this, null);

        var currentProposalEnd = new PresentationEnd();
        // mustComplete travels with the end message on both the completion and interrupt paths,
        // unlike onComplete, which only the completion handler invokes.
        currentProposalEnd.MustComplete = mustComplete;
        currentProposalEnd.Dispatch(null);
    }

    /// <summary>
    ///     기존 RandomBoxRoot를 찾거나 새로 생성
    /// </summary>
    private GameObject GetOrCreateRandomBox()
    {
        var randomBoxRoot = default(GameObject);

        // If no "Root" object exists, the child lookup is skipped and the spawned box gets a null
        // parent.
        var root = GameObjectEx.Find("Root");
        randomBoxRoot = root == null ? null : root.FindChildByName(RANDOMBOX_NAME);

        if (randomBoxRoot == null)
        {
            randomBoxRoot = EffectPrefabPool.Spawn(RANDOMBOX_PREFAB_PATH, root == null ? null : root.transform, null);

            // Only a newly spawned box is renamed and offset; a box found by name keeps its
            // current position.
            randomBoxRoot.name = RANDOMBOX_NAME;
            randomBoxRoot.transform.localPosition = new Vector3(300f, 0, 0);
        }

        return randomBoxRoot;
    }
}
