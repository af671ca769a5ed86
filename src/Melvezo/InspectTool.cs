using System;
using System.Reflection;
using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// 객체를 검사하는 툴입니다.
	/// </summary>
	public class InspectTool
	{
		/// <summary>
		/// obj 내부에서 FSM 객체를 찾아서 반환합니다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static FSM ObtainFSM(object obj)
		{
			// Only fields declared on obj's own runtime type are scanned, and the first one whose
			// declared type derives from FSM wins. A field typed exactly as FSM is skipped, since
			// IsSubclassOf is false for the type itself.
			Type objType = obj.GetType();
			FieldInfo[] fields = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fieldInfo = fields[i];
				if (fieldInfo.FieldType.IsSubclassOf(typeof(FSM)))
				{
					// Returns the field's current value, so an FSM-derived field that holds null
					// yields null here, just as if no such field existed.
					return fieldInfo.GetValue(obj) as FSM;
				}
			}

			return null;
		}

		/// <summary>
		/// obj 내부에 FSM을 찾아서 상태 전환을 로그로 출력하도록 설정합니다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetFSMTrace(object obj, bool toggle)
		{
			FSM fsm = ObtainFSM(obj);
			// A null obj throws inside ObtainFSM before this check is reached. Only an object
			// without a usable FSM field gets the error log.
			if (fsm == null)
			{
				Debug.LogError("Inspect.SetFSMTrace(): No FSM found: " + obj.GetType());
				return;
			}

			fsm.TraceStateChange = toggle;
		}
	}
}
