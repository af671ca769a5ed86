using Sirenix.Utilities;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa {
    public static class UnityObjectEx {
        #region IsDestroyed
        /// <summary>
        /// 현재 프레임(주기) 내에서 Destroy()로 사라질 오브젝트도 여기서는 null 판정됩니다.
        /// 아직 가비지가 되지 않았을 뿐입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDestroyed(this UnityEngine.Object obj) {
            // 확장 메서드가 자신이 호출된 해당 객체의 null표현을 할 수 없으니 아래에서 억지로라도 null표현을 해주는 겁니다.
            if (obj == null)
                return true;

            return false;
        }
        #endregion /IsDestroyed

        #region DestroyWhole
        /// <summary>
        /// 게임오브젝트 포함, 구성품, 부모를 비롯한 자신(객체)만을 제거
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DestroySelf(this UnityEngine.Object obj) {
            // Objects that were already destroyed are skipped, which avoids a second destroy.
            if (obj.IsDestroyed())
                return;

            // 에디터에서 플레이중이 아닌 경우 바로 제거
            if (Application.isEditor && !Application.isPlaying) {
                // Destroy is not allowed in edit mode, so the immediate variant is used there.
                UnityEngine.Object.DestroyImmediate(obj);
                return;
            }

            UnityEngine.Object.Destroy(obj);
        }
        #endregion /DestroyWhole

        #region GetCopyOf
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetCopyOf<T>(this Component comp, T other) where T : Component {
            Type type = comp.GetType();
            // Only exact runtime types are copied. Derived and base types return null.
            if (type != other.GetType())
                return null;
            // DeclaredOnly restricts copying to members of the exact class, so inherited state is
            // not copied.
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            PropertyInfo[] properties = type.GetProperties(bindingFlags);
            foreach (PropertyInfo propertyInfo in properties) {
                if (propertyInfo.CanWrite) {
                    try {
                        // Setters that throw are ignored. Fields have no such guard.
                        propertyInfo.SetValue(comp, propertyInfo.GetValue(other, null), null);
                    } catch {
                    }
                }
            }
            foreach (FieldInfo fieldInfo in type.GetFields(bindingFlags))
                fieldInfo.SetValue(comp, fieldInfo.GetValue(other));
            return comp as T;
        }
        #endregion /GetCopyOf
    }
}
