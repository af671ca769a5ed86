using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// The build settings of the runtime script dll: one source folder, built in memory.
	/// </summary>
	public class RuntimeScriptDllSetting : DllBuilderSetting
	{
		/// <summary>
		/// Builds the runtime scripts under the project folder sourceFolder into RuntimeScripts.dll.
		/// </summary>
		public RuntimeScriptDllSetting(string sourceFolder)
		{
			AddSourceFolder(sourceFolder);
			SetOutputPath(System.IO.Path.Combine(Application.temporaryCachePath, "RuntimeScripts.dll"));
			GenerateInMemory = true;
		}
	}
}
