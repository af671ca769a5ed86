using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// What a LoadedEntity does when its (scene or prefab) object wakes up.
	/// </summary>
	public partial class LoadedEntity
	{
		public bool DebugLog;

		/// <summary>
		/// Deactivate the direct children first.
		/// </summary>
		public bool DisableChildren;

		/// <summary>
		/// Activate ActivateTargets.
		/// </summary>
		public bool Activate;
		public List<GameObject> ActivateTargets = new List<GameObject>();

		/// <summary>
		/// Parent this object under the object at TargetParentPath.
		/// </summary>
		public bool Attach;

		/// <summary>
		/// Move the children under the object at TargetParentPath.
		/// </summary>
		public bool HandOverChildren;
		public string TargetParentPath;

		/// <summary>
		/// Dispatch Loaded with EventName (or the object's name) as filter.
		/// </summary>
		public bool LoadedEvent;
		public string EventName;

		/// <summary>
		/// Destroy this object at Start.
		/// </summary>
		public bool Suicide;
	}
}
