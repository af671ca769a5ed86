/*
 * References to three confirm windows on the asset bundle waiting screen, each tagged with its
 * scene path through Melvezo's SceneObject attribute.
 */
namespace ZenviRen
{
	partial class DownloadConfirmWindowController
	{
		[Melvezo.SceneObject("AssetBundleWaiting/DownloadConfirmWindow")]
		UnityEngine.GameObject window;

		[Melvezo.SceneObject("AssetBundleWaiting/RetryConfirmWindow")]
		UnityEngine.GameObject retryWindow;

		[Melvezo.SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow")]
		UnityEngine.GameObject playWindow;
	}
}
