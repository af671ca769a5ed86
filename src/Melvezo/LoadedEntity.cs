/*
 * Runs a fixed sequence of optional steps when the object wakes: log its path, deactivate its
 * direct children, activate listed targets, reparent itself or its children under an object found
 * by path, then dispatch a Loaded message. Each step checks its own flag and returns early when it
 * is off. The order matters: children disabled first stay inactive after being handed over, and
 * the Loaded event goes out after any reparenting. Start can then destroy the object when Suicide
 * is set.
 */
using UnityEngine;


namespace Melvezo
{
	/// <summary>
	/// Load시에 그 게임오브젝트가 지정한 부모에 플러그 될 수 있게 하는
	/// 컴포넌트s
	/// </summary>
	[AddComponentMenu("SUF/LoadedEntity")]
	public partial class LoadedEntity : MonoBehaviour
	{
		// =========================================================================
		// Delegated Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Awake()
		{
			Process_DebugLog();
			Process_DisableChildren();
			Process_Activate();
			Process_Attach();
			Process_HandOverChildren();
			Process_LoadedEvent();
		}

		///1 Const해줄경우 Destroy Aparameter가 off인 상태로 예전에 생성됬던 Child를 마주치면서 순환참조가 일어남. 아래 Start라는 지연함수를 통해서 파괴하면 해결.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Start()
		{
			if (Suicide)
			{
				GameObject.Destroy(this.gameObject);
			}
		}

		// ====================================={====================================
		// Internal Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_DebugLog()
		{
			if (!DebugLog)
				return;

			Debug.Log("LoadedEntity.Awake(): " + transform.GetFullName());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_LoadedEvent()
		{
			if (!LoadedEvent)
				return;

			// The message is dispatched under EventName, or under the GameObject's own name when
			// EventName is null or empty.
			var ev = new Loaded();
			ev.GameObject = gameObject;
			GameSystem.Dispatch(ev, !EventName.IsNullOrEmpty() ? EventName : name);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_DisableChildren()
		{
			if (DisableChildren == false)
				return;

			var tf = transform;
			// Only direct children are deactivated; grandchildren keep their own active flag but
			// become inactive in the hierarchy.
			for (int i = 0; i < tf.childCount; ++i)
				tf.GetChild(i).gameObject.SetActive(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_Activate()
		{
			if (Activate == false)
				return;

			for (int i = 0; i < ActivateTargets.Count; i++)
				ActivateTargets[i].SetActive(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_Attach()
		{
			if (Attach == false)
				return;

			// A null target, from an empty path or no match, only logs an error and leaves the
			// object under its current parent.
			var gameObj = FindTarget();
			// With worldPositionStays false, the local position, rotation and scale are kept
			// relative to the new parent.
			if (gameObj != null)
				transform.SetParent(gameObj.transform, false);
			else
				Debug.LogError("LoadedEntity.Process_Attach(): Can't find the target: " + TargetParentPath);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Process_HandOverChildren()
		{
			if (HandOverChildren == false)
				return;
			// Attach and hand-over use the same target, so when both flags are set the hand-over
			// is refused and only the attach from Process_Attach has taken effect.
			if (Attach)
			{
				Debug.LogError("LoadedEntity.Process_HandOverChildren(): Attach & HandOver shouldn't be true simultaneously");
				return;
			}

			var gameObj = FindTarget();
			if (gameObj != null)
			{
				var newParent = gameObj.transform;
				var tr = transform;
				// Walks backwards because each SetParent removes the child from this transform;
				// counting up would shift the indices and skip every other child.
				for (int i = tr.childCount - 1; i >= 0; i--)
				{
					var childTr = tr.GetChild(i);
					childTr.SetParent(newParent, false);
				}
			}
			else
				Debug.LogError("LoadedEntity.Process_HandOverChildren(): Can't find the target: " + TargetParentPath);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		GameObject FindTarget()
		{
			// GameObject.Find matches only active objects, so a target that is inactive at this
			// point is not found.
			if (!TargetParentPath.IsNullOrEmpty())
				return GameObject.Find(TargetParentPath);

			return null;
		}

		// ====================================={====================================
		// Event Classes
		// =========================================================================
		//
		public class Loaded : MessageBase
		{
			public GameObject GameObject;
		}
	}
}
