/*
 * Prepares the asset bundle store and downloads missing bundles. Initialize fills three lists (the
 * app's, the local list and the server's or a fake server list), validates them into copy pairs
 * and a total size, and checks free space. It then copies bundled files from StreamingAssetsPath
 * into LocalBundleFullPath, rewrites the local list from the valid entries of bundleFiles and
 * fills bundle data. Both download methods report through the shared downloadProgressMsg, starting
 * from alreadyDownloadedSize, and retry after an error dialog until the files arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Melvezo;
using static Melvezo.HttpModule;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// 에셋번들(Asset Bundle)을 처리하는 모듈.
    /// </summary>
    public partial class AssetBundleModule : Module
    {
        /// <summary>
        /// 에셋번들(Asset Bundle) 초기화.
        /// </summary>
        public IEnumerator Initialize()
        {
            // In simulate mode nothing is loaded, copied or written.
            if (SimulateMode)
            {
                yield break;
            }

            // Each list is keyed by string and filled by its loader below.
            Dictionary<string, Melvezo.DLCMetaFile.ContentFile> appBundleFiles = new Dictionary<string, DLCMetaFile.ContentFile>();
            Dictionary<string, Melvezo.DLCMetaFile.ContentFile> serverBundleFiles = new Dictionary<string, DLCMetaFile.ContentFile>();

            Dictionary<string, Melvezo.DLCMetaFile.ContentFile> localBundleFiles = new Dictionary<string, DLCMetaFile.ContentFile>();

            yield return LoadAppBundleList(appBundleFiles);
            yield return LoadLocalBundleList(localBundleFiles);
            // With NoUpdate, the server list is filled by LoadFakeServerBundleList instead of
            // LoadServerBundleList.
            if (NoUpdate)
            {
                yield return LoadFakeServerBundleList(serverBundleFiles);
            }
            else
            {
                yield return LoadServerBundleList(serverBundleFiles);
            }

            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            long totalSize;
            // Fills files with (relative destination under LocalBundleFullPath, source path under
            // StreamingAssetsPath) pairs and sets totalSize.
            ValidateAndGatherFiles(appBundleFiles, localBundleFiles, serverBundleFiles, files, out totalSize);

            // The space check runs before any folder is deleted or any file is copied.
            yield return CheckFreeSpace(totalSize);

            yield return MoveIncludedAssetBundleFiles(files);

            // Must follow the copy step, since it records whichever bundleFiles entries are Valid
            // at that point.
            yield return SaveBundleFilesDataToLocalBundleList();

            yield return FillBundleDataWithoutDependency();
        }

        /// <summary>
        /// Entries whose Valid is false are skipped, so the new list names only usable bundles.
        /// </summary>
        private IEnumerator SaveBundleFilesDataToLocalBundleList()
        {
            DLCDef def = new DLCDef();
            def.Path = LocalBundleFullPath;
            DLCMetaFile metaFile = new DLCMetaFile(def);
            foreach (KeyValuePair<string, BundleFile> entry in this.bundleFiles)
            {
                if (!entry.Value.Valid)
                {
                    continue;
                }
                metaFile.Files.Add(entry.Value.Content);
            }

            // The list is written first, and only then is the no-backup flag set on that file.
            FileEx.WriteAllText(LocalBundleListPath, metaFile.ProduceContent());
            IOSDeviceEx.SetNoBackupFlag(LocalBundleListPath);
            yield break;
        }

        private IEnumerator MoveIncludedAssetBundleFiles(List<KeyValuePair<string, string>> files)
        {
            // buildGenInfo.txt 등 어떤 파일이 지워져야 할 경우 오류가 나게 되므로 추가 파일을 미리 지움.
            if (files.Count > 0 && Directory.Exists(LocalBundleFullPath))
            {
                // The whole local folder is removed before copying, so files left over from an
                // earlier install cannot remain beside the new copies. With nothing to copy it
                // holds only the stored bundles the lists have just marked valid: it is kept.
                Directory.Delete(LocalBundleFullPath, true);
            }

            // 다운로드된 번들들 파일들 덮어쓰기
            foreach (KeyValuePair<string, string> fileCopy in files)
            {
                string fromPath = Melvezo.UnityPath.Combine(this.StreamingAssetsPath, fileCopy.Value);
                string toPath = Melvezo.UnityPath.Combine(LocalBundleFullPath, fileCopy.Key);

                // Parent folders are created per file, because the whole local folder may just
                // have been deleted.
                string targetDirectory = Path.GetDirectoryName(toPath);
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                yield return CopyBundleFile(fromPath, toPath);
            }
        }

        private static IEnumerator CopyBundleFile(string fromPath, string toPath)
        {
            // On Android, streaming assets sit inside the package, so they are read through WWW
            // and written out as bytes instead of copied as a file.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(fromPath);
                yield return Melvezo.WaitFor.WWW(www);

                FileEx.WriteAllBytes(toPath, www.bytes);
            }
            else
            {
                // Waits one update before each copy, then overwrites any existing target.
                yield return Melvezo.WaitFor.Update();

                FileEx.Copy(fromPath, toPath, true);
            }
            IOSDeviceEx.SetNoBackupFlag(toPath);
        }

        public IEnumerator DownloadAssetBundleFiles(List<BundleFile> files, long totalSize)
        {
            downloadProgressMsg.TotalSize = totalSize;

            // Progress starts from bytes counted in earlier rounds, not from zero.
            long downloadedSize = alreadyDownloadedSize;

            LocalBundleListWriter localListWriter = new LocalBundleListWriter();

            string serverRootPath = ServerBundlePath;
            for (int i = 0; i < files.Count; ++i)
            {
                downloadProgressMsg.DownloadedSize = downloadedSize;
                downloadProgressMsg.Dispatch(null);

                DLCMetaFile.ContentFile content = files[i].Content;
                DownloadRequest request = new DownloadRequest()
                {
                    LocalPath = content.FullPath,
                    WebPath = UnityPath.WebCombine(serverRootPath, content.Path),
                    LocalAsCache = false,
                };

                // A per-iteration copy, so the callback adds this file's bytes to the total
                // reached before it began.
                long currentSize = downloadedSize;
                request.OnProgress = (r, downloaded, fileSize) =>
                {
                    this.downloadProgressMsg.DownloadedSize = currentSize + downloaded;
                    this.downloadProgressMsg.Dispatch(null);
                };

                // Allows about one second per 30 KB with a 60-second floor: a 3,145,728-byte file
                // gets about 102 seconds, and anything under 1,843,200 bytes gets 60.
                request.TimeoutSecond = Mathf.Max(60, content.Size / (30 * 1024));

                files[i].Downloading = true;
                yield return Melvezo.WaitFor.Reply(request);
                files[i].Downloading = false;

                if (!request.Success)
                {
                    UnityEngine.Debug.LogErrorFormat("Can't download {0}. retry.", request.WebPath);
                    yield return ShowErrorDialogForRetry(ErrorSituation.DownloadFail);
                    // Decrementing i cancels the loop's ++i, so the same file is retried after the
                    // dialog, with no limit on attempts.
                    --i;
                    continue;
                }

                // A size that differs from the listed size counts as a failed download and is
                // retried the same way.
                if (request.Size != content.Size)
                {
                    UnityEngine.Debug.LogErrorFormat("Download file size mismatch {0}. retry.", request.WebPath);
                    yield return ShowErrorDialogForRetry(ErrorSituation.DownloadFail);
                    --i;
                    continue;
                }

                downloadedSize += request.Size;

                // Valid is the flag SaveBundleFilesDataToLocalBundleList filters on.
                files[i].Valid = true;

                IOSDeviceEx.SetNoBackupFlag(request.LocalPath);

                //대규모 다운로드 끊기는 문제 수정
                localListWriter.Append(content);
            }
            // Disposed only after every file has been downloaded and appended.
            localListWriter.Dispose();
        }

        /// <summary>
        /// Hands all files to one AddAssetDownloadTask and repeats it with only the failed files
        /// until a round succeeds.
        /// </summary>
        public IEnumerator DownloadAssetBundleFilesReborn(List<BundleFile> files, long totalSize)
        {
            HashSet<AddAssetDownloadTask.TaskData> taskDatas = new HashSet<AddAssetDownloadTask.TaskData>();

            foreach (BundleFile file in files)
            {
                DLCMetaFile.ContentFile content = file.Content;
                taskDatas.Add(new AddAssetDownloadTask.TaskData(content.Path, content.Size, CalcPriorityOf(file)));
                file.Downloading = true;
            }

            // Held in the module field rather than a local, and set to null once every file has
            // succeeded.
            localListWriter = new LocalBundleListWriter();

            while (true)
            {
                AddAssetDownloadTask downloadContext = new AddAssetDownloadTask()
                {
                    SourceWebPath = ServerBundlePath,
                    DLCName = DlcName,
                    DownloadFiles = taskDatas,
                };

                // Progress is reset each round to alreadyDownloadedSize, which grows by the size
                // of the files finished in earlier rounds.
                downloadProgressMsg.TotalSize = totalSize;
                downloadProgressMsg.DownloadedSize = this.alreadyDownloadedSize;
                downloadProgressMsg.Dispatch(null);

                downloadContext.Dispatch(null);

                // Waits for the AllAssetDownloaded message; its Success flag ends the loop.
                ChoreSignalMessage<AllAssetDownloaded> atDownloadedMessage = Melvezo.WaitFor.Message<AllAssetDownloaded>(null);
                yield return atDownloadedMessage;

                if (atDownloadedMessage.Message.Success)
                {
                    localListWriter.Dispose();
                    localListWriter = null;
                    break;
                }

                UnityEngine.Debug.LogWarningFormat("Download fail {0} files. retry.", atDownloadedMessage.Message.FailedFiles.Count);

                HashSet<string> failedDownloadFilenames = new HashSet<string>();
                failedDownloadFilenames.AddRange(atDownloadedMessage.Message.FailedFiles);
                // Keeps only failed entries for the next round and adds each finished file's size
                // to alreadyDownloadedSize. For files of 10, 20 and 30 bytes with only the 20-byte
                // one failing, the set keeps that one entry and the size grows by 40.
                taskDatas.RemoveWhere(taskData =>
                {
                    if ( failedDownloadFilenames.Contains(taskData.Path) )
                    {
                        return false;
                    }
                    else
                    {
                        this.alreadyDownloadedSize += taskData.Size;
                        return true;
                    }
                });

                // The retry round starts only after the error dialog returns.
                yield return ShowErrorDialogForRetry(ErrorSituation.DownloadFail);
            }
        }
    }
}
