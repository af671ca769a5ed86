/*
 * Runs a module that keeps one persistent "NativeConnector" GameObject with a downloader component
 * and a device-information component. On Android and iOS it answers device queries for free
 * storage, available memory and total memory. AddAssetDownloadTask messages are merged by source
 * path plus DLC name into a dictionary, and LastUpdate hands each merged task to the downloader
 * and empties the dictionary. Language-change and focus messages are forwarded to the downloader.
 * OnRegistered must run before any handler, because Init creates the dictionary and both
 * components.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen
{
    internal partial class NativeConnectorModule : Module
    {
        /// <summary>
        /// 플러그인 다운로더 사용 여부
        /// </summary>
        public bool UsePlugInDownloader { get; set; } = true;

        /// <summary>
        /// 추가된 Task 캐시 객체
        /// </summary>
        private Dictionary<string, AddAssetDownloadTask> addedAssetDownloadTasks;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NativeConnectorModule()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            base.OnRegistered();

            Init();
        }

        /// <summary>
        /// 최초 생성
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init()
        {
            // An existing object is reused rather than duplicated, and only a newly created object
            // is marked DontDestroyOnLoad.
            nativeConnectorObject = GameObjectEx.Find("NativeConnector");
            if (nativeConnectorObject == null)
            {
                nativeConnectorObject = new GameObject("NativeConnector");
                Object.DontDestroyOnLoad(nativeConnectorObject);
            }

            addedAssetDownloadTasks = new Dictionary<string, AddAssetDownloadTask>();
            ConnectNativeHandler();
        }

        /// <summary>
        /// 연동을 원하는 핸들러 연동
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectNativeHandler()
        {
            downloaderHandler = nativeConnectorObject.GetOrAddComponent<AssetDownloaderHandler>();
            deviceInformationHandler = nativeConnectorObject.GetOrAddComponent<DeviceInformationHandler>();

            // Starts the downloader unpaused. After this, the focus handler drives the pause
            // state.
            downloaderHandler.SetApplicationPause(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void LastUpdate()
        {
            base.LastUpdate();

            // The dictionary is cleared only after the loop, because removing entries while
            // enumerating a Dictionary throws.
            if (addedAssetDownloadTasks.Count > 0)
            {
                foreach (var taskPair in addedAssetDownloadTasks)
                {
                    downloaderHandler.AddAssetDownloadTask(taskPair.Value);
                }

                addedAssetDownloadTasks.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool Handler(GetDeviceUsableStorageByteSize query)
        {
            // Off mobile, the handler returns false and leaves the query's size field unset.
            if (UnityPlatform.IsForAndroid == false && UnityPlatform.IsForIOS == false)
            {
                return false;
            }

            query.DeviceFreeSpaceSize = deviceInformationHandler.GetAvailableStorageByteSize(query.IsExternalStorage);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool Handler(GetDeviceAvailableMemoryByteSize query)
        {
            if (!UnityPlatform.IsForIOS && !UnityPlatform.IsForAndroid)
            {
                return false;
            }

            query.DeviceAvailableMemoryByteSize = deviceInformationHandler.GetAvailableMemoryByteSize();

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool Handler(GetDeviceTotalMemoryByteSize query)
        {
            if (!UnityPlatform.IsForIOS && !UnityPlatform.IsForAndroid)
            {
                return false;
            }

            query.DeviceTotalMemoryByteSize = deviceInformationHandler.GetTotalMemoryByteSize();

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler(AddAssetDownloadTask message)
        {
            Debug.Log("DLSService - [Handler]AddAssetDownloadTask");

            // The key is the plain concatenation of the two strings with no separator, so source
            // path "dl/" with DLC "pack1" gives "dl/pack1".
            var name = message.SourceWebPath + message.DLCName;

            // 캐시에 있으면 캐시된것에 리스트만 합침
            if (addedAssetDownloadTasks.ContainsKey(name))
            {
                // The snapshot is taken before merging, so files added in this loop are not
                // searched. Two entries with the same Path in one incoming message are therefore
                // both added.
                var cachedData = addedAssetDownloadTasks[name].DownloadFiles.ToArray();
                foreach (var newFile in message.DownloadFiles)
                {
                    var findData = System.Array.Find(cachedData, x => x.Path == newFile.Path);
                    if (findData == null)
                    {
                        // 같은 조각이 없다면 추가
                        addedAssetDownloadTasks[name].DownloadFiles.Add(newFile);
                    }
                    else
                    {
                        // 같은 조각이 있다면 우선순위를 올림
                        if (findData.Priority < newFile.Priority)
                        {
                            // Example: a cached file has priority 1 and a new one with the same
                            // path has priority 3, so both priority and size take the new values.
                            // An equal or lower priority leaves the cached entry unchanged.
                            findData.Priority = newFile.Priority;
                            findData.Size = newFile.Size;
                        }
                    }
                }
            }
            else
            {
                // 캐쉬에 없으면 캐시에 넣어줌
                addedAssetDownloadTasks[name] = message;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler(ChangeLanguageMessage message)
        {
            if (downloaderHandler != null)
            {
                downloaderHandler.PrepareNotificationString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler(Melvezo.InitialExecution.Focused msg)
        {
            // Losing focus pauses the downloader, and regaining focus unpauses it.
            downloaderHandler.SetApplicationPause(!msg.Focus);
        }
    }
}
