/*
 * Plays a scripted fly-through of detailed world-map regions, driven by a text path of nodes. Play
 * parses the path and starts the PlayInternal coroutine through Chore. PlayInternal loads one
 * region prefab at a time and decides per step what to do. If the region is the same, it slides
 * the region to the next location. If the region changes, it cross-fades between screen captures
 * of the old and new regions, which are held in two full-canvas RawImage overlays. Every wait on a
 * tween or fade ends when continueMessage is dispatched, and the completion callback is cleared
 * once it runs so that it fires at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.Worldmap
{
    public partial class WorldmapTransition : MonoBehaviour
    {
        /// <summary>
        /// Seconds the region takes to slide between two locations in the same region.
        /// </summary>
        private static readonly float CAMERA_MOVE_DURATION = 1.6f;
        private Chore chore;
        [SerializeField] private MessageBase continueMessage;
        private Camera gameCamera;
        private RawImage nextRT;
        private Action onCompleteAction;
        private RawImage prevRT;
        /// <summary>
        /// Seconds of pause before the first region and around each region change and the final
        /// fade-out.
        /// </summary>
        private static readonly float TRANSITION_DELAY = 2f;
        private class ContinueMessage : MessageBase { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            // Both render targets are sized to the parent canvas rect, so their textures match the
            // canvas rather than the screen.
            gameObject.GetOrAddComponent<RectTransform>().Stretch();
            var canvas = gameObject.GetComponentInParent<Canvas>();
            var canvasRect = canvas.GetComponent<RectTransform>();
            prevRT = CreateRenderTarget("PrevRT", canvasRect.rect.size);
            prevRT.SetActive(false);
            nextRT = CreateRenderTarget("NextRT", canvasRect.rect.size);
            nextRT.SetActive(false);
            gameCamera = Camera.main;
            // Falls back to the first camera in the scene when no camera is tagged as main.
            if (gameCamera == null)
            {
                gameCamera = Camera.allCameras[0];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            // Cancelling stops a running sequence. The completion callback is not invoked here.
            if (chore != null)
            {
                chore.Cancel();
            }
            // Releasing frees the GPU memory of the render textures created in CreateRenderTarget.
            var prevTexture = prevRT.texture as RenderTexture;
            if (prevTexture != null)
            {
                prevTexture.Release();
            }
            var nextTexture = nextRT.texture as RenderTexture;
            if (nextTexture != null)
            {
                nextTexture.Release();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RawImage CreateRenderTarget(string name_, Vector2 size)
        {
            var obj = new GameObject(name_);
            var rt = obj.AddComponent<RectTransform>();
            rt.SetParent(transform);
            rt.Stretch();
            var image = obj.AddComponent<RawImage>();
            // Uses a 24-bit depth buffer. The size is truncated to whole pixels, so a rect of
            // 1280.6 by 720 gives a 1280 by 720 texture.
            image.texture = new RenderTexture((int)size.x, (int)size.y, 24);
            return image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play(string pathString, Action onCompleteAction_ = null)
        {
            var path = ParsePathString(pathString);

            // An empty path finishes at once: the callback is invoked directly and never stored,
            // so a later Skip will not call it.
            if (path == null || path.Count == 0)
            {
                if (onCompleteAction_ != null)
                {
                    onCompleteAction_();
                }
                return;
            }

            onCompleteAction = onCompleteAction_;
            chore = Chore.Execute(PlayInternal(path));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<CampaignStageGroupData.Node> ParsePathString(string pathString)
        {
            var path = new List<CampaignStageGroupData.Node>();
            // Both the comma and the space characters act as separators and empty pieces are
            // dropped. So "a, b" and "a,b" both yield two nodes, and a URI cannot contain a space.
            var nodes = pathString.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (var uri in nodes)
            {
                path.Add(new CampaignStageGroupData.Node(uri));
            }
            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Skip()
        {
            if (chore != null)
            {
                chore.Cancel();
            }
            if (onCompleteAction != null)
            {
                onCompleteAction();
                onCompleteAction = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator PlayInternal(List<CampaignStageGroupData.Node> path)
        {
            yield return WaitFor.GameSeconds(TRANSITION_DELAY);

            var prev = CreateRegion(path[0].RegionName, path[0].LocationName);
            yield return TransitIn(prev);

            for (int i = 1; i < path.Count; ++i)
            {
                var prevNode = path[i - 1];
                var nextNode = path[i];
                // A region change swaps prefabs with a cross-fade. The old region is destroyed
                // only after the fade, because its capture is still on screen until then.
                if (prevNode.RegionName != nextNode.RegionName)
                {
                    yield return WaitFor.GameSeconds(TRANSITION_DELAY);

                    var next = CreateRegion(nextNode.RegionName, nextNode.LocationName);
                    yield return Transit(prev, next);
                    Destroy(prev);
                    prev = next;
                }
                else
                {
                    // Same region: the region is tweened so that the target location moves to the
                    // parent's origin, which mirrors the placement done in CreateRegion.
                    var prevLocation = prev.transform.FindChildByName(nextNode.LocationName);
                    var tweener = prev.transform.DOLocalMove(-prevLocation.localPosition, CAMERA_MOVE_DURATION, snapping: false);
                    tweener.SetEase(Ease.InOutExpo);
                    // The coroutine resumes only when this dispatch arrives after the tween ends.
                    tweener.OnComplete(() => GameSystem.Dispatch(continueMessage));
                    yield return WaitFor.Message<ContinueMessage>();
                }
            }

            yield return WaitFor.GameSeconds(TRANSITION_DELAY);
            yield return TransitOut(prev);
            yield return WaitFor.GameSeconds(TRANSITION_DELAY);

            if (onCompleteAction != null)
            {
                onCompleteAction();
                onCompleteAction = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GameObject CreateRegion(string regionName, string locationName)
        {
            var prefabPath = "Prefabs/DetailWorldmap/" + regionName;
            var prefab = BundleResources.Load<GameObject>(prefabPath);
            var obj = Instantiate(prefab, transform);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;

            // Offsets the region by the negated position of the named child, so that location sits
            // at the origin. For example, a child at (120, -40) puts the region at (-120, 40).
            if (locationName.IsNullOrEmpty())
            {
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {
                var location = obj.transform.FindChildByName(locationName);
                obj.transform.localPosition = -location.transform.localPosition;
            }
            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator Transit(GameObject prev, GameObject next)
        {
            {
                // Each region is toggled so that it is the only one visible while its capture is
                // taken. When this block ends, next is left active and prev inactive.
                prev.SetActive(true);
                next.SetActive(false);
                CameraTool.CaptureSceneScreen(prevRT, gameCamera);
                prev.SetActive(false);
                next.SetActive(true);
                CameraTool.CaptureSceneScreen(nextRT, gameCamera);
            }
            yield return CrossFade();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator TransitIn(GameObject next)
        {
            {
                next.SetActive(true);
                CameraTool.CaptureSceneScreen(nextRT, gameCamera);
                // Next is hidden during the fade and only shown after the overlays are gone.
                // Clearing prevRT to transparent makes the fade start from nothing.
                next.SetActive(false);
                CameraTool.ClearRenderTexture(prevRT, Color.clear);
            }
            yield return CrossFade();
            next.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator TransitOut(GameObject prev)
        {
            {
                prev.SetActive(true);
                CameraTool.CaptureSceneScreen(prevRT, gameCamera);
                prev.SetActive(false);
                // The cleared nextRT makes the last region fade to transparent, and prev stays
                // inactive afterwards.
                CameraTool.ClearRenderTexture(nextRT, Color.clear);
            }
            yield return CrossFade();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator CrossFade()
        {
            var data = Singleton<Transition>.Single.GetData(Transition.EffectType.SimpleCrossFade);

            prevRT.color = data.PrevImageInitColor;
            prevRT.material = data.PrevImageMaterial;
            nextRT.color = data.NextImageInitColor;
            nextRT.material = data.NextImageMaterial;
            prevRT.SetActive(true);
            // Moving prevRT and then nextRT to the end of the sibling list draws nextRT above
            // prevRT and both above any region.
            prevRT.transform.SetAsLastSibling();
            nextRT.SetActive(true);
            nextRT.transform.SetAsLastSibling();
            // BeginTransit is handed a completion action that dispatches continueMessage, which
            // ends the wait below. The overlays are then hidden, and the live region shows again.
            data.BeginTransit(prevRT, nextRT, null, () => GameSystem.Dispatch(continueMessage), 0f);
            yield return WaitFor.Message<ContinueMessage>();

            prevRT.SetActive(false);
            nextRT.SetActive(false);
        }
    }
}
