/*
 * Bridges asset downloads between Unity and the Android activity. AddAssetDownloadTask serializes
 * the file list and passes it to a native method, while DownloadForWindow runs the same kind of
 * task in a coroutine, one file at a time. Progress, per-file completion and the final result
 * reach listeners through three shared message objects (assetDownloadProgressMessage,
 * assetDownloadedMessage, allAssetDownloadedMessage). These are filled either by the coroutine or
 * by the handlers that parse bar-separated strings. The localized notification table is built and
 * sent natively before the first native task, while localizeStringDict is still empty.
 */
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ZenviRen;
using static ZenviRen.Data.DB;
using Melvezo;
using static Melvezo.HttpModule;
using UnityEngine;

namespace ZenviRen
{
    public partial class AssetDownloaderHandler : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareNotificationString()
        {
            // Every native call in this class first fetches UnityPlayer.currentActivity, and the
            // CallNative* methods are invoked on that activity object.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            // Builds one line per key as "key|translated text", joined with '\n' and with no
            // trailing newline. Storing the result in localizeStringDict keeps
            // AddAssetDownloadTask from building it again.
            localizeStringDict =
                $"{"Text/Push/AssetDownload/NotificationChannelProgress"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/NotificationChannelProgress")}\n"
                + $"{"Text/Push/AssetDownload/NotificationChannelComplete"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/NotificationChannelComplete")}\n"
                + $"{"Text/Push/AssetDownload/ContentName"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/ContentName")}\n"
                + $"{"Text/Push/AssetDownload/DownloadComplete"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadComplete")}\n"
                + $"{"Text/Push/AssetDownload/DownloadFailed"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadFailed")}\n"
                + $"{"Text/Push/AssetDownload/DownloadProgress"}|{LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadProgress")}";

            jo.Call("CallNativeMakeLocalizeStringTable", localizeStringDict);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAssetDownloadTask(AddAssetDownloadTask message)
        {
            // Makes sure the notification table has been sent natively before the first download
            // task is handed over.
            if (string.IsNullOrEmpty(localizeStringDict))
            {
                PrepareNotificationString();
            }

            string sourceWebPath = message.SourceWebPath;
            // Files are saved under <persistentDataPath>/DLC/<DLCName>, the same root that
            // DownloadForWindow uses.
            string dlcSavePath =
                UnityPath.PlatformCombine(PathEx.Combine(Application.persistentDataPath, "DLC"), message.DLCName);
            // Each file becomes "path|size|priority\n", with the priority written as its integer
            // value, and entries with a null or empty Path are skipped. For example, path
            // "a.bundle", size 2048 and priority 1 give "a.bundle|2048|1\n", and an empty list
            // gives an empty string.
            string fileInfo = message.DownloadFiles.Aggregate(string.Empty, (current, taskData) =>
                string.IsNullOrEmpty(taskData.Path)
                    ? current
                    : current + taskData.Path + '|' + taskData.Size + '|' + (int) taskData.Priority + '\n');

            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            // TotalSize is forwarded as given in the message and is not recomputed from the
            // filtered list.
            jo.Call("CallNativeDownloadAssetBundle", sourceWebPath, dlcSavePath, fileInfo, message.TotalSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator DownloadForWindow(AddAssetDownloadTask message)
        {
            // Downloads the files in order with a single reused DownloadRequest.
            // downloadedFileSize only sums files that finished with the expected size.
            long totalSize = message.TotalSize;
            int totalCount = message.DownloadFiles.Count;
            int currentCount = 0;
            long downloadedFileSize = 0;

            string webPath = message.SourceWebPath;
            string dlcSavePath = UnityPath.PlatformCombine(PathEx.Combine(Application.persistentDataPath, "DLC"),
                message.DLCName);
            DownloadRequest request = new DownloadRequest();
            // The callback reads downloadedFileSize through the closure, so CurrentSize is the
            // bytes of completed files plus the bytes of the file in progress.
            request.OnProgress = (_, downloaded, fileSize) =>
            {
                assetDownloadProgressMessage.CurrentFileDownloadedSize = downloaded;
                assetDownloadProgressMessage.CurrentFileSize = fileSize;
                assetDownloadProgressMessage.CurrentSize = downloadedFileSize + downloaded;
                assetDownloadProgressMessage.Dispatch(null);
            };

            assetDownloadedMessage.TotalSize = totalSize;
            assetDownloadedMessage.TotalCount = totalCount;

            var downloadFiles = message.DownloadFiles.ToList();

            var failCheck = new StringBuilder();

            for (int fileIndex = 0; fileIndex < downloadFiles.Count; fileIndex++)
            {
                var taskData = downloadFiles[fileIndex];
                // Allows one second per 30 KiB, with a minimum of 60. A 3 MiB file gives 3145728 /
                // 30720 = 102 seconds, and a 1 MiB file gives 34, which is raised to 60.
                request.TimeoutSecond = Mathf.Max(60, (int) (taskData.Size / (30 * 1024L)));
                request.LocalPath = PathEx.Combine(dlcSavePath, taskData.Path);
                request.WebPath = PathEx.Combine(webPath, taskData.Path);
                yield return WaitFor.Reply(request, null);

                // A failed or size-mismatched file is recorded in failCheck and the loop moves on
                // to the next file without changing the counts or CurrentSize.
                if (!request.Success)
                {
                    failCheck.Append(taskData.Path).Append('\n');
                    Debug.LogErrorFormat(
                        "Can't download {0}. retry.", request.WebPath);
                }
                else if (request.Size != taskData.Size)
                {
                    failCheck.Append(taskData.Path).Append('\n');
                    Debug.LogErrorFormat("Download file size mismatch {0}. retry.", request.WebPath);
                }
                else
                {
                    // Only verified files get the no-backup flag and count toward CurrentSize and
                    // CurrentCount.
                    IOSDeviceEx.SetNoBackupFlag(request.LocalPath);
                    downloadedFileSize += request.Size;

                    ++currentCount;

                    assetDownloadedMessage.CurrentSize = downloadedFileSize;
                    assetDownloadedMessage.CurrentCount = currentCount;
                    assetDownloadedMessage.DownloadedAssetName = taskData.Path;
                    assetDownloadedMessage.Dispatch(taskData.Path);
                }
            }

            // TrimEnd drops the final newline so Split yields no trailing empty entry. The list is
            // cleared because the message object is reused across runs.
            var failedFiles = failCheck.ToString().TrimEnd();
            allAssetDownloadedMessage.FailedFiles.Clear();
            if (!failedFiles.IsNullOrEmpty())
            {
                allAssetDownloadedMessage.FailedFiles.AddRange(failedFiles.Split('\n'));
            }

            // Success is reported only when no file was recorded as failed.
            allAssetDownloadedMessage.DispatchResult(allAssetDownloadedMessage.FailedFiles.IsEmpty(), null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFileDownloaded(string msg)
        {
            // Fields are
            // name|currentCount|totalCount|fileDownloaded|fileSize|currentSize|totalSize. Fields 3
            // and 4 are read only by the progress handler.
            var split = msg.Split(Separator.BAR_SEPARATORS);
            if (split.Length != 7)
                Debug.LogError("ABDown : OnFileDownloaded - 값 형식이 맞지 않습니다");

            assetDownloadedMessage.DownloadedAssetName = split[0];
            assetDownloadedMessage.CurrentCount = split[1].ToInt();
            assetDownloadedMessage.TotalCount = split[2].ToInt(int.MaxValue);
            assetDownloadedMessage.CurrentSize = split[5].ToLong();
            assetDownloadedMessage.TotalSize = split[6].ToLong();
            assetDownloadedMessage.Dispatch(assetDownloadedMessage.DownloadedAssetName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFileDownloadProgress(string msg)
        {
            // Uses all seven fields, including the current file's downloaded and total bytes.
            var split = msg.Split(Separator.BAR_SEPARATORS);
            if (split.Length != 7)
                Debug.LogError("ABDown : OnFileDownloadProgress - 값 형식이 맞지 않습니다");

            assetDownloadProgressMessage.DownloadedAssetName = split[0];
            assetDownloadProgressMessage.CurrentCount = split[1].ToInt();
            assetDownloadProgressMessage.TotalCount = split[2].ToInt(int.MaxValue);
            assetDownloadProgressMessage.CurrentFileDownloadedSize = split[3].ToLong();
            assetDownloadProgressMessage.CurrentFileSize = split[4].ToLong();
            assetDownloadProgressMessage.CurrentSize = split[5].ToLong();
            assetDownloadProgressMessage.TotalSize = split[6].ToLong();
            assetDownloadProgressMessage.Dispatch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFinishAllDownloadTask(string msg)
        {
            // A message that starts with "error" means failure, and the text after "error\n" holds
            // one failed path per line. On success FailedFiles stays empty.
            bool success = !msg.StartsWith("error");
            allAssetDownloadedMessage.FailedFiles.Clear();

            if (!success)
            {
                var data = msg.RemovePrefix("error\n").Split('\n');
                allAssetDownloadedMessage.FailedFiles.AddRange(data);
            }

            allAssetDownloadedMessage.DispatchResult(success, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplicationPause(bool pause)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // Sends 1 for pause and 0 for resume.
            jo.Call("CallNativeSetPause", !pause ? 0 : 1);
        }
    }
}
