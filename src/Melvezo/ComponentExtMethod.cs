using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// UnityEngine.Component 클래스를 확장하기 위한 유틸리티 메서드들 입니다.
    /// </summary>
    static public class ComponentExtMethod
    {
        /// <summary>
        /// 활성화 여부를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool GetActiveSelf(this Component comp)
        {
            return comp.gameObject.activeSelf;
        }

        /// <summary>
        /// 활성화 여부를 설정 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetActive(this Component comp, bool value)
        {
            comp.gameObject.SetActive(value);
        }

        /// <summary>
        /// 게임 오브젝트의 활성화 여부를 반전시킵니다.
        /// 전환된 활성화 여부를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ToggleActive(this Component comp)
        {
            // The active flag is read once and then negated, so the return value is the state just
            // set. It follows activeSelf, not activeInHierarchy.
            var gameObj = comp.gameObject;
            var active = gameObj.activeSelf;
            gameObj.SetActive(active == false);
            return (active == false);
        }

        /// <summary>
        /// 상위 계층에서 T 타입의 컴포넌트를 찾아 반환합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T FindUpward<T>(this Component me) where T : Component
        {
            // The search starts at the parent, so a T on this object itself is never returned.
            var current = me.transform.parent;
            while (null != current)
            {
                var result = current.GetComponent<T>();
                // Unity's overloaded null comparison treats a missing component as null here.
                if (null != result)
                    return result;

                current = current.parent;
            }

            return null;
        }

        /// <summary>
        /// 상위 계층에서 T 타입의 컴포넌트를 찾아 반환합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T FindUpward<T>(this Component me, Transform searchTo) where T : Component
        {
            var current = me.transform.parent;
            // searchTo is exclusive: its own components are not checked. If searchTo is not an
            // ancestor, the search runs on to the root.
            while (null != current && current != searchTo)
            {
                var result = current.GetComponent<T>();
                if (null != result)
                    return result;

                current = current.parent;
            }

            return null;
        }

        /// <summary>
        /// 원하는 컴포넌트를 반환 합니다. 해당 타입의 컴포넌트가 없을 경우 새로 추가하여 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T GetOrAddComponent<T>(this Component me) where T : Component
        {
            var result = me.GetComponent<T>();
            // An existing component is returned unchanged. AddComponent runs only when none of
            // type T is present.
            return null == result ? me.gameObject.AddComponent<T>() : result;
        }

        /// <summary>
        /// 로컬 위치를 설정 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLocalPosition(this Component comp, Vector3 localPosition)
        {
            comp.transform.localPosition = localPosition;
        }

        /// <summary>
        /// 로컬 스케일을 설정 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLocalScale(this Component comp, Vector3 localScale)
        {
            comp.transform.localScale = localScale;
        }
    }
}
