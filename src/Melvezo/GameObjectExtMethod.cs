using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// UnityEngine.GameObject 클래스를 확장하기 위한 유틸리티 메서드들 입니다.
    /// </summary>
    static public class GameObjectExtMethod
    {
        /// <summary>
        /// 게임 오브젝트의 활성화 여부를 반전시킵니다.
        /// 전환된 활성화 여부를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ToggleActive(this GameObject obj)
        {
            // Toggles activeSelf. A child whose parent is inactive stays hidden even when this
            // returns true.
            var value = (obj.activeSelf == false);
            obj.SetActive(value);
            return value;
        }

        /// <summary>
        /// 이 게임 오브젝트가 다른 게임 오브젝트의 하위 오브젝트인지를 판별 합니다.
        /// </summary>
        /// <param name="ancestor">판별할 다른 게임 오브젝트</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsAncestor(this GameObject child, GameObject ancestor)
        {
            return child.transform.IsAncestor(ancestor.transform);
        }

        /// <summary>
        /// 원하는 이름을 가지는 복제된 게임 오브젝트를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Clone(this GameObject target, string name)
        {
            // Instantiate adds a "(Clone)" suffix to the name, which is why the name is
            // overwritten. The copy has no parent.
            var result = UnityEngine.Object.Instantiate(target);
            result.name = name;
            return result;
        }

        /// <summary>
        /// 같은 부모 아래에 복제된 게임 오브젝트를 반환 합니다.
        /// The copy keeps the original's local position, rotation and scale and its name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject Duplicate(this GameObject target)
        {
            var result = UnityEngine.Object.Instantiate(target, target.transform.parent, false);
            result.name = target.name;
            return result;
        }

        /// <summary>
        /// 로컬 위치를 설정 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLocalPosition(this GameObject obj, Vector3 localPosition)
        {
            obj.transform.localPosition = localPosition;
        }

        /// <summary>
        /// 로컬 스케일을 설정 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLocalScale(this GameObject obj, Vector3 localScale)
        {
            obj.transform.localScale = localScale;
        }

        /// <summary>
        /// Puts the object at from and turns its forward axis toward to, so an effect laid along
        /// its z axis runs from one point to the other. Equal points leave the rotation as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Follow(this GameObject obj, Vector3 from, Vector3 to)
        {
            var trans = obj.transform;
            trans.position = from;
            var direction = to - from;
            if (direction.sqrMagnitude > 0f)
                trans.rotation = Quaternion.LookRotation(direction);
        }

        /// <summary>
        /// 원하는 이름의 게임 오브젝트를 생성 하고, 현재 객체의 하위 오브젝트로 추가 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject AddChild(this GameObject parent, string name)
        {
            var child = new GameObject(name);
            var trans = child.transform;
            // With false, the new child keeps its identity local transform, so it sits at the
            // parent's origin in world space.
            trans.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// 원하는 게임 오브젝트를 하위 오브젝트로 추가 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void AttachChild(this GameObject parent, GameObject child, bool reserveWorldPos = false)
        {
            var trans = child.transform;
            // The default false keeps local position, rotation and scale, so the child's world
            // placement changes. Pass true to keep it in place.
            trans.SetParent(parent.transform, reserveWorldPos);
        }

        /// <summary>
        /// 원하는 경로의 하위 오브젝트를 찾아 파괴 합니다.
        /// 결과가 참이면 하위 오브젝트를 찾아 파괴 했음을 의미 합니다.
        /// 결과가 거짓이면 경로에 해당하는 하위 게임 오브젝트를 찾지 못 했음을 의미 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RemoveChild(this GameObject obj, string path)
        {
            // A path that resolves to nothing returns false without side effects.
            var child = obj.FindChild(path);
            if (child == null)
                return false;
            else
                child.Destroy();

            return true;
        }

        /// <summary>
        /// 원하는 이름을 가지는 하위 오브젝트를 찾아 하나를 반환합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject FindChildByName(this GameObject parent, string name)
        {
            var child = parent.transform.FindChildByName(name);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// 원하는 경로에 해당하는 하위 오브젝트를 반환 합니다.
        /// </summary>
        /// <param name="path">이름을 포함한 하위 오브젝트의 경로.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject FindChild(this GameObject parent, string path)
        {
            var child = parent.transform.FindChildByPath(path);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// 원하는 경로에 해당하는 하위 오브젝트를 반환 합니다.
        /// </summary>
        /// <param name="pathTokens">이름을 포함한 하위 오브젝트의 경로를 나눈 토큰들.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject FindChild(this GameObject parent, string[] pathTokens)
        {
            // A null or empty token array means "this object itself" and returns parent unchanged.
            if (pathTokens.IsNullOrEmpty())
                return parent;

            for (int i = 0; i < pathTokens.Length; i++)
            {
                // "." tokens are skipped, so "./a/./b" resolves the same as "a/b".
                if (pathTokens[i] == ".")
                    continue;

                parent = parent.FindChildByName(pathTokens[i]);
                // The search stops at the first token with no match, so a partial path never
                // yields an intermediate object.
                if (parent == null)
                    return null;
            }

            return parent;
        }

        /// <summary>
        /// 원하는 이름과 타입에 해당하는 하위 오브젝트를 반환 합니다.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="name">Name of child game object.</param>
        /// <typeparam name="T">Type of component attached to the child game object.</typeparam>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T FindChildByName<T>(this GameObject parent, string name) where T : Component
        {
            // The as cast gives null both when the child is missing and when it lacks a T.
            return parent.FindChildByName(typeof(T), name) as T;
        }

        /// <summary>
        /// 원하는 이름에 해당하는 하위 오브젝트와 원하는 타입의 컴포넌트를 반환 합니다.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="type">Type of component. e.g. typeof(Component).</param>
        /// <param name="name">Name of child game object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public object FindChildByName(this GameObject parent, Type type, string name)
        {
            var child = parent.FindChildByName(name);
            if (child == null)
                return null;

            // Returns null when the child exists but has no component of that type, so callers
            // cannot tell the two cases apart.
            return child.GetComponent(type);
        }

        /// <summary>
        /// 원하는 경로에 해당하는 하위 오브젝트와 관련된 타입의 컴포넌트를 반환 합니다.
        /// </summary>
        /// <param name="path">Path that consists of name of child and his parents.</param>
        /// <typeparam name="T">Component type.</typeparam> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T FindChild<T>(this GameObject parent, string path) where T : Component
        {
            return parent.FindChild(typeof(T), path) as T;
        }

        /// <summary>
        /// 원하는 경로에 해당하는 하위 오브젝트와 원하는 타입의 컴포넌트를 반환 합니다.
        /// </summary>
        /// <param name="path">Path that consists of name of child and his parents.</param>
        /// <param name="type">Component type.</param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public object FindChild(this GameObject parent, Type type, string path)
        {
            var child = parent.FindChild(path);
            if (child == null)
                return null;

            // Same as above: a null result can mean either that the path is missing or that the
            // component is missing.
            return child.GetComponent(type);
        }

        /// <summary>
        /// 하위 오브젝트들 중 원하는 타입에 해당하는 컴포넌트가 설정된 하위 오브젝트를 검색 하여 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T FindDownward<T>(this GameObject gameObj) where T : Component
        {
            return gameObj.transform.FindDownward<T>();
        }

        /// <summary>
        /// 계층 구조 상에서 최상위에 위치하는 오브젝트를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public GameObject GetRoot(this GameObject gameObj)
        {
            // If the object has no parent, root is its own transform, so the object itself is
            // returned.
            return gameObj.transform.root.gameObject;
        }

        /// <summary>
        /// 원하는 컴포넌트를 반환 합니다. 해당 타입의 컴포넌트가 없을 경우 새로 추가하여 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Component GetOrAddComponent(this GameObject gameObj, Type componentType)
        {
            var result = gameObj.GetComponent(componentType);
            // Unity's overloaded == makes a missing component compare as null, so AddComponent
            // runs only in that case.
            return result == null ? gameObj.AddComponent(componentType) : result;
        }
        
        /// <summary>
        /// 원하는 컴포넌트를 반환 합니다. 해당 타입의 컴포넌트가 없을 경우 새로 추가하여 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public T GetOrAddComponent<T>(this GameObject gameObj) where T : Component
        {
            return gameObj.GetOrAddComponent(typeof(T)) as T;
        }

        /// <summary>
        /// 이름 문자열로 원하는 컴포넌트를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Component GetComponent(this GameObject gameObj, string componentTypeName)
        {
            // The lookup matches only on Type.Name, without the namespace. The first component
            // whose short name matches wins, in the object's component order.
            Component[] components = gameObj.GetComponents(typeof(Component));
            for (int j = 0; j < components.Length; j++)
            {
                var component = components[j];
                if (component.GetType().Name == componentTypeName)
                    return component;
            }

            return null;
        }

        /// <summary>
        /// 오브젝트의 layer를 설정 합니다.
        /// </summary>
        /// <param name="recursive">하위 오브젝트에 대해 동일한 설정을 할 것인지</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLayer(this GameObject gameObj, string layer, bool recursive = true)
        {
            // NameToLayer returns -1 for an unknown layer name, and that -1 is passed on
            // unchanged.
            gameObj.SetLayer(LayerMask.NameToLayer(layer), recursive);
        }

        /// <summary>
        /// 오브젝트의 layer를 설정 합니다.
        /// </summary>
        /// <param name="recursive">하위 오브젝트에 대해 동일한 설정을 할 것인지</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void SetLayer(this GameObject gameObj, int layer, bool recursive = true)
        {
            gameObj.transform.SetLayer(layer, recursive);
        }

        /// <summary>
        /// Destroy all game objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DestroyAll(this List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var gameObj = list[i];
                // Destroyed objects compare equal to null under Unity's operator, so entries
                // destroyed earlier are skipped.
                if (gameObj != null)
                    UnityEngine.Object.Destroy(gameObj);
            }

            // Destruction happens at the end of the frame, but the list is emptied at once.
            list.Clear();
        }

        /// <summary>
        /// Destroy all components attached game objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DestroyAll<T>(this List<T> list) where T : Component
        {
            for (int i = 0; i < list.Count; i++)
            {
                var component = list[i];
                // Unlike ComponentEx.DestroyAll, this destroys the whole game object each
                // component is attached to.
                if (component != null)
                    UnityEngine.Object.Destroy(component.gameObject);
            }

            list.Clear();
        }

        /// <summary>
        /// 이 게임 오브젝트가 파괴 되었는지를 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsDestroyed(this GameObject obj)
        {
            // Unity's overloaded == returns true both for a real null reference and for an object
            // that has been destroyed but is still referenced.
            return obj == null;
        }
    }
}
