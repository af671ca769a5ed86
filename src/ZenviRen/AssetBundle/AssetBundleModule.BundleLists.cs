/*
 * Builds path-keyed dictionaries of bundle entries from three sources: a list file on local disk,
 * a list downloaded over HTTP, and the list shipped with the app. Each loader is a coroutine that
 * fills a dictionary the caller passes in, adding or overwriting entries by path. The HTTP load
 * keeps retrying until it succeeds and shows an error prompt after each failure. A small writer
 * appends entries to the local list file one line at a time, and the nested message and query
 * types carry loading state and download size.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Melvezo;
using Silvervine;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;
using UnityEngine.SceneManagement;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Module
    {
        //-------------------------------------------------
        // Public methods 
        //-------------------------------------------------
        public class CloseAssetBundleWaitingMessage : MessageBase { }
        public class StartInitRelatedModulesAfterSettleBundlesMessage : MessageBase { }
        public class EndInitRelatedModulesAfterSettleBundlesMessage : MessageBase { }
        public class LoadingCompleteMessage : MessageBase { }
        public class DownloadableAssetBundleSizeMessage : MessageBase
        {
            public long DownloadTotalSize;
        }
        public class TryGetDownloadableAssetBundleSizeQuery : QueryBase
        {
            [QueryReply]
            public long DownloadTotalSize;
        }
        public class AllowToGoAfterLoadingStepQuery : QueryBase
        {
            public bool IsAllowed;
        }
        public class StartPlayMessage : MessageBase { }

        private class WaitDownloadConfirmMessage : MessageBase { }
        /// <summary>
        /// Maps the error to a translation key; any other error value leaves the key empty and
        /// returns at once. When IsReady is true it opens a modal dialogue and waits only half a
        /// second, not for the user. Otherwise it sends a retry confirmation request and waits
        /// until that request is answered.
        /// </summary>
        private IEnumerator ShowErrorDialogForRetry(ErrorSituation error)
        {
            var msg = string.Empty;
            switch (error)
            {
                case ErrorSituation.NotEnoughFreespace:
                    msg = "Text/AssetBundle/Popup/CheckFreespaceFail";
                    break;
                case ErrorSituation.DownloadFail:
                    msg = "Text/AssetBundle/Popup/DownloadFail";
                    break;
            }
            if (string.IsNullOrEmpty(msg))
                yield break;

            if (IsReady)
            {
                new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText(msg),
                }.Dispatch();

                yield return WaitFor.Seconds(0.5f);
            }
            else
            {
                DownloadConfirmWindowController.RetryConfirmRequest request 
                    = new DownloadConfirmWindowController.RetryConfirmRequest();
                request.RetryMessage = LocalizationDataRepository.TranslateText(msg);
                yield return WaitFor.Reply(request);
            }
        }

        public class DownloadAdditionalComplete : MessageBase { }

        //-------------------------------------------------
        // Private methods 
        //-------------------------------------------------
        private IEnumerator LoadLocalBundleList(Dictionary<string, DLCMetaFile.ContentFile> localBundleFiles)
        {
            // If the list file is missing, the dictionary is cleared. If the file exists, entries
            // already in the dictionary are kept unless a parsed entry has the same path and
            // overwrites them.
            if (File.Exists(LocalBundleListPath))
            {
                var text = File.ReadAllText(AssetBundleModule.LocalBundleListPath);
                DLCMetaFile localBundleFile = new DLCMetaFile(new DLCDef { Path = AssetBundleModule.LocalBundleFullPath });
                localBundleFile.Parse(text);
                foreach (var f in localBundleFile.Files)
                {
                    // Entries whose file is no longer on disk are skipped, so the dictionary only
                    // holds bundles that can actually be opened.
                    if (File.Exists(f.FullPath))
                    {
                        localBundleFiles.AddOrUpdate(f.Path, f);
                    }
                }
            }
            else
            {
                localBundleFiles.Clear();
            }

            yield break;
        }

        private IEnumerator LoadServerBundleList(Dictionary<string, DLCMetaFile.ContentFile> serverBundleFiles)
        {
            var bundleListPath = ServerBundleListPath;
            Melvezo.HttpModule.LoadRequest loadRequest;
            // The loop has no attempt limit, so this coroutine does not finish until the list has
            // been downloaded. Each failure logs an error and waits on the retry prompt before a
            // fresh request is built.
            do
            {
                loadRequest = new Melvezo.HttpModule.LoadRequest() { WebPath = bundleListPath };
                yield return Melvezo.WaitFor.Reply(loadRequest);
                if (loadRequest.Success == false)
                {
                    Debug.LogErrorFormat("Can't download {0} Must need it, retry.", bundleListPath);
                    yield return ShowErrorDialogForRetry(ErrorSituation.DownloadFail);
                }
            }
            while (loadRequest.Success == false);

            if (loadRequest.Success)
            {
                // The downloaded text is parsed against the local bundle path, and no on-disk
                // existence check is made, unlike in the local and app loaders.
                DLCMetaFile serverBundleFile = new DLCMetaFile(new DLCDef { Path = AssetBundleModule.LocalBundleFullPath });
                serverBundleFile.Parse(loadRequest.UTF8StringData);
                foreach (var f in serverBundleFile.Files)
                {
                    serverBundleFiles.AddOrUpdate(f.Path, f);
                }
            }
        }

        private IEnumerator LoadAppBundleList(Dictionary<string, DLCMetaFile.ContentFile> appBundleFiles)
        {
            var bundleListPath = AssetBundleModule.AppBundleListPath;
            string bundleListText = null;
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                WWW bundleList = new WWW(bundleListPath);
                yield return Melvezo.WaitFor.WWW(bundleList);
                bundleListText = bundleList.text;
            }
            else if (File.Exists(AssetBundleModule.AppBundleListPath))
            {
                bundleListText = File.ReadAllText(bundleListPath);
            }
            else
            {
                appBundleFiles.Clear();
                yield break;
            }

            DLCMetaFile appBundleFile = new DLCMetaFile(new DLCDef { Path = AssetBundleModule.AppBundlePath });
            appBundleFile.Parse(bundleListText);
            foreach (var f in appBundleFile.Files)
            {
                // On Android every parsed entry is kept without an existence check. On other
                // platforms an entry is kept only if its FullPath exists.
                if (UnityEngine.Application.platform == RuntimePlatform.Android)
                {
                    Melvezo.DictionaryExtMethod.AddOrUpdate(appBundleFiles, f.Path, f);
                }
                else if (File.Exists(f.FullPath))
                {
                    Melvezo.DictionaryExtMethod.AddOrUpdate(appBundleFiles, f.Path, f);
                }
            }
        }

        private IEnumerator LoadServerStaticBundleList(Dictionary<string, DLCMetaFile.ContentFile> serverBundleFiles)
        {
            // Set when the app list file is missing on a non-Android platform, so parsing is
            // skipped after the dictionary is cleared.
            bool isEmptyBundleList = false;

            {
                // This reads the same app-packaged list as LoadAppBundleList, but parses it
                // against the local bundle path instead of the app bundle path.
                var bundleListPath = AssetBundleModule.AppBundleListPath;
                string bundleListText = null;
                if (UnityEngine.Application.platform == RuntimePlatform.Android)
                {
                    WWW bundleList = new WWW(bundleListPath);
                    yield return Melvezo.WaitFor.WWW(bundleList);
                    bundleListText = bundleList.text;
                }
                else if (File.Exists(AssetBundleModule.AppBundleListPath))
                {
                    bundleListText = File.ReadAllText(bundleListPath);
                }
                else
                {
                    serverBundleFiles.Clear();
                    isEmptyBundleList = true;
                }

                if (isEmptyBundleList == false)
                {
                    DLCMetaFile serverBundleFile = new DLCMetaFile(new DLCDef { Path = AssetBundleModule.LocalBundleFullPath });
                    serverBundleFile.Parse(bundleListText);
                    foreach (var f in serverBundleFile.Files)
                    {
                        if (UnityEngine.Application.platform == RuntimePlatform.Android)
                        {
                            Melvezo.DictionaryExtMethod.AddOrUpdate(serverBundleFiles, f.Path, f);
                        }
                        else if (File.Exists(f.FullPath))
                        {
                            Melvezo.DictionaryExtMethod.AddOrUpdate(serverBundleFiles, f.Path, f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The file is opened in append mode when the writer is constructed, so a new instance adds
        /// to an existing list rather than replacing it.
        /// </summary>
        private class LocalBundleListWriter : IDisposable
        {
            StreamWriter writer = new StreamWriter(LocalBundleListPath, true);
            public void Dispose()
            {
                // Close and Dispose are both called.
                writer.Close();
                writer.Dispose();
            }
            public void Append(DLCMetaFile.ContentFile f)
            {
                // No separator is written between hash and size, so the size is right-aligned in a
                // 12-character field. For example, a size of 1234 becomes eight spaces followed by
                // 1234. Flushing after each line writes every entry to disk as soon as it is
                // appended.
                writer.WriteLine($"{f.Hash}{f.Size,12} {f.Path}");
                writer.Flush();
            }
        }
    }
}
