/*
 * Plays comic cutscene video, hiding the background download indicator while enabled and restoring
 * it when disabled; when there is not enough space, it dispatches a message to move to the next
 * comic page.
 */
using ZenviRen;
using UnityEngine;
using UnityEngine.Video;

namespace CientMV.Cutscene
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(VideoPlayer))]
    public class ComicsVideoPlayerHelper : VideoPlayerHelper
    {
        private void SkipComicsPage()
        {
            new OnGraphStartMessage().Dispatch("MoveToNextPage");
        }

        private void Awake()
        {
            // Attached before AwakeInternal so the page skip is hooked up before base setup runs.
            WhenNotEnoughSpace += SkipComicsPage;

            AwakeInternal();
        }

        private void OnEnable()
        {
            new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = false }.Dispatch(null);
        }

        private void OnDisable()
        {
            new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = true }.Dispatch(null);
        }
    }
}
