/*
 * Method attribute, repeatable on one method, carrying a State object and a ForAllState flag as
 * plain data, with no logic of its own.
 */
namespace Melvezo
{
	using System;
	using System.Runtime.CompilerServices;
	using JetBrains.Annotations;

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	[MeansImplicitUse(ImplicitUseKindFlags.Access)]
	public class FSMAttribute : System.Attribute
	{
		public object State;
		public bool ForAllState;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FSMAttribute() { }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FSMAttribute(object state) { this.State = state; }
	}//class FSMAttribute

}//namespace Melvezo
