using System;
using System.Runtime.CompilerServices;
using Melvezo;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
	/// <summary>
	/// Forwards messages of type T to a callback until Unregister is called.
	/// </summary>
	class MessageAwaiter<T> where T: Melvezo.MessageBase
	{
		bool isRegistered;
		bool isDead;
		Action<T> onReceivedMessage;

		public MessageAwaiter(Action<T> onReceivedMessage)
		{
			this.onReceivedMessage = onReceivedMessage;
			// Registration is skipped when GameSystem is not yet initialized, and such an awaiter
			// never receives messages.
			RegisterSelf();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unregister()
		{
			UnreigsterSelf();
			// Set after unregistering so a message still being dispatched is dropped instead of
			// reaching the callback.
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

			// Only objects that were actually registered are unregistered, so calling Unregister
			// twice or on a never-registered awaiter does nothing.
			if (isRegistered == false)
			{
				return;
			}

			Melvezo.GameSystem.UnregisterObject(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void MessageHandler(T msg)
		{
			// Messages that arrive after Unregister are ignored.
			if (isDead == false)
			{
				onReceivedMessage(msg);
			}
		}
	}
}
