using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// Carries no settings of its own beyond its base type.
	/// </summary>
	public class RuntimeScriptDllSetting : DllBuilderSetting
	{
	}
}
