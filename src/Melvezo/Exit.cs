/*
 * Helpers that a chore returns to end itself. Each one performs a final action, such as switching
 * an FSM state, replying to a request, or nothing at all, and then returns the shared
 * ChoreInstructionDepot.Exit marker. ContractAnnotation halt marks code after the call as
 * unreachable.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Networking;


namespace Melvezo
{
/// <summary> Exit
/// 
/// Schedule을 종료할 때 사용되는 키워드를 정의한다.
/// 
/// </summary>
public static class Exit
{

	[MethodImpl(MethodImplOptions.NoInlining)]
	[ContractAnnotation("=> halt")]
	public static object SwitchTo<T>(FSM<T> fsm, T state, bool recurrent = false) where T : struct
	{
		// The state switch happens before the marker is returned, so it takes effect even though
		// the chore ends right after.
		fsm.SwitchTo(state, recurrent);
		return ChoreInstructionDepot.Exit;
	}

	// return Exit.Reply(request);
	[MethodImpl(MethodImplOptions.NoInlining)]
	[ContractAnnotation("=> halt")]
	public static object Reply<T>(T req) where T : RequestBase
	{
		req.Reply();
		return ChoreInstructionDepot.Exit;
	}
	
	
	// return Exit.ReplyResult(request);
	[MethodImpl(MethodImplOptions.NoInlining)]
	[ContractAnnotation("=> halt")]
	public static object ReplyResult<T>(T req, bool success) where T : SuccessRequestBase
	{
		req.ReplyResult(success);
		return ChoreInstructionDepot.Exit;
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	[ContractAnnotation("=> halt")]
	public static object AllChoreChain()
	{
		// Ends the chore with no other action.
		return ChoreInstructionDepot.Exit;
	}
}


}
