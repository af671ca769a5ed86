using UnityEngine;
using UnityEngine.Events;

namespace Melvezo
{
    
    
/// <summary>
/// ChoreSignalReply 요청을 처리하고 Response한다.
/// </summary>
public class ChoreSignalReply<T> : ChoreSignal where T : RequestBase
{
	public T Req;
	
	// 채널이 없어서 처리하지 못하였다.
	public bool IsNotHandled;
	
	
	public ChoreSignalReply(T req_, object filter)
	{
		Req = req_;
		
		// The reply is tied to the dispatcher current at construction; Cancel looks it up again.
		Dispatcher dispatcher = Cord.GetCurrentDispatcher();
		
		// 리퀘스트 핸들러가 존재하지 않으면 return false.
		if (dispatcher.Request(Req, ReplyHandler, filter) == false)
		{
			// ChoreScheduler에 Trigger 되도록.
			base.Cancel();
			
			// 처리하지 못하였음을 알림.
			IsNotHandled = true;
		}
	}
	
	
	public override void Cancel()
	{
		Dispatcher dispatcher = Cord.GetCurrentDispatcher();
		dispatcher.CancelReplyHandler(Req, ReplyHandler);
		base.Cancel();
	}
	
	
	/// <summary>
	/// The reply message is not stored; read results from Req.
	/// </summary>
	private void ReplyHandler(T msg)
	{
		Trigger();
	}
}


}
