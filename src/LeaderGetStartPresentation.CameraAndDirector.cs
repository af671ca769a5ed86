using UnityEngine;
using ZenviRen.Presentation;

public partial class LeaderGetStartPresentation
{
	private Camera cam;
	private PlayableDirectorHelper directorHelper;
	/// <summary>
	/// Set by Setup, cleared when the presentation starts.
	/// </summary>
	private bool isSetup;
}
