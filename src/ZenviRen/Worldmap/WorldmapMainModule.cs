/*
 * Drives the campaign world map by showing one StageMap page at a time, instantiated under
 * progressMap, and switching pages in response to swipes, chapter messages and stage starts. A
 * page change builds the new StageMap and captures the old and new pages into two RenderTextures
 * through the world map camera. It then plays a cross-fade over them and destroys the old page,
 * all inside a coroutine held in chore. inputBlock stays active while a transition or a delayed
 * stage start is pending, and the drag and chapter handlers ignore input during that time.
 * Starting a stage ends in a duel, a comics scene or, for the tutorial stage, a switch to
 * registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.UI;

using IxmeZa;

using DG.Tweening;

using Melvezo;
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using ZenviRen.CommonTools;
using ZenviRen.UI;

namespace ZenviRen.Worldmap
{
    using static ZenviRen.Data.DB;
    internal partial class WorldmapMainModule : Module
    {
        /// <summary>
        /// Only ever switched off, after the node path animation in SequentialMove finishes.
        /// </summary>
        [SerializeField] private GameObject blockingMask;
        /// <summary>
        /// Page swapped in by SequentialMove; it is separate from currentStageMap, which the drag,
        /// chapter and query handlers use.
        /// </summary>
        private StageMap currentRegion;
        private StageMap currentStageMap;
        /// <summary>
        /// Active while a page transition or a delayed stage start is pending; the drag and chapter
        /// handlers return early while it is active in the hierarchy.
        /// </summary>
        [SerializeField] private GameObject inputBlock;
        [SerializeField] private GameObject progressMap;
        /// <summary>
        /// Loaded once in OnRegistered; CreateStageMap instantiates every page from it.
        /// </summary>
        private StageMap stageMapPrefab;
        /// <summary>
        /// Parent of prevRT and nextRT, shown only while the cross-fade plays.
        /// </summary>
        [SerializeField] private GameObject transition;
        private class WorldmapContinueMessage : MessageBase
        {
        }

        /// <summary>
        /// Answered by OnQuery with the GameObject of stage StageNumber on the current page; the
        /// query fails when that page has no such stage.
        /// </summary>
        public class FindStageObjectQuery : QueryBase
        {
            [QueryReply] public GameObject FoundGameObject;
            public int StageNumber;
        }

        #region Variables
        /// <summary>
        /// Computed once, when the type is initialized, from the screen width at that moment; at
        /// 1080 pixels wide, a swipe must move more than 108 pixels horizontally.
        /// </summary>
        private static readonly float SWIPE_TOLERANCE = Screen.width / 10f;

        private static readonly float REGION_TRANSITION_DELAY = 0.7f;

        /// <summary>
        /// Seconds that StartStage blocks input before starting a stage already on the shown page.
        /// </summary>
        private static readonly float TRANSITION_DELAY = 2f;

        private static readonly float CAMERA_MOVE_DURATION = 1.6f;

        /// <summary>
        /// One shared instance is dispatched whenever a transition ends, releasing the final wait
        /// in Transit.
        /// </summary>
        private static WorldmapContinueMessage continueMessage = new WorldmapContinueMessage();

        [SceneObject("WorldmapCamera")]
        private Camera camera;

        [SceneObject("WorldmapCanvas")]
        private Canvas canvas;

        /// <summary>
        /// prevRT shows the capture of the old page and nextRT the new one during the cross-fade.
        /// </summary>
        [SceneObject("WorldmapCanvas/Transition/PrevRT")]
        private RawImage prevRT;

        [SceneObject("WorldmapCanvas/Transition/NextRT")]
        private RawImage nextRT;

        #region Used when swiping to the next/prev page
        /// <summary>
        /// Screen position where the current drag began; each Dragged event measures its total
        /// offset from here, not from the previous event.
        /// </summary>
        private Vector2 beginDraggedPosition;

        /// <summary>
        /// Coroutine of the running page transition or path animation, kept so OnUnregistering can
        /// cancel it.
        /// </summary>
        private Chore chore;
        #endregion
        #endregion

        #region Module
        /// <summary>
        /// Locks the back button's scene translation in tutorials, then loads the page prefab and
        /// creates the transition textures; the same tutorial check in OnUnregistering releases the
        /// lock.
        /// </summary>
        public override void OnRegistered()
        {
            if (GameSystem.FindModule<TutorialModule>().HideBackButton() ||
                JoinBattleLineModule.IsTutorial)
            {
                new UIHistoryModule.SetBackButton
                {
                    LockSceneTranslate = true
                }
                .Dispatch();
            }

            stageMapPrefab = BundleResources.Load<StageMap>(
                "Prefabs/CampaignMode/StageMap");

            InitializeTransition();
        }

        /// <summary>
        /// Releases both transition RenderTextures and cancels a running chore so no transition
        /// coroutine keeps working on the map after unregistration, then undoes the back-button
        /// lock under the same tutorial check as OnRegistered.
        /// </summary>
        public override void OnUnregistering()
        {
            #region Object pooling된 transition용 RenderTexture해제
            if(prevRT.texture is RenderTexture rt)
            {
                rt.Release();
            }
            #endregion

            #region 임시로 생성된 ProgressMap오브젝트 해제
            RenderTexture nextRenderTexture = nextRT.texture as RenderTexture;
            if (nextRenderTexture != null)
            {
                nextRenderTexture.Release();
            }

            if (chore != null && chore.IsExecuting)
            {
                chore.Cancel();
            }
            #endregion

            if(GameSystem.FindModule<TutorialModule>().HideBackButton() ||
                JoinBattleLineModule.IsTutorial)
            {
                new UIHistoryModule.SetBackButton
                {
                    LockSceneTranslate = false
                }
                .Dispatch();
            }
        }
        #endregion

        /// <summary>
        /// Builds the first page: the page holding stageID or, with null, the page of the next
        /// stage to play. A stageID past the last stage returns without building anything, so
        /// currentStageMap keeps its previous value, which may be null.
        /// </summary>
        public void Initialize(int? stageID)
        {
            CampaignStageGroupData stageGroupData;
            if (stageID.HasValue)
            {
                if (stageID > CampaignStageDataManager.GetLastStageID())
                {
                    return;
                }

                stageGroupData = CampaignStageDataManager.
                    GetStageGroupDataByStageID(stageID.Value);
            }
            else
            {
                var succedingStageID = CampaignStageDataManager.GetSucceedingStageID();
                stageGroupData = CampaignStageDataManager.
                    GetStageGroupDataByStageID(succedingStageID);
            }

            currentStageMap = CreateStageMap(stageGroupData);
        }

        /// <summary>
        /// sizeDelta is truncated to whole pixels, so a 1920.6 by 1080 canvas gives 1920 by 1080
        /// textures.
        /// </summary>
        private void InitializeTransition()
        {
            // Resolution 대응을 위해 include된 Canvas객체의 RecTransform을 사용
            var rt = canvas.GetComponent<RectTransform>();

            #region Transition용 RenderTexture 생성
            prevRT.rectTransform.sizeDelta = rt.sizeDelta;
            prevRT.texture = new RenderTexture( //Depth buffer bits = 24
                (int)rt.sizeDelta.x, (int)rt.sizeDelta.y, 24);

            nextRT.rectTransform.sizeDelta = rt.sizeDelta;
            nextRT.texture = new RenderTexture(
                (int)rt.sizeDelta.x, (int)rt.sizeDelta.y, 24);
            #endregion

            #region 전환연출 관련 Object Hide
            // Hidden until Transit or StartStage needs them.
            transition.SetActive(false);
            inputBlock.SetActive(false);
            #endregion
        }

        /// <summary>
        /// Unknown stage IDs are ignored. A stage on the shown page starts after TRANSITION_DELAY
        /// with input blocked; a stage on another page first plays the node path animation and page
        /// transition in SequentialMove, and starts from its completion callback.
        /// </summary>
        public void StartStage(int stageID)
        {
            if(!CampaignStageDataManager.ContainsStageData(stageID))
            {
                return;
            }
            
            var stageGroupData = CampaignStageDataManager.GetStageGroupDataByStageID(stageID);
            if(currentStageMap.Data.Page == stageGroupData.Page)
            {
                inputBlock.SetActive(true);
                DOVirtualEx.DelayedCallFix(TRANSITION_DELAY, () =>
                {
                    inputBlock.SetActive(false);
                    StartStageInternal(stageID);
                });
            }
            else
            {
                chore = Chore.Execute(SequentialMove(
                    stageGroupData.Page, currentStageMap.Data.GetNodePath(),
                    onCompleteAction: () =>
                    {
                        StartStageInternal(stageID);
                    }));
            }
        }

        /// <summary>
        /// For the tutorial stage while the tutorial runs, switches to registration instead of
        /// starting anything. Otherwise, a stage with intro comics opens the comics scene and
        /// passes a duel-creating action only for battle stages, so a non-battle comics stage
        /// starts no duel; a stage without comics creates its duel directly.
        /// </summary>
        private void StartStageInternal(int stageID)
        {
            if(stageID == JoinBattleLineModule.TUTORIAL_CAMPAIGN_ID && JoinBattleLineModule.IsTutorial)
            {
                GameSystem.Dispatch(new MVStateModule.SwitchToState(
                    MVStateModule.State.Registration));
                return;
            }

            var stageData = CampaignStageDataManager.GetStageDataByID(stageID);

            if (stageData.IsIntroComics())
            {
                Action action = null;
                if (stageData.IsBattle)
                {
                    action = () =>
                    {
                        DuelFactory.CreateDuel(stageData);
                    };
                }

                GameSystem.Dispatch(new MVStateModule.SwitchToCampaignComics
                {
                    SceneName = stageData.Comics,
                    ComicsStageID = stageData.ID,
                    NextAction = action
                });
            }
            else
            {
                DuelFactory.CreateDuel(stageData);
            }
        }

        /// <summary>
        /// Instantiates a page under progressMap, resets its local transform and records its page
        /// number in PlayerPrefs as the last accessed page. The caller keeps the old page and
        /// decides when to destroy it.
        /// </summary>
        private StageMap CreateStageMap(CampaignStageGroupData stageGroupData)
        {
            var newStageMap = Instantiate(stageMapPrefab, progressMap.transform);
            newStageMap.transform.localScale = Vector3.one;
            newStageMap.Initialize(stageGroupData);

            newStageMap.transform.localPosition = Vector3.zero;
            newStageMap.transform.localRotation = Quaternion.identity;

            PlayerPrefs.SetInt("LastAccessedCampaignPageNo", stageGroupData.Page);

            return newStageMap;
        }

        /// <summary>
        /// Pulses each node on the path: scale to 2 in 0.15 s, back to 1 in 0.1 s, then one extra
        /// frame, so three nodes take about 0.75 s plus frames. A reachable nextPageNo then gets a
        /// new page and a transition, with onCompleteAction run after it; an unreachable one only
        /// waits half a second and dispatches the continue message, without running
        /// onCompleteAction.
        /// </summary>
        private IEnumerator SequentialMove(int nextPageNo,
            List<CampaignStageGroupData.Node> path = null, Action onCompleteAction = null)
        {
            foreach(var node in path)
            {
                var nodeObject = currentStageMap.FindStageItem(node.Number).transform;
                var tweener = nodeObject.DOScale(2f, 0.15f).SetEase(Ease.OutBack).Play();

                while(!tweener.IsComplete())
                {
                    yield return null;
                }

                tweener = nodeObject.DOScale(1f, 0.1f).SetEase(Ease.InOutQuint).Play();
                while (!tweener.IsComplete())
                {
                    yield return null;
                }

                yield return null;
            }

            blockingMask.SetActive(false);
            if(ZenviRen.Data.DB.CampaignStageDataManager.IsReachableStageGroupData(nextPageNo))
            {
                var nextStageGroupData = CampaignStageDataManager.GetStageGroupData(nextPageNo);
                var region = CreateStageMap(nextStageGroupData);

                yield return Transit(currentStageMap.gameObject, region.gameObject, () =>
                {
                    currentRegion.gameObject.SetActive(false);
                    Destroy(currentRegion);
                    currentRegion = region;

                    onCompleteAction?.Invoke();
                });
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                GameSystem.Dispatch(continueMessage);
            }
        }

        private IEnumerator Transit(GameObject prev, GameObject next, Action onCompleteAction)
        {
            prev.SetActive(true);
            prev.transform.SetAsLastSibling();
            // Waits one update so prev is active and drawn before its capture.
            yield return Melvezo.WaitFor.Update();

            #region 전환연출 Asset 세팅
            prevRT.material = Transition.Single.GetData(
                Transition.EffectType.SimpleCrossFade).PrevImageMaterial;
            nextRT.color = Transition.Single.GetData(
                Transition.EffectType.SimpleCrossFade).NextImageInitColor;
            #endregion

            #region Capturing Scene
            // Moving prev first among siblings lets next draw over it, so the capture with next
            // hidden shows the old page alone and the capture with next shown shows the new page
            // on top.
            prev.transform.SetAsFirstSibling();
            {
                next.SetActive(false);

                CameraTool.CaptureSceneScreen(prevRT, camera);

                next.SetActive(true);

                CameraTool.CaptureSceneScreen(nextRT, camera);
            }
            #endregion

            #region 전환연출 Asset 세팅 II
            var effectData = Transition.Single.GetData(Transition.EffectType.SimpleCrossFade);
            prevRT.color = effectData.PrevImageInitColor;
            nextRT.material = effectData.NextImageMaterial;
            transition.SetActive(true);
            #endregion

            #region 전환연출 버튼 이벤트 전달
            // The completion callback hides the overlay and dispatches the continue message before
            // running onCompleteAction.
            effectData.BeginTransit(prevRT, nextRT, null, () =>
            {
                transition.SetActive(false);
                GameSystem.Dispatch(continueMessage); // 전환연출 후속 작업 완료
                onCompleteAction();
            });
            #endregion

            // Waits for that continue message, so the chore running this coroutine ends only after
            // the effect finishes.
            yield return Melvezo.WaitFor.Message<WorldmapContinueMessage>();
        }

        /// <summary>
        /// Checks the unlock query for the stage; an unanswered query or an unavailable stage is
        /// ignored. An available stage starts at once, without the page change or delay that
        /// StartStage applies.
        /// </summary>
        [Handler]
        private void OnStartCampain(StageInfoScrollItem.StartCampain msg)
        {
            UnlockMessage.IsAvailableProgressQuery query;

            var stageID = msg.StageID;
            query = new UnlockMessage.IsAvailableProgressQuery(stageID.ToString());

            if (query.Query() == false)
            {
                return;
            }

            if (!query.IsAvailable)
            {
                return;
            }

            StartStageInternal(stageID);
        }

        [Handler]
        private void OnProgressMapBeginDragged(DragAssistant.BeginDragged msg)
        {
            beginDraggedPosition = msg.Data.position;
        }

        /// <summary>
        /// Each Dragged event past the threshold calls ChangeChapter, which activates inputBlock,
        /// so later events of the same drag are dropped while the transition runs. Example:
        /// dragging from x 500 to x 350 gives move.x -150 and direction -1, and 150 exceeds a 108
        /// threshold, so the next page is requested.
        /// </summary>
        [Handler]
        private void OnProgressMapDraged(DragAssistant.Dragged msg)
        {
            if(inputBlock.activeInHierarchy)
            {
                return;
            }
            
            var move = msg.Data.position - beginDraggedPosition;
            var direction = Mathf.Sign(move.x);
            if(direction * move.x <= SWIPE_TOLERANCE) // 최소 이동 픽셀
            {
                return;
            }

            var pageNo = currentStageMap.Data.Page;
            if (direction < 0) // 우측으로 이동
            {
                pageNo++; // 다음 페이지로 이동
            }
            else // 좌측으로 이동
            {
                pageNo--; // 이전 페이지로 이동
            }
            ChangeChapter(pageNo);
            // Same reachability check that ChangeChapter applies, so the sound plays only when a
            // page change actually started.
            if (ZenviRen.Data.DB.CampaignStageDataManager.IsReachableStageGroupData(pageNo))
            {
                SoundModule.PlaySoundGroup("UI_Page_TurnOver");
            }
        }

        [Handler]
        private void OnChangeChapter(StageMap.ChangeChapter msg)
        {
            if(inputBlock.activeInHierarchy)
            {
                return;
            }

            ChangeChapter(msg.PageNo);
        }

        /// <summary>
        /// Builds the map on demand when no page exists yet, using the next stage to play; returns
        /// false when the current page has no item for the stage number.
        /// </summary>
        [Handler]
        private bool OnQuery(FindStageObjectQuery query)
        {
            // WorldmapMainModule may not be initialized.
            if (currentStageMap == null)
            {
                Initialize(null);
            }

            var obj = currentStageMap.FindStageItem(query.StageNumber);
            if (obj == null)
            {
                return false;
            }

            query.FoundGameObject = obj;
            return true;
        }

        /// <summary>
        /// Unreachable pages are ignored. Otherwise the new page is created at once, but the old
        /// one is destroyed and input unblocked only after the transition finishes, so
        /// currentStageMap still points at the old page during the effect.
        /// </summary>
        private void ChangeChapter(int pageNo)
        {
            if (ZenviRen.Data.DB.CampaignStageDataManager.IsReachableStageGroupData(pageNo) == false)
            {
                return;
            }
            inputBlock.SetActive(true);
            var stageGroup = CampaignStageDataManager.GetStageGroupData(pageNo);
            var stageMap = CreateStageMap(stageGroup);

            chore = Chore.Execute(Transit(currentStageMap.gameObject, stageMap.gameObject,
                () =>
                {
                    Destroy(currentStageMap.gameObject);
                    currentStageMap = stageMap;
                    inputBlock.SetActive(false);
                }));
        }
    }
}
