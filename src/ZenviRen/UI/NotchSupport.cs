/*
 * A Graphic component that stretches its RectTransform over the parent and insets it by the
 * safe-area margins of the device entry matching SystemInfo.deviceModel in a JSON list. Every live
 * instance is held by weak reference in a shared static list, so static calls such as
 * ReloadDeviceData and SetPortrait can push changes to each one. One polling loop, started by the
 * first enabled instance, reads the device orientation every 0.333 seconds; an upside-down
 * portrait swaps the top and bottom margins for all instances. Each refresh then cascades to child
 * NotchSupportHelper components, and the graphic itself draws no geometry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

using WeakReference = IxmeZa.WeakReference<ZenviRen.UI.NotchSupport>;
using NoInline = System.Runtime.CompilerServices.MethodImplAttribute;
using Melvezo;

namespace ZenviRen.UI
{
	using static Melvezo.GameSystem;
	[ExecuteInEditMode]
	public partial class NotchSupport : Graphic
	{
		private static Color safetyAreaColor;
		/// <summary>
		/// Margins and sizes are in the device's native pixels; Refresh scales them by canvas width
		/// over ScreenWidth.
		/// </summary>
		[System.Serializable]
		public class NotchDeviceData
		{
			public string Name;
			public List<string> DeviceModels = new List<string>();
			public int ScreenWidth;
			public int ScreenHeight;

			public int CornerRadius;
			public bool HasNotch;
			public int NotchWidth;
			public int NotchHeight;

			public int SafetyMarginLeftRight;
			public int SafetyMarginTop;
			public int SafetyMarginBottom;
		}


		static List<NotchDeviceData> devices;

		/// <summary>
		/// Loaded once, on first access; setting devices to null makes the next access read the
		/// JSON again.
		/// </summary>
		private static List<NotchDeviceData> Devices { get { return devices ?? (devices = BundleResources.LoadJson<List<NotchDeviceData>>("Data/NotchSupportData")); } }
		/// <summary>
		/// Index into Devices; SetData only ever assigns an index within range.
		/// </summary>
		int Selected { get; set; }

		static bool? enable;	// 현재 이 Device에서 노치 대응을 쓸 것인지
		static List<WeakReference> instances;
		static Chore flipTracker;

		public static bool Enabled
		{
			get
			{
				// Cached for all instances; the config value wins, and with none set it is on only
				// when the model was found.
				if (enable == null)
					enable = Config.GetBool("UseNotchSupport", FindMatchedDevice() != -1);

				return enable.Value;
			}
		}

		/// <summary>
		/// When flipPortrait is true, the stored top and bottom margins trade places.
		/// </summary>
		public float MarginTop { get { return flipPortrait ? Devices[Selected].SafetyMarginBottom : Devices[Selected].SafetyMarginTop; } }
		public float MarginBottom { get { return flipPortrait ? Devices[Selected].SafetyMarginTop : Devices[Selected].SafetyMarginBottom; } }
		public float MarginLeft { get { return Devices[Selected].SafetyMarginLeftRight; } }
		public float MarginRight { get { return Devices[Selected].SafetyMarginLeftRight; } }
		/// <summary>
		/// Uses this transform's own width, whereas Refresh scales by the canvas width.
		/// </summary>
		public float MarginRatio { get { return rectTransform.rect.width / Devices[Selected].ScreenWidth; } }
		[NoInline]
		static void ForEachInstance(System.Action<NotchSupport> action)
		{
			for (int i = 0; i < instances.Count; ++i)
			{
				if (instances[i].IsAlive == false)
				{
					// Dead entries are dropped while walking, and the decrement makes the same
					// index get checked again.
					instances.SwitchingRemoveAt(i);
					--i;
				}
				else
					action(instances[i].Target);
			}
		}

		[NoInline]
		protected override void Awake()
		{
			// 미리 걸어둬서 UI가 로드됐을 때 보이던 현상을 없앰
			Selected = 0;
			// Index 0 is applied before any device match, so the margins are in place from the
			// start; OnEnable then calls SetData(-1) on an unknown model, which is ignored,
			// leaving entry 0.
			SetData(Selected);
			enabled = Enabled;

			instances.Add(new WeakReference(this));

			// METHOD가 그 전 런타임에서 변경되었을수도 있음을 환기하기 위해서
			raycastTarget = false;
			material = null;
			color = Color.black;

			base.Awake();
		}

		[NoInline]
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Clears every collected reference, not just this object's.
			for (int i = 0; i < instances.Count; ++i)
			{
				if (instances[i].IsAlive == false)
				{
					instances.SwitchingRemoveAt(i);
					--i;
				}
			}
		}

		[NoInline]
		IEnumerator FlipTrack()
		{
			// Polling runs only while the list holds references.
			while (instances.Any())
			{
				yield return WaitFor.Seconds(0.333f);
				// 보류: 현재 버전의 유니티에서 deviceOrientation 값은 영구적으로 고장나버림
				SetPortrait(Input.deviceOrientation);
			}
		}

		[NoInline]
		protected override void OnEnable()
		{
			base.OnEnable();

			// Shared by all instances, so only the first enable starts the loop.
			if (flipTracker == null) flipTracker = Chore.Execute(FlipTrack);

			SetData(FindMatchedDevice());

			// Marks every rect property as driven, so the layout set by Refresh cannot be edited
			// by hand.
			tracker = new DrivenRectTransformTracker();
			tracker.Add(this, rectTransform, DrivenTransformProperties.All);
		}

		[NoInline]
		protected override void OnDisable()
		{
			base.OnDisable();

			tracker.Clear();
			Refresh();	// 끌 땐 본인 설정의 여부와 관계 없이 항상 계산하게 해서 겹친채로 꺼지는 현상이 방지

			SetVerticesDirty();
		}

		[NoInline]
		static int FindMatchedDevice()
		{
			Debug.Log("DEVICE MODEL:" + SystemInfo.deviceModel);

			// The first entry listing the exact model string wins, and -1 means no entry matched.
			for (int i = 0; i < Devices.Count; ++i)
			{
				foreach (var model in Devices[i].DeviceModels)
				{
					if (SystemInfo.deviceModel == model)
						return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 자동 식별 정확도를 올리기 위해 데이터 파일을 다시 읽고 바운더리를 다시 찾음
		/// </summary>
		[NoInline]
		public static void ReloadDeviceData()
		{
			devices = null;
			enable = null;

			int matchedDeviceIdx = FindMatchedDevice();
			ForEachInstance(instance =>
			{
				// Each instance re-reads the config, defaulting to whether the reloaded data
				// matched this model.
				instance.enabled = Config.GetBool("UseNotchSupport", matchedDeviceIdx != -1);
				instance.SetData(matchedDeviceIdx);
			});
		}

		[NoInline]
		public void SetData(int index)
        {
            // Out-of-range indexes, including -1 for an unmatched model, leave the current
            // selection untouched.
            if (index < 0) return;
			if (index >= Devices.Count) return;

			Selected = index;
            FillInternal();
            Refresh();
            SetVerticesDirty();
        }

        static bool flipPortrait;

		[NoInline]
		public static void SetPortrait(DeviceOrientation orientation)
		{
            bool oldFlipPortrait = flipPortrait;

            if (orientation == DeviceOrientation.PortraitUpsideDown)
                flipPortrait = true;
            else if (orientation == DeviceOrientation.Portrait)
                flipPortrait = false;

            // Instances are refreshed only on a real change; face-up, landscape and unknown
            // orientations keep the last flip state.
            if(oldFlipPortrait != flipPortrait)
                ForEachInstance(instance => instance.Refresh());
        }

		[NoInline]
		void Refresh()
		{
			if (Selected < 0) return;
			if (Selected >= Devices.Count) return;

			// Without a canvas the width used for scaling cannot be read.
			if (canvas == null) return;

			// 끌 땐 본인 설정의 여부와 관계 없이 항상 계산하게 함
			if (enabled) tracker.Clear();

			// 싹 초기화
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localRotation = Quaternion.identity;
			rectTransform.localScale = Vector3.one;
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.anchoredPosition3D = Vector3.zero;

			rectTransform.pivot = Vector2.one * 0.5f;
			rectTransform.sizeDelta = Vector2.zero;

			if (canvas != null && enabled)
			{
				var canvasTransform = canvas.GetComponent<RectTransform>();
				var canvasFilledRectSize = canvasTransform.rect;
				NotchDeviceData d = Devices[Selected];
				// For example, a canvas 562.5 wide over ScreenWidth 1125 gives 0.5, so
				// SafetyMarginTop 132 becomes an offsetMax.y of -66 and SafetyMarginBottom 102 an
				// offsetMin.y of 51.
				float canvasFilledSizeFittingMult = canvasFilledRectSize.width / d.ScreenWidth;
				// Flipped, the bottom inset takes the stored top margin and the top inset the
				// stored bottom margin.
				rectTransform.offsetMin =
					new Vector2(
						d.SafetyMarginLeftRight,
                        flipPortrait ? d.SafetyMarginTop : d.SafetyMarginBottom
					) * canvasFilledSizeFittingMult;
				rectTransform.offsetMax =
					new Vector2(
						-d.SafetyMarginLeftRight,
                        flipPortrait ? -d.SafetyMarginBottom : -d.SafetyMarginTop
					) * canvasFilledSizeFittingMult;
			}
			else
			{
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
			}

			if (enabled) tracker.Add(this, rectTransform, DrivenTransformProperties.All);

			// Child helpers refresh after this rect is final, so they read the new insets.
			var childHelpers = GetComponentsInChildren<NotchSupportHelper>();
			if (childHelpers != null)
			{
				foreach (var childHelper in childHelpers)
					childHelper.Refresh();
			}
		}

		[NoInline]
		void AddDefaultData()
		{
			// Seeds a single entry only when the loaded list is empty.
			if (Devices.Any() == false)
			{
				Devices.Insert(0, new NotchDeviceData() {
					Name = "iPhone X",
					DeviceModels = new List<string>() { "iPhone10,3", "iPhone10,6" },
					ScreenWidth = 1125,
					ScreenHeight = 2436,
					CornerRadius = 120,
					HasNotch = true,
					NotchWidth = 627,
					NotchHeight = 90,
					SafetyMarginLeftRight = 0,
					SafetyMarginTop = 132,
					SafetyMarginBottom = 102,
				});
			}
		}

		[NoInline]
		static NotchSupport()
		{
			enable = null;
			instances = new List<WeakReference>();
			flipTracker = null;
			// Translucent red, with alpha 0.2.
			safetyAreaColor = new Color(1, 0f, 0, 0.2f);
		}

		private DrivenRectTransformTracker tracker;

		private Material MyMaterial
        {
            [NoInline]
            get { return null; }
        }

        [NoInline]
        void FillInternal()
        {
        }

        [NoInline]
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing the mesh keeps the graphic invisible, so only its rect matters.
            vh.Clear();
        }

        /// <summary>
        /// Left empty, so material changes never queue a rebuild.
        /// </summary>
        [NoInline]
        public override void SetMaterialDirty()
		{
		}
	}
}
