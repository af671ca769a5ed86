/*
 * Routes register and unregister module messages to the cord captured when this module was
 * registered, so that cord is changed even if another cord is current when a message is handled.
 */
using System;

namespace Melvezo
{
    public class CordManageModule : Module
    {
        Cord curCord;

        public override void OnRegistered()
        {
            // 다중으로 cord가 등록되는거를 방지하기 위해서 이렇게 처리.
            curCord = Cord.Current;
        }

        [Handler]
        void Handler(RegisterModuleCall call)
        {
            curCord.RegisterModule(call.Module, call.Priority);
        }

        [Handler]
        void Handler(UnregisterModuleCall call)
        {
            // An explicit module instance wins; otherwise the module is looked up by type in the
            // cord's module manager.
            IModule module = call.Module ?? curCord.ModuleManager.Find(call.ModuleType);
            curCord.UnregisterModule(module);
        }

        public class RegisterModuleCall : MessageBase
        {
            public IModule Module;
            public int Priority = 3000;
        }

        public class UnregisterModuleCall : MessageBase
        {
            public IModule Module;
            public Type ModuleType;
        }
    }
}
