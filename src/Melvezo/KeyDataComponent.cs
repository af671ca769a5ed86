using System;
using System.Reflection;
using UnityEngine;

// Usage:
// =============================================================================
// KeyDataComponent Inspector
// =============================================================================
//
//    +-------------------------+-------------------------+
//    | Key                     | Value                   |
//    +-------------------------+-------------------------+
//    |/Background/Icon/Image.m_Sprite/m_Rect.x|**.sprite.rect.x  |
//    |/Background/Icon/Image.m_Sprite/m_Rect.y|**.sprite.rect.y  |
//    +-------------------------+-------------------------+
//
// =============================================================================

namespace Melvezo
{
	[AddComponentMenu("SUF/View/KeyDataComponent")]
	public partial class KeyDataComponent : MonoBehaviour
	{
		// =========================================================================
		// Module Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static GameObject Instantiate(KeyData data)
		{
			GameObject gameObj;

			if (data.PrefabName.IsNullOrEmpty())
			{
				Debug.LogError("KeyDataComponent.Instantiate(): No PrefabName");
				return null;
			}

			// Create the GameObject.
			{
				gameObj = ResourcesEx.Instantiate<GameObject>(data.PrefabName);
				if (gameObj == null)
				{
					Debug.LogError("KeyDataComponent.Instantiate(): No such Prefab: " + data.PrefabName);
					return null;
				}
				LinkToPrefab(ref gameObj, data.PrefabName);
				if (!data.IsntanceName.IsNullOrEmpty())
					gameObj.name = data.IsntanceName;
			}

			Apply(gameObj, data);
			return gameObj;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Apply(GameObject gameObj, KeyData data, bool removeKeyDataComponent = false)
		{
			// Apply settings both from the prefab data and the KeyDataComponent.
			KeyData instanceData = null;
			{
				// Modify the values of instance with the data of its KeyDataComponent.
				var kdcInstance = gameObj.GetComponent<KeyDataComponent>();
				if (kdcInstance != null)
				{
					instanceData = kdcInstance.Data;
					if (removeKeyDataComponent)
						GameObject.Destroy(kdcInstance);
				}
			}
			instanceData = instanceData ?? data;
			for (int i = 0; i < instanceData.KeyValues.Count; i++)
			{
				var kv = instanceData.KeyValues[i];
				kv = data.FindKeyValue(kv.Key);
				try
				{
					Apply(gameObj, kv);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateData()
		{
			for (int i = 0; i < Data.KeyValues.Count; i++)
			{
				var kv = Data.KeyValues[i];
				UpdateKeyValue(kv);
			}
			Data.IsntanceName = this.name;
		}

		// =========================================================================
		// Internal Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateKeyValue(KeyData.KeyValue kv)
		{
			string path = kv.Key;
			if (path.StartsWith("#"))
				return;
			kv.Value = string.Empty;

			var gameObj = gameObject;

			// 게임오브젝트 계층구조의 경로를 알아낸다.
			var slashPos = path.LastIndexOf('/');
			if (slashPos != -1)
			{
				string strHierarchyPath;
				path.Slice(slashPos, out strHierarchyPath, out path);
				gameObj = gameObj.FindChild(strHierarchyPath); // Multi Path 지원.
				if (gameObj == null)
				{
					Debug.Log("KeyDataComponent.UpdateKeyValue(): Invalid Path: " + kv.Key);
					return;
				}
			}

			// 컴포넌트의 멤버 변수 경로를 알아낸다.
			var dotPos = path.IndexOf('.');
			if (dotPos == -1) // 닷 표현이 없는 경로는 오류입니다.
			{
				Debug.Log("KeyDataComponent.UpdateKeyValue(): No Component Part: " + kv.Key);
				return;
			}

			// 컴포넌트의 이름을 뽑아낸다.
			string strCompoName;
			path.Slice(dotPos, out strCompoName, out path);

			// 컴포넌트을 추출한다.
			var compo = gameObj.GetComponent(strCompoName);
			if (compo == null)
			{
				Debug.Log("KeyDataComponent.UpdateKeyValue(): No such Component: " + kv.Key);
				return;
			}

			// 갱신한다.
			var value = Reflection.Get(compo, path);
			if (value == null)
				return;
			kv.Value = ConvertEx.ToString(value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void Apply(GameObject gameObj, KeyData.KeyValue kv)
		{
			string path = kv.Key;
			if (path.StartsWith("#"))
				return;

			// 게임오브젝트 계층구조의 경로를 알아낸다.
			var slashPos = path.LastIndexOf('/');
			if (slashPos != -1)
			{
				string strHierarchyPath;
				path.Slice(slashPos, out strHierarchyPath, out path);
				gameObj = gameObj.FindChild(strHierarchyPath); // Multi Path 지원.
				if (gameObj == null)
				{
					Debug.Log("KeyDataComponent.Apply(): Invalid Path: " + kv.Key);
					return;
				}
			}

			// 컴포넌트의 멤버 변수 경로를 알아낸다.
			var dotPos = path.IndexOf('.');
			if (dotPos == -1) // 닷 표현이 없는 경로는 오류입니다.
			{
				Debug.Log("KeyDataComponent.Apply(): No Component Part: " + kv.Key);
				return;
			}

			// 컴포넌트의 이름을 뽑아낸다.
			string strCompoName;
			path.Slice(dotPos, out strCompoName, out path);

			// 컴포넌트을 추출한다.
			var compo = gameObj.GetComponent(strCompoName);
			if (compo == null)
			{
				Debug.Log("KeyDataComponent.Apply(): No such Component: " + kv.Key);
				return;
			}

			// Set the value.
			{
				var memType = GetMemberType(compo, path);
				if (memType == null)
					return;
				var value = ConvertEx.ToType(memType, kv.Value ?? string.Empty);
				if (value == null)
					return;
				Reflection.Set(compo, path, value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Type GetMemberType(object obj, string memberName)
		{
			Type tyCompo = obj.GetType();
			const BindingFlags eFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			var fi = tyCompo.GetField(memberName, eFlags);
			if (fi != null)
				return fi.FieldType;
			var pi = tyCompo.GetProperty(memberName, eFlags);
			if (pi != null)
				return pi.PropertyType;
			Debug.Log("KeyDataComponent.GetMemberType(): No such Field/Property: " + tyCompo.Name + " / " + memberName);
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void LinkToPrefab(ref GameObject gameObj, string prefabName)
		{
#if UNITY_EDITOR
			if (Application.isPlaying == false)
			{
				var srcGameObj = UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(@"Assets/Game(Contents)/Resources/" + prefabName + ".prefab");
				var newGameObj = UnityEditor.PrefabUtility.InstantiatePrefab(srcGameObj) as GameObject;
				newGameObj.transform.position = gameObj.transform.position;
				newGameObj.transform.rotation = gameObj.transform.rotation;
				DestroyImmediate(gameObj);
				gameObj = newGameObj;
				gameObj.name = gameObj.name.Slice(0, -" (Clone)".Length);
			}
#endif
		}
	}
}
