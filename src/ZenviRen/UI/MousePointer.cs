/*
 * Shows one cursor-following pointer object, chosen by prefab name, and places it where the mouse
 * ray meets the world plane y = 0. Pointers are instantiated from PointerPrefabList on first
 * request and kept in pointerPool under that name for reuse, so only one instance per name is
 * made. Disabling the component or calling Disable hides the current pointer and remembers it in
 * lastPointer, and OnEnable shows it again.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenviRen.UI
{
    /// <summary>
    /// 유저의 마우스를 따라다니는 포인터
    /// 전장과 매치 등 게임 씬에서 적용됨
    /// </summary>
    public partial class MousePointer : MonoBehaviour
    {
        private GameObject currentPointer;
        private GameObject lastPointer;
        [SerializeField] private System.Collections.Generic.Dictionary<string, GameObject> pointerPool = new System.Collections.Generic.Dictionary<string, GameObject>();
        [SerializeField] private System.Collections.Generic.List<GameObject> PointerPrefabList = new System.Collections.Generic.List<GameObject>();
        #region Property
        public bool HasPointer => currentPointer != null;
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Restores the pointer that OnDisable or Disable stored, so a toggled component keeps its
        /// last cursor.
        /// </summary>
        void OnEnable()
        {
            if (lastPointer != null)
            {
                currentPointer = lastPointer;
                currentPointer.SetActive(true);
            }
        }

        void OnDisable()
        {
            if (currentPointer != null)
                currentPointer.SetActive(false);

            lastPointer = currentPointer;
            currentPointer = null;
        }
        #endregion

        #region Method
        /// <summary>
        /// Creates the instance under this object, sets its order through a SortingGroup that is
        /// added if it is missing, pools it by name, and leaves it inactive for SetPointer to show.
        /// It logs an error and returns null when no prefab has that name.
        /// </summary>
        private GameObject Initialize(string prefabName)
        {
            foreach (var pointer in PointerPrefabList)
            {
                if (pointer.name == prefabName)
                {
                    var instance = Instantiate(pointer);
                    instance.transform.SetParent(gameObject.transform);
                    instance.GetOrAddComponent<SortingGroup>().sortingOrder = 19;
                    pointerPool[prefabName] = instance;
                    instance.SetActive(false);
                    return instance;
                }
            }

            Debug.LogError(prefabName + " prefab을 찾을 수 없습니다.");
            return null;
        }

        public void SetPointer(string prefabName)
        {
            if (currentPointer != null)
            {
                if (prefabName == currentPointer.name) return;
                else
                    currentPointer.SetActive(false);
            }

            // A pooled instance is reused, and only a name that has not been seen before triggers
            // instantiation.
            currentPointer = (pointerPool.ContainsKey(prefabName)) ? pointerPool[prefabName] : Initialize(prefabName);
            currentPointer.SetActive(true);
        }

        public void Disable()
        {
            if (currentPointer != null)
                currentPointer.SetActive(false);

            lastPointer = currentPointer;
            currentPointer = null;
        }

        /// <summary>
        /// The screen position is origin plus delta. It is turned into a world point on the
        /// camera's near plane, and the pointer is placed where the ray from the camera through
        /// that point crosses y = 0.
        /// </summary>
        public void UpdatePosition(Vector2 origin, Vector2 delta)
        {
            if (currentPointer == null) return;

            Vector2 mousePos = origin + delta;
            Vector3 wl = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.nearClipPlane));
            Vector3 direction = wl - Camera.main.transform.position;
            Vector3 normalizedDirection = direction.normalized;

            // The distance is -wl.y divided by the ray's y component. For example, with wl.y = 9.7
            // and direction.y = -0.5 it is 19.4, and 9.7 + (-0.5 × 19.4) = 0.
            float distance = Vector3.Dot(Vector3.zero - wl, Vector3.up) / Vector3.Dot(normalizedDirection, Vector3.up);
            Vector3 calculated = wl + normalizedDirection * distance;

            currentPointer.transform.position = calculated;
        }
        #endregion
    }
}
