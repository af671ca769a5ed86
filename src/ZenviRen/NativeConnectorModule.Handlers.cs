using UnityEngine;

namespace ZenviRen
{
    internal partial class NativeConnectorModule
    {
        /// <summary>
        /// The "NativeConnector" object that receives the native plug-ins' callbacks.
        /// </summary>
        private GameObject nativeConnectorObject;
        private AssetDownloaderHandler downloaderHandler;
        private DeviceInformationHandler deviceInformationHandler;
    }
}
