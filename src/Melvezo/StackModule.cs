using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 모듈을 스택형 구조로 구현할 수 있는 기능을 제공하는 모듈
    /// </summary>
    public class StackModule : IModule
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        StackModule _Top;
        /// <summary>
        /// STACK-TOP
        /// </summary>
        public StackModule Top
        {
            get => _Top;
            private set => _Top = value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        StackModule _Bottom;
        /// <summary>
        /// STACK-BOTTOM
        /// </summary>
        public StackModule Bottom
        {
            get => _Bottom;
            private set => _Bottom = value;
        }

        /// <summary>
        /// 다른 스택 모듈이 Push된 상태인 경우 true
        /// </summary>
        public bool IsStacked => null != Top;


        /// <summary>
        /// Top-only logic runs only while nothing is pushed above; Always logic runs in either
        /// case.
        /// </summary>
        void IModule.Update()
        {
            if (false == this.IsStacked)
                this.UpdateOnTop();

            this.UpdateAlways();
        }

        void IModule.FixedUpdate()
        {
            // Both branches run FixedUpdateAlways; only FixedUpdateOnTop depends on the stack
            // state.
            if (true == this.IsStacked)
            {
                this.FixedUpdateAlways();
            }
            else
            {
                this.FixedUpdateOnTop();
                this.FixedUpdateAlways();
            }
        }

        void IModule.LastUpdate()
        {
            if (false == this.IsStacked)
                this.LastUpdateOnTop();

            this.LastUpdateAlways();
        }

        void IModule.OnRegistered()
        {
            this.OnRegistered();
        }

        /// <summary>
        /// Unregistering cascades upward: modules stacked above are unregistered first, then this
        /// one detaches from the module below.
        /// </summary>
        void IModule.OnUnregistering()
        {
            if (true == this.IsStacked)
            {
                // The top module's own unregistration also runs this cleanup, so a whole chain
                // above is torn down recursively.
                GameSystem.UnregisterModule(this.Top);

                this.Top = null;
            }

            if (null != Bottom)
            {
                // The module below is notified and becomes the top again before this module's own
                // OnUnregistering runs.
                this.Bottom.OnUnstacking();
                this.Bottom.Top = null;
                this.Bottom = null;
            }

            this.OnUnregistering();
        }

        /// <summary>
        /// 모듈을 스택형으로 쌓아 올리는 기능.
        /// <br/>
        /// 스택 최상단에 스택 모듈이 있는 상태면 게임의 lifecycle상 이 모듈의 처리가 되지 않는다.
        /// </summary>
        protected T PushModule<T>(T module) where T : StackModule
        {
            // Only one module may sit directly above; a second push logs an error and returns null
            // without registering.
            if (true == this.IsStacked)
            {
                Debug.LogError("StackModule.PushModule(): Already stacked.");
                return null;
            }

            // The pushed module is registered before the links are set, so its OnRegistered runs
            // without knowing its Bottom.
            GameSystem.RegisterModule(module, ModulePriority.Default);
            this.Top = module;
            module.Bottom = this;

            this.OnStacked();

            return module;
        }

        /// <summary>
        /// Only the topmost module with something beneath it may pop itself; otherwise it logs and
        /// does nothing.
        /// </summary>
        protected void PopModule()
        {
            if (null == this.Bottom)
            {
                Debug.Log("StackModule.PopModule(): Not stacked.");
                return;
            }

            if (true == this.IsStacked)
            {
                Debug.Log("StackModule.PopModule(): Not module on top.");
                return;
            }
            
            // Links are cleared before unregistering, so the OnUnregistering path finds no Bottom
            // and does not call OnUnstacking twice.
            this.Bottom.OnUnstacking();
            this.Bottom.Top = null;
            this.Bottom = null;

            GameSystem.UnregisterModule(this);
        }

        /// <summary>
        /// ! 이 모듈이 스택에서 가장 최상단에 위치할 경우 호출된다.
        /// </summary>
        protected virtual void UpdateOnTop() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라도 호출된다.
        /// </summary>
        protected virtual void UpdateAlways() { }
        protected virtual void OnRegistered() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라면 호출되지 않는다.
        /// </summary>
        protected virtual void OnUnregistering() { }
        /// <summary>
        /// ! 이 모듈이 스택에 모듈을 쌓았을 때 호출된다.
        /// </summary>
        protected virtual void OnStacked() { }
        /// <summary>
        /// ! 이 모듈이 스택에서 내려왔을 때 호출된다.
        ///  (이 모듈의 OnUnregistering() 함수는 호출되지 않는다)
        /// </summary>
        protected virtual void OnUnstacking() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라면 호출되지 않는다.
        /// </summary>
        protected virtual void FixedUpdateOnTop() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라도 호출된다.
        /// </summary>
        protected virtual void FixedUpdateAlways() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라면 호출되지 않는다.
        /// </summary>
        protected virtual void LastUpdateOnTop() { }
        /// <summary>
        /// ! 이 모듈이 스택에 쌓인 상태라도 호출된다.
        /// </summary>
        protected virtual void LastUpdateAlways() { }
    }
}
