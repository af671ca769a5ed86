/*
 * Builds, on registration, a persistent screen-space canvas holding a hidden loading icon and a
 * full-stretch input-blocking layer, then toggles them on Show and Hide messages. Show starts a
 * delayed routine that reveals the icon and sets input blocking; Hide cancels any pending routine,
 * hides the icon and turns blocking off. While showChore is non-null, later Show messages are
 * ignored, so only a Hide lets a new Show take effect.
 */
using System.Collections;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;
using ScreenEx = IxmeZa.ScreenEx;

namespace ZenviRen.UI
{
	public partial class WaitingIndicatorModule : Module
	{
		private GameObject loadingIcon;
		public class Show : MessageBase
		{
			public float Delay;
			public bool InputBlock;
		}

		public class Hide : MessageBase
		{
		}

		private Transform root;
		private Canvas canvas;
		private RaycastTarget inputBlockRaycast;
		private Chore showChore;

		public override void OnRegistered()
		{
			base.OnRegistered();

			GameObject canvasObject = new GameObject("WaitingIndicatorCanvas");
			canvasObject.layer = LayerMask.NameToLayer("UI");
			Object.DontDestroyOnLoad(canvasObject);
			canvas = canvasObject.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			// Order 999 draws this canvas above canvases with lower sorting orders.
			canvas.sortingOrder = 999;
			UpdateCanvasCamera();
			CanvasScaler scaler = canvasObject.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = ScreenEx.DEFAULT_SCREEN_SIZE;
			scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

			// 16:9 높은 화면 비율(18:9...)로 갈수록 상하단을 제외한 씬 영역이 더 늘어나도록
			canvasObject.AddComponent<GraphicRaycaster>();

			GameObject notchSupport = new GameObject("NotchSupport");
			notchSupport.transform.SetParent(canvasObject.transform, false);
			notchSupport.AddComponent<NotchSupport>();
			root = notchSupport.transform;

			// 빈번하게 호출되는 로딩 UI의 경우 prefab 을 캐싱시켜 재사용하도록 함.
			// 그리고 불필요하게 에셋번들에서 로딩하지 않도록 함.
			// 이렇게 하려면 Resources 폴더에 저장해야함.
			GameObject loadingIconPrefab = Resources.Load<GameObject>("Prefabs/UI/LoadingIcon");
			// The icon is instantiated once here and then only toggled active, never re-created.
			loadingIcon = Object.Instantiate(loadingIconPrefab, root);
			loadingIcon.SetActive(false);

			GameObject commonLayer = new GameObject("CommonLayer");
			commonLayer.transform.SetParent(root);
			var layerRtrans = commonLayer.GetOrAddComponent<RectTransform>();
			layerRtrans.localPosition = Vector3.zero;
			layerRtrans.localRotation = Quaternion.identity;
			layerRtrans.localScale = Vector3.one;

			layerRtrans.anchorMin = Vector2.zero;
			layerRtrans.anchorMax = Vector2.one;
			layerRtrans.offsetMin = Vector2.zero;
			layerRtrans.offsetMax = Vector2.zero;

			// The clone copies commonLayer's full-stretch RectTransform, so the block covers the
			// whole root area.
			GameObject inputBlock = Object.Instantiate(commonLayer, root);
			inputBlock.name = "InputBlock";
			inputBlockRaycast = inputBlock.AddComponent<RaycastTarget>();
			inputBlockRaycast.enabled = false;

			showChore = null;
		}

		public override void OnUnregistering()
		{
			base.OnUnregistering();
		}

		/// <summary>
		/// Camera.main is the fallback; any UI-layer camera overrides it, and with several, the
		/// last one in Camera.allCameras wins.
		/// </summary>
		public void UpdateCanvasCamera()
		{
			canvas.worldCamera = Camera.main;

			Camera[] allCameras = Camera.allCameras;

			for (int i = 0; i < allCameras.Length; i++)
			{
				Camera camera = allCameras[i];
				if (camera.gameObject.layer == LayerMask.NameToLayer("UI"))
				{
					canvas.worldCamera = camera;
				}
			}
		}

		// 여러번 스테이지 진입 등의 진입에 대해 여러번 호출되어도
		// OnRegisted() 에서 객체 토글로 바뀔 뿐 MonoBehaviour 가 생성되는 일은 없음.
		#region OnReceive

		[Handler]
		private void OnHandler(Show msg)
		{
			// A second Show while one is pending or visible is dropped, including its InputBlock
			// flag.
			if (showChore != null)
			{
				return;
			}

			showChore = Chore.Execute<float>(ShowWithDelay, msg.Delay);

			// Blocking starts at once, so with a delay input can be blocked while the icon is
			// still hidden.
			inputBlockRaycast.enabled = msg.InputBlock;
		}

		#endregion

		[Handler]
		void OnHandler(Hide msg)
		{
			if (showChore != null)
			{
				// Cancelling a still-waiting routine stops the icon from appearing after Hide.
				showChore.Cancel();
				showChore = null;
			}

			loadingIcon.SetActive(false);
			inputBlockRaycast.enabled = false;
		}

		private IEnumerator ShowWithDelay(float delay)
		{
			// A zero or negative delay shows the icon at once; Delay 0.5 shows it after half a
			// second.
			if (delay > 0)
				yield return WaitFor.Seconds(delay);

			loadingIcon.SetActive(true);
		}
	} // WaitingIndicatorModule
} // ZenviRen.UI
