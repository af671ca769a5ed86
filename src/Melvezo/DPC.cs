using System;

namespace Melvezo
{
    //delayed procedure call
    //단순히 원하는 함수를 호출한다는 목적이다
    //시간딜레이가 없는 경우 에도 사용 가능
    public class DPC
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DPC() {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Reserve(float delay, Action procedure)
        {
            DPCModule.Reserve(delay, procedure);
        }
        //주어진 주기마다 procedure를 실행할 수 있도록 한다
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PeriodicReserve(float period, Action procedure)
        {
            DPCModule.PeriodicReserve(period, procedure);
        }
    }

    //Game system dispatch를 이용하여 실행된 함수가 바로 끝내지 않고 여러 프레임에 걸쳐 협력루틴하도록 만들 수 있다.

    public class DPCModule : Module
	{

        public class Dpc_Internal : MessageBase
		{
            public float Delay;
            public Action Procedure;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DPCModule() {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Update()
        {
        }

        //IMessage에 담긴 procecure를 실행한다.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        void Handler_Dpc_Internal(Dpc_Internal msg)
        {
            // Runs whatever was reserved; a null procedure would throw here, in the dispatcher,
            // not in Reserve.
            msg.Procedure();
        }

        //delay후에 IMessage에 담긴 procedure를 실행하는 코드이다
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Reserve(float delay, Action procedure)
        {
          var msg = new Dpc_Internal { Procedure = procedure, Delay = delay };
          // Delay is stored on the message as well as passed here, so the handler side can reuse
          // it when rescheduling.
          GameSystem.DelayedDispatch(msg.Delay, msg);
        }
        //period마다 procedure를 실행하게 된다
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PeriodicReserve(float period, Action procedure)
        {
            var dpc = new Dpc_Internal { Delay = period };
            // The lambda captures dpc so it can reschedule itself, so dpc must be created before
            // Procedure is assigned.
            dpc.Procedure = () =>
            {
                procedure();
                // Re-dispatches the same message object from inside its own handler, so the
                // procedure repeats every period with no way to stop it. The next wait starts only
                // after procedure() returns, and if procedure throws, the chain ends.
                GameSystem.DelayedDispatch(dpc.Delay, dpc);
            };
            // Only the first dispatch is made here; the first call happens after one full period,
            // not immediately.
            GameSystem.DelayedDispatch(dpc.Delay, dpc);
        }
    }
}
