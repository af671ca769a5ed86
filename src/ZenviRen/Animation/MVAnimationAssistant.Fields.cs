using UnityEngine;

namespace ZenviRen.Animation;

public partial class MVAnimationAssistant
{
	public partial class MVAnimationMessageBase
	{
		/// <summary>
		/// The object whose animation sent the message; set only while the message is sent.
		/// </summary>
		public GameObject GameObject;
		public Animator Animator;
	}

	/// <summary>
	/// When not empty, the filter the messages are sent with; otherwise the object's scene path is.
	/// </summary>
	[SerializeField]
	private string EventName = string.Empty;

	private GameObject gameObj;
	private Animator animator;
	private string messageFilter;
}
