using System;
using System.Runtime.CompilerServices;
using Melvezo;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
	/// <summary>
	/// Forwards queries of type T to a callback until Unregister is called; registers on the same
	/// terms as MessageAwaiter.
	/// </summary>
	class  QueryAwaiter<T> where T: Melvezo.QueryBase
	{
		bool isRegistered;
		bool isDead;
		Func<T, bool> onReceivedQuery;

		public QueryAwaiter(Func<T, bool> onReceivedQuery)
		{
			this.onReceivedQuery = onReceivedQuery;
			RegisterSelf();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unregister()
		{
			UnreigsterSelf();
			// After this the handler answers false without calling the callback.
			isDead = true;
		}
		
		/// GetLivingObjectsWithAttribute 함수를 사용 하는 object는 일단 Safe하게 GameSystem이 초기화 된 후 등록을 해준다.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void RegisterSelf()
		{
			if (Melvezo.GameSystem.IsInitialized == false)
			{
				return;
			}

			Melvezo.GameSystem.RegisterObject(this);
			isRegistered = true;
		}

		/// GetLivingObjectsWithAttribute 함수를 사용 하는 object는 일단 Safe하게 GameSystem이 초기화 된 후 Unregister 시킨다.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UnreigsterSelf()
		{
			if (Melvezo.GameSystem.IsInitialized == false)
			{
				return;
			}

			// Only unregisters what was registered, so repeated calls are harmless.
			if (isRegistered == false)
			{
				return;
			}

			Melvezo.GameSystem.UnregisterObject(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		bool QueryHandler(T query)
		{
			// A dead awaiter answers false rather than calling the callback.
			return isDead == false ? onReceivedQuery(query) : false;
		}
	}
}
