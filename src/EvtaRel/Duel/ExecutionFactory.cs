/*
 * Turns a short execution type name and a JSON string into an IExecution. The name is prefixed
 * with the execution namespace and resolved to a type, and the JSON is deserialized into that type
 * using serializer settings built once in the static constructor.
 */
using System;

namespace EvtaRel.Duel
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using UnityEngine;
	using System.Runtime.CompilerServices;

    public class ExecutionFactory
	{
        private static readonly JsonSerializerSettings jset;
		private static readonly string executionNamespacePath;

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ExecutionFactory()
		{
			executionNamespacePath = "EvtaRel.Duel.Execution.";
			JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
			jsonSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
			jsonSerializerSettings.Binder = new IgnoreAssemblySerializationBinder();
			jset = jsonSerializerSettings;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExecutionFactory()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
       internal static IExecution Create(DuelExecutionItem ex)
        {
            return Create(ex.name, ex.data);
        }

        
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IExecution Create(string name, string data)
		{
			// The name is resolved with no assembly qualifier, so "Foo" looks up
			// "EvtaRel.Duel.Execution.Foo"; an unresolvable name returns null without
			// deserializing.
			Type type = Type.GetType(executionNamespacePath + name);
			if (type == null)
			{
				return null;
			}
			IExecution execution = JsonConvert.DeserializeObject(data, type, jset) as IExecution;
			// The raw JSON is logged when deserialization yields null or an object that is not an
			// IExecution, and null is still returned.
			if (execution == null)
			{
				Debug.Log(data);
			}
			return execution;
		}
	}
}
