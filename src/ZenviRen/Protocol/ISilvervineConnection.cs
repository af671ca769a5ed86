/*
 * Server call contract keyed by category and method name: Send returns the response directly,
 * while SendAsync passes the response to a callback or a LogicError to the error callback.
 */
using System;

namespace ZenviRen.Protocol
{
	public interface ISilvervineConnection
	{
		ResType Send<ReqType, ResType>(string category, string method, ReqType arg) where ResType : class;
		void SendAsync<ReqType, ResType>(string category, string method, ReqType arg, Action<ResType> callback, Action<LogicError> errorCallback) where ResType : class;
	}
}
