/*
 * Marks methods that Unity calls, so analysis counts them used.
 */
using System;
using JetBrains.Annotations;

namespace Melvezo
{
	[MeansImplicitUse(ImplicitUseKindFlags.Access)]
	[AttributeUsage(AttributeTargets.Method)]
	public class UnityHandlerAttribute : Attribute
	{
	}
}
