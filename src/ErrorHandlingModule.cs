/*
 * Subscribes to Unity's Application.logMessageReceived while the module is registered and routes
 * each log message to a handler chosen by its LogType. Unregistering removes the subscription
 * first and then calls LastUpdate.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using Sirenix.Utilities;
using UnityEngine;
using Melvezo;


public class ErrorHandlingModule : Module
{
	private void OnHandleLogMessage(string condition, string stackTraceLogType, LogType type)
	{
		// LogType.Log has no case, so ordinary log messages reach no handler.
		switch (type)
		{
			case LogType.Assert: 
				OnHandleLogMessage_Assert(condition, stackTraceLogType, type);
				break;
			case LogType.Exception: 
				OnHandleLogMessage_Exception(condition, stackTraceLogType, type);
				break;
			case LogType.Error: 
				OnHandleLogMessage_Error(condition, stackTraceLogType, type);
				break;
			case LogType.Warning: 
				OnHandleLogMessage_Warning(condition, stackTraceLogType, type);
				break;
		}
	}

	private void OnHandleLogMessage_Assert(string condition, string stackTraceLogType, LogType type)
	{
	}
	
	private void OnHandleLogMessage_Exception(string condition, string stackTraceLogType, LogType type)
	{
	}
	
	private void OnHandleLogMessage_Error(string condition, string stackTraceLogType, LogType type)
	{
	}
	
	private void OnHandleLogMessage_Warning(string condition, string stackTraceLogType, LogType type)
	{
		
	}
	
	private List<string> errorsInTween = new List<string>();
	
	public override void OnRegistered()
	{
		// This must stay paired with the removal in OnUnregistering; otherwise the static event
		// keeps the module alive and it keeps receiving messages.
		Application.logMessageReceived += OnHandleLogMessage;
	}
	
	public override void OnUnregistering()
	{
		Application.logMessageReceived -= OnHandleLogMessage;
		
		LastUpdate();
	}
	
	public override void LastUpdate()
	{

	}
}
