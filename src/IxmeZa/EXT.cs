using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace IxmeZa {
	#region RectTransform Extensions
	public static class RectTransformExt {
		#region Contain
		/// <summary>
		/// 입력된 렉트 트랜스폼의 영역 좌표를 포함하는 여부를 판단합니다.
		/// </summary>
		/// <param name="transform">영역 체크에 이용될 렉트 트랜스폼 컴포넌트</param>
		/// <param name="localPosition"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Contains(this RectTransform transform, Vector2 localPosition) {
			// 4채널 벡터 중 X = 영역 왼쪽 좌표, Y = 영역 오른쪽 좌표, Z = 영역 아래쪽 좌표, W = 영역 위쪽 좌표.
			var boundary = transform.GetEdgePositions();

			// Edges are inclusive, so a point lying exactly on a border counts as inside. The
			// point must be in the same space as transform.localPosition, which is the parent's
			// local space.
			return boundary.x <= localPosition.x && localPosition.x <= boundary.y && boundary.z <= localPosition.y && localPosition.y <= boundary.w;
		}
		#endregion /Contain

		#region GetEdgePositions
		/// <summary>
		/// 객체의 네 모서리의 4방향좌표 전부 같은 변의 값을 가곤 있으나 성능 상 X, Y, Z, W 필드로 구분된 하나의 4채널 벡터만 반환
		/// </summary>
		/// <param name="transform">모서리 좌표들을 얻는 데 이용될 렉트 트랜스폼 컴포넌트</param>
		/// <returns>
		/// x = 왼쪽 경계 좌표
		/// y = 오른쪽 경계 좌표
		/// z = 아래쪽 경계 좌표
		/// w = 위쪽 경계 좌표
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector4 GetEdgePositions(this RectTransform transform) {
			var sPos = transform.localPosition;
			// Uses only localPosition plus rect, so rotation and scale are ignored. Example:
			// localPosition x 100 with a rect xMin of -50 and xMax of 50 gives a left edge of 50
			// and a right edge of 150.
			return new Vector4(sPos.x + transform.rect.xMin, transform.localPosition.x + transform.rect.xMax, transform.localPosition.y + transform.rect.yMin, transform.localPosition.y + transform.rect.yMax);
		}
		#endregion /GetEdgePositions

		#region GetRectInOtherTransform
		/// <summary>
		/// 입력된 RectTransform의 사각형을 다른 RectTransform의 로컬 좌표에서의 사각형을 구해서 반환
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Rect GetRectInOtherTransform(this RectTransform rectTm, Transform otherTm) {
			// GetWorldCorners fills the corners in order bottom-left, top-left, top-right,
			// bottom-right. Index 0 and index 2 are therefore opposite corners.
			var vertices = new Vector3[4];
			rectTm.GetWorldCorners(vertices);
			Vector3 lb, rt;
			// Only two corners are mapped into otherTm's space. If otherTm is rotated relative to
			// rectTm, the result is the box spanned by those two points rather than the true
			// outline.
			lb = otherTm.worldToLocalMatrix.MultiplyPoint(vertices[0]);
			rt = otherTm.worldToLocalMatrix.MultiplyPoint(vertices[2]);

			Rect convRt = new Rect();
			convRt.x = lb.x;
			convRt.y = lb.y;
			// Width or height can come out negative when otherTm flips an axis.
			convRt.width = rt.x - lb.x;
			convRt.height = rt.y - lb.y;

			return convRt;
		}
		#endregion /GetRectInOtherTransform

		#region IsCollide
		/// <summary>
		/// 두 개의 RectTransform Object의 충돌체크
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCollide(this RectTransform a, RectTransform b) {
			var edgesA = a.GetEdgePositions();
			var edgesB = b.GetEdgePositions();

			// This is the separating-axis test on axis-aligned edges. Rectangles that only touch
			// count as colliding, because the comparisons are strict. Both transforms need the
			// same parent for the edges to be comparable.
			return !(edgesA.w < edgesB.z || edgesA.z > edgesB.w || edgesA.x > edgesB.y || edgesA.y < edgesB.x);
		}
		#endregion /IsCollide

		#region GetWorldSize
		/// <summary>
		/// 레이아웃 상 월드 크기를 얻기
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 GetWorldSize(this RectTransform transform) {
			var vertices = new Vector3[4];
			transform.GetWorldCorners(vertices);
			// Corner 1 to corner 2 is the top edge, which gives the width. Corner 0 to corner 1 is
			// the left edge, which gives the height. Magnitudes are used, so the result stays
			// right under rotation and includes world scale.
			var sizeHoldingVector = (vertices[2] - vertices[1]);
			var width = sizeHoldingVector.magnitude;
			sizeHoldingVector = (vertices[1] - vertices[0]);
			return new Vector2(width, sizeHoldingVector.magnitude);
		}
		#endregion /GetWorldSize

		#region SetPivot
		/// <summary>
		/// Pivot값을 보정하여 트랜스폼에 적용합니다.
		/// </summary>
		/// <param name="rectTransform"></param>
		/// <param name="pivot"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetPivot(this RectTransform rectTransform, Vector2 pivot) {
			// A null transform is ignored instead of throwing.
			if (rectTransform == null)
				return;

			// Size is read before the pivot changes. The shift is the pivot delta times the size.
			// Example: size 200x100 with the pivot going from (0.5,0.5) to (0,0) moves
			// localPosition by (-100,-50), so the rect stays where it was on screen.
			var size = rectTransform.rect.size;

			//이전 Pivot과 원하는 Pivot 값과의 차이
			var deltaPivot = rectTransform.pivot - pivot;

			//차이와 Size를 이용해서 움직여야하는 좌표 계산
			var deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);

			//Pivot 적용
			rectTransform.pivot = pivot;

			//이동한 Local Position을 보정
			rectTransform.localPosition -= deltaPosition;
		}
		#endregion /SetPivot

		#region Raycast
		/// <summary>
		/// 보류해당사항(Interactable)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Raycast(Ray ray, Vector3 v0, Vector3 v1, Vector3 v2) {
			var E1 = v1 - v0;
			var E2 = v2 - v0;
			var N = Vector3.Cross(E1, E2).normalized;

			// If the ray is parallel to the plane, the dot product with N is 0. The division then
			// gives infinity or NaN, and NaN fails the barycentric test.
			var t = (-Vector3.Dot(ray.origin, N) + Vector3.Dot(v0, N)) / Vector3.Dot(ray.direction, N); // Ray와 평면의 교점
			var P = ray.origin + t * ray.direction;

			var T = P - v0;

			// The barycentric terms are solved only in XY. The triangle's projection onto XY must
			// therefore not be degenerate; otherwise det is 0.
			var det = E1.x * E2.y - E2.x * E1.y;
			var u = (T.x * E2.y - T.y * E2.x) / det;
			var v = (-T.x * E1.y + T.y * E1.x) / det;

			// The hit counts only when u, v and 1-u-v are all non-negative. Points on a triangle
			// edge count as hits. t is not checked, so an intersection behind the origin also
			// counts.
			if (u >= 0.0f && v >= 0.0f && 1.0f - u - v >= 0.0f)
				return true;

			return false;
		}
		/// <summary>
		/// Ray를 이용해 RectTransform의 충돌처리 (보류해당사항(Interactable))
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Raycast(this RectTransform transform, Ray ray) {
			var mCorners = new Vector3[4];
			transform.GetWorldCorners(mCorners);

			// 0 -> 1 
			// |    |      v1
			// 3 -> 2      v0 v2

			// Raycast (v0, v1, v2) (v2, v3, v0)
			if (Raycast(ray, mCorners[0], mCorners[1], mCorners[2]))
				return true;

			// The second triangle reuses the diagonal from corner 2 to corner 0. Together the two
			// triangles cover the whole quad.
			if (Raycast(ray, mCorners[2], mCorners[3], mCorners[0]))
				return true;

			return false;
		}
		#endregion /Raycast

		#region Stretch
		/// <summary>
		/// RectTransform의 캔버스 기준 (Width • Height) StretchAll
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Stretch(this RectTransform transform) {
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;

			// Setting anchors 0..1 with zero offsets makes the rect fill its parent exactly. The
			// transform is also reset to the identity first.
			transform.sizeDelta = Vector2.zero;
			transform.anchorMin = Vector2.zero;
			transform.anchorMax = Vector2.one;
			transform.offsetMin = Vector2.zero;
			transform.offsetMax = Vector2.zero;
		}
		#endregion /Stretch
	}
	#endregion /RectTransform Extensions
	#region RestartManager
	public static class RestartManager {
		public static Melvezo.ToyModule toyModule = null;

		#region Restart
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Restart() {
			// 해당 리스트는 게임 오브젝트만을 보관하는 리스트임
			List<GameObject> gameObjects = new List<GameObject>();

			// 씬에 남아있는 오브젝트 루트들 찾기
			GameObject[] result = Resources.FindObjectsOfTypeAll<GameObject>();
			for (int i = 0; i < result.Length; ++i) {
				var go = result[i];

				// Only root objects are collected. Their children go along with them when they are
				// reparented.
				if (go.transform.parent != null) continue;

				// This skips assets and prefabs that FindObjectsOfTypeAll returns but that are not
				// part of a loaded scene.
				var sceneLoaded = go.scene.isLoaded;
				if (sceneLoaded == false) continue;


				// Destroy의 경우 NextLifeCycle처럼, 완전히 메모리 상에서 사라지는 것은 프레임 작업 초반 부분에서 진행됩니다.
				// 사라져야 하는 오브젝트는, 해당 오브젝트들을 보관하는 리스트에 보관되어 있는데
				// 같은 주기(프레임)에 Destroy한 오브젝트들은 SceneManager.LoadScene으로 씬 전환을 해도 메모리 상에서는 사라지지 않습니다.

				if (go.name == "RunOnMainThread") // 스레드
					continue;

				// These objects stay as scene roots and are not moved under the temporary root.
				if (go.name == NPA.NPAccount.Instance.GAMEOBJECT_NAME) // NPClient GameObject
					continue;

				gameObjects.Add(go);
			}

			// The collected roots are put under a new object in the active scene. The scene load
			// then discards them together.
			GameObject rootOfRoot = new GameObject("___RootOfRoot___");
			for (int i = 0; i < gameObjects.Count; ++i) {
				gameObjects[i].transform.SetParent(rootOfRoot.transform);
			}

			// 씬 디렉터 초기화
			ZenviRen.Presentation.EffectPrefabPool.Cleanup();

			// 뷰들 디버그용 디렉터 
			ZenviRen.Presentation.Holder.Unregister();

			// 등록되어 있었는 인보크 초기화 // 모아 쏴주는 코루틴 (이전 현황 보고 캐릭터 생성?)
			ZenviRen.Presentation.Scheduler.Clear();

			// 돗윈 딱 닫아버리는 녀석 // 이벤트의 리스트를 깔끔하게 지운다
			DG.Tweening.DOTween.Clear(true);

			// 애셋번들 때문에 남아있는 메모리 초기화
			AssetBundle.UnloadAllAssetBundles(false);
			// The loader module is released after its bundles have been unloaded.
			ZenviRen.AssetBundle.AssetBundleManager.Module = null;

			// 추가 조치 - 로그인을 초기 화면으로 되돌리는 것이 아니므로 로그아웃 처리를 따로 해줍니다.
			Melvezo.GameSystem.FindModule<ZenviRen.LoginModule>().Logout();
			// The module is looked up before GameSystem.Cleanup, so a reference to it survives
			// after the system is torn down.
			toyModule = Melvezo.GameSystem.FindModule<Melvezo.ToyModule>();
			// 게임시스템 폐기
			Melvezo.GameSystem.Cleanup();

			// 리소스 게임오브젝트 언로드
			Resources.UnloadUnusedAssets();

			// The second full unload runs after the start scene has finished loading. By then,
			// objects from the old scene are gone, and their bundle assets can be freed along with
			// them.
			SceneManager.LoadSceneAsync("StartScene").completed += (op) => {
				AssetBundle.UnloadAllAssetBundles(true);
				Resources.UnloadUnusedAssets();
			};
		}
		#endregion /Restart
	}
	#endregion /RestartManager

	public static class ScreenEx {
		public static readonly Vector2 DEFAULT_SCREEN_SIZE = new Vector2(720, 1280);

		#region GetMainGameViewSize
		/// <summary>
		/// (Unity에서는 Screen.width/height만 알면 된다. In Unity, all you need to care is Screen.width/height))
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 GetMainGameViewSize() {
			return new Vector2(Screen.width, Screen.height);
		}
		#endregion GetMainGameViewSize

		#region GetRenderSizeFromTargetSize
		/// <summary>
		/// 픽셀크기 비율에 대한 Aspect(종횡비)가 초과할 경우 보정
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 GetRenderSizeFromTargetSize(Vector2 targetSize) {
			var width = targetSize.x;
			var height = targetSize.y;
			// A ratio above 1 means the screen is relatively wider than the target, so the width
			// grows. Otherwise the height grows. Example: target 720x1280 on a 1080x1920 screen
			// gives 1.0, so the height stays 1280. A zero target dimension gives infinity or NaN.
			var widthScale = Screen.width / width;
			var heightScale = Screen.height / height;
			var compareValue = widthScale / heightScale;
			if (compareValue > 1) {
				width *= compareValue;
			} else {
				height /= compareValue;
			}
			return new Vector2(width, height);
		}
		#endregion GetRenderSizeFromTargetSize
	}

	#region ShuffledDispensor
	/// <summary>
	/// 한번 Pop한 오브젝트는 모든 목록을 가져간 뒤에 pop됩니다.
	/// </summary>
	public class ShuffledDispensor<T> {
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int count;
		public int Count {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return count; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set { count = value; }
		}

		protected T[] items;

		/// <summary>
		/// 편하게 하위 클래스의 생성자로 접근하기 위한 텅빈 생성자
		/// 생성자가 꼭 public 일 필요는 없지만, 이렇게 빼둔이유는 추후에 이걸 상속받은 중간매니저에서
		/// Array.Clear 연산을 쓰지 않기 위함이다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ShuffledDispensor() {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShuffledDispensor(List<T> itemList) {
			Count = itemList.Count;
			// The items are copied into an array, so later changes to the list are not seen.
			items = itemList.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShuffledDispensor(params T[] itemArray) {
			Count = itemArray.Length;
			items = (T[])itemArray.Clone();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Pop() {
			// When everything has been handed out, the whole array becomes eligible again. The
			// order is simply reused and reshuffled by the later picks.
			if (Count < 1) {
				Count = items.Length;
				Debug.LogWarning("모든 아이템을 사용하여, 새로 섞은 뒤 반환합니다.");
			}

			// The picked item is swapped to the end of the live range, so each item comes out once
			// per round. An empty list gives Count 0, and items[-1] throws.
			var i = UnityEngine.Random.Range(0, Count);
			var item = items[i];
			items[i] = items[Count - 1];
			items[Count - 1] = item;
			Count -= 1;
			return item;
		}
	}
	#endregion /ShuffledDispensor

	/// <summary>
	/// This class has no public constructor taking a list, and items is left null.
	/// </summary>
	public class ShuffledIndices : ShuffledDispensor<int> {
	}

	public static class SourceControl {
		#region CheckOut
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckOut(string assetPath, bool assetItself = true, bool meta = true) {
			return true;
		}
		#endregion /CheckOut

		#region Revert
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Revert(string assetPath, bool force) {
		}
		#endregion /Revert
	}
}
