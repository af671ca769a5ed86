/*
 * Finds a type by assembly name and full type name, giving null when either one is missing. Also
 * picks which using namespace GetCodableName may drop from a type's full name, and holds shared
 * empty arrays for reflection calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace Melvezo
{
	public class TypeEx
	{

		#region Variables

		public static readonly System.Type[] ZERO_TYPE_ARRAY = new System.Type[0];
		public static readonly object[] ZERO_PARAMS_ARRAY = new object[0];
		public static readonly System.Reflection.ParameterModifier[] ZERO_MODIFIER_ARRAY = new System.Reflection.ParameterModifier[0];

		#endregion


		#region APIs

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Type Find(AppDomain appDomain, string assemblyName, string typeFullName)
		{
			var assembly = AssemblyEx.FindAssembly(appDomain, assemblyName);
			// With throwOnError false, GetType returns null for an unknown name instead of
			// throwing.
			return (assembly != null) ? assembly.GetType(typeFullName, false) : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Type Find(string assemblyName, string typeFullName)
		{
			return Find(AppDomain.CurrentDomain, assemblyName, typeFullName);
		}
		#endregion


		#region Internal Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string SelectProperNamespace(string typeFullName, List<string> usings)
		{
			string fillerNamespace = null;
			// A using is skipped unless the name continues with a dot and at least two more
			// characters after it.
			foreach (var use in usings)
			{
				// 조건이 맞는지 확인.
				if (use.Length + 2 >= typeFullName.Length)
				{
					// Short Length.
					continue;
				}
				if (!typeFullName.StartsWith(use))
				{
					// Not Starts with
					continue;
				}
				if (typeFullName[use.Length] != '.')
				{
					// No Dot
					continue;
				}
				// The using must be the type's own namespace, not only a parent of it.
				int nameEnd = typeFullName.IndexOfAny(new[] { '<', '`', '[', '+' });
				// Only the last dot before any generic, array or nested marker counts. For
				// "Ns.Sub.Item" with usings "Ns" and "Ns.Sub", that dot is at index 6, so "Ns"
				// (length 2) is skipped and "Ns.Sub" (length 6) is chosen.
				if (typeFullName.LastIndexOf('.', nameEnd < 0 ? typeFullName.Length - 1 : nameEnd) != use.Length)
				{
					// Parent namespace only
					continue;
				}

				// 해당됨.
				if ((fillerNamespace == null || fillerNamespace.Length < use.Length))
				{
					fillerNamespace = use;
				}
			}
			return fillerNamespace;
		}
		#endregion
	}
}
