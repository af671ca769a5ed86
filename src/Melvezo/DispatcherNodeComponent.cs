/*
 * Attaches a Dispatcher to a GameObject so other objects can register their methods with it
 * through static helpers. The Dispatcher property initializes the dispatcher field on first read,
 * so every register and unregister path goes through that lazy setup. On destroy the component
 * passes itself to GameSystem.LateDestroy, and the ILateDestroyed callback is where the dispatcher
 * gets cleaned up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Melvezo
{
	/// <summary>
	/// Node를 시스템에 등록시키는 목적으로 사용된다.
	/// 시스템은 Node에 교류를 요청할수 있다.
	/// </summary>
	/// <remarks>
	/// 삭제되지 않을 Node필요.
	/// (DontDestroyOnLoad가 적용되지 않은 오브젝트만 가지고 파괴됨)
	/// </remarks>
	[AddComponentMenu("SUF/UI/DispatcherNodeComponent")]
	[DisallowMultipleComponent]
	public partial class DispatcherNodeComponent : MonoBehaviour, IDispatcherHolder, ILateDestroyed
	{
		// =========================================================================
		// Properties
		// =========================================================================
		//
		public Dispatcher Dispatcher
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The flag makes Initialize run only once per component; later reads return the
				// same dispatcher as is.
				if (!isInitialized)
				{
					dispatcher.Initialize();
					isInitialized = true;
				}

				return dispatcher;
			}
		}

		// =====================================================================
		// Event Methods
		// =====================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDestroy()
		{
			// No cleanup happens here; the component is handed to GameSystem.LateDestroy, and the
			// dispatcher cleanup lives in OnLateDestroyed below.
			GameSystem.LateDestroy(this);
		}

		// =========================================================================
		// Call Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public bool Register(GameObject gameObj, object obj)
		{
			// A missing component is logged with the object's full hierarchy name and returned as
			// false rather than thrown; once found, the result is always true.
			var compo = gameObj.GetComponent<DispatcherNodeComponent>();
			if (compo == null)
			{
				UnityEngine.Debug.LogError("DispatcherNodeComponent.Register(): GameObject doesn't have DispatcherNodeComponent: " + gameObj.transform.GetFullName());
				return false;
			}
			Register(compo, obj);
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public bool Register(Transform tr, object obj)
		{
			// Only forwards to the GameObject overload, so it shares that overload's logging and
			// result.
			return Register(tr.gameObject, obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void Register(DispatcherNodeComponent compo, object obj)
		{
			// There is no null check here, unlike the GameObject and Transform overloads. Reading
			// Dispatcher initializes it first if needed.
			compo.Dispatcher.RegisterMethods(obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public bool Unregister(GameObject gameObj, object obj)
		{
			var compo = gameObj.GetComponent<DispatcherNodeComponent>();
			if (compo == null)
			{
				UnityEngine.Debug.LogError("DispatcherNodeComponent.Unregister(): GameObject doesn't have DispatcherNodeComponent: " + gameObj.transform.GetFullName());
				return false;
			}
			Unregister(compo, obj);
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public bool Unregister(Transform tr, object obj)
		{
			return Unregister(tr.gameObject, obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void Unregister(DispatcherNodeComponent compo, object obj)
		{
			compo.Dispatcher.UnregisterMethods(obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ILateDestroyed.OnLateDestroyed()
		{
			// Reads the field, not the property, so a dispatcher that was never accessed is
			// cleaned up without being initialized first.
			dispatcher.Cleanup();
		}
	}
}
