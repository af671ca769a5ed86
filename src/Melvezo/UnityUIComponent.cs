using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Melvezo
{
    // UnityEngine.UI 를 사용하는 객체를 위한 컴포넌트.
    public class UnityUIComponent : UIBehaviour 
    {
        [NonSerialized]
        private bool			isInitialized = false;
        private Dispatcher		nodeDispatcher;

        private NodeForwarder	nodeForwarder = new NodeForwarder();

        // 외부에서 메시지 보낼 때 쓰기.
        public bool Dispatch(MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(null, msg, filter);
        }

        // 외부에서 특정 객체에게 보낼 때 쓰기.
        // (뭐 굳이? 할 수도 있지만 전체 디스패처에서 먼저 찾지 않으니 한번 더 순회하게됨.)
        public bool DispatchTo(object receiver, MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(receiver, msg, filter);
        }

        // 내부에서 메시지 보낼 때 쓰기.
        public bool InnerDispatch(MessageBase msg, object filter)
        {
            // nodeDispatcher is set only if a DispatcherNodeComponent is on this same object at
            // initialization.
            if (nodeDispatcher == null)
            {
                Debug.LogWarning("UnityComponent.InnerDispatch(): No DispatcherNodeComponent exists: " + this.transform.GetFullName());
                return false;
            }
            return nodeDispatcher.Dispatch(null, msg, filter);
        }

		#region Unity Lifecycle Callbacks

		/// <summary>
		/// Both Awake and OnEnable call Initialize. The isInitialized guard makes the second call a
		/// no-op, so registration happens once per object lifetime, not once per enable.
		/// </summary>
		protected override void Awake()
		{
			Initialize();
		}

		protected override void OnEnable()
		{
			Initialize();
		}

		protected override void OnDestroy()
		{
			Cleanup();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            // Injection happens first, so injected members are ready before any dispatcher can
            // call the registered methods.
            GameSystem.Inject(this);

            // local dispatcher init
            DispatcherNodeComponent nodeComponent = GetComponent<DispatcherNodeComponent>();
            if (nodeComponent != null)
            {
                nodeDispatcher = nodeComponent.Dispatcher;
            }

            if (nodeDispatcher != null)
            {
                // 디스패처 자신은 등록하지 않는다.
                nodeDispatcher.RegisterMethods(this, null, true);
            }

            // global dispatcher init
            // local dispatcher 보다 나중에 호출. 나중에 숨겨진 메시지를 처리하기 위해.
            GameSystem.Dispatcher.RegisterMethods(this, null, false);

            // Setup comes after registration. Dispatch before this point would log an error and
            // use the game-wide dispatcher.
            nodeForwarder.Setup(this);
            isInitialized = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Cleanup()
        {
            if (!isInitialized)
            {
                return;
            }

            // global dispatcher cleanup.
            if (GameSystem.IsInitialized)
            {

                // Unregistration runs in the reverse order of registration: global first, then
                // local.
                GameSystem.Dispatcher.UnregisterMethods(this, null, false);

                // local dispatcher cleanup.
                if (nodeDispatcher != null)
                {
                    // 디스패처 자신은 등록재하지 않는다.
                    nodeDispatcher.UnregisterMethods(this, null, true);
                }

                GameSystem.Uninject(this);
            }

            isInitialized = false;
        }
		#endregion

    }
} // namespace Melvezo
