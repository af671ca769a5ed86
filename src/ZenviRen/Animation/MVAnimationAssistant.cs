/*
 * Turns the start and end of each clip in the attached Animator's controller into begin and end
 * messages on the game dispatcher. Start must run first. It caches the GameObject and Animator,
 * adds the clip events and sets the filter that Dispatch sends every message with.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Melvezo;
using static Melvezo.GameSystem;
using UnityEngine;

namespace ZenviRen.Animation;

[RequireComponent(typeof(Animator))]
public partial class MVAnimationAssistant : MonoBehaviour
{
	public partial class MVAnimationMessageBase : MessageBase
	{
	}

	public class AnimationBegin : MVAnimationMessageBase
	{
	}

	public class AnimationEnd : MVAnimationMessageBase
	{
	}

	private static AnimationBegin beginMsg;

	private static AnimationEnd endMsg;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PrintMessageFilter()
	{
		Debug.Log("FullPath: " + transform.GetFullName() + " / MessageFilter: " + messageFilter);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Dispatch(MVAnimationMessageBase msg)
	{
		// Both messages are static and shared by all instances. They carry this object's
		// references only during the send and are cleared after it.
		msg.GameObject = gameObj;
		msg.Animator = animator;
		GameSystem.Dispatcher.Dispatch(null, msg, messageFilter);
		msg.GameObject = null;
		msg.Animator = null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Start()
	{
		gameObj = base.gameObject;
		animator = gameObj.GetComponent<Animator>();
		RegisterEvents();
		// An empty EventName falls back to the hierarchy path; any other value, null included, is
		// used as it stands.
		messageFilter = ((!(EventName != string.Empty)) ? BuildMessageFilter() : EventName);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RegisterEvents()
	{
		AnimationClip[] animationClips = animator.runtimeAnimatorController.animationClips;
		for (int i = 0; i < animationClips.Length; i++)
		{
			AnimationClip animationClip = animationClips[i];
			checked
			{
				AnimationEvent beginEvent = new AnimationEvent
				{
					time = 0f,
					functionName = "OnBegin",
					messageOptions = SendMessageOptions.DontRequireReceiver
				};
				// The end event is placed at the clip's length, and DontRequireReceiver means
				// Unity reports no error when nothing handles OnBegin or OnEnd.
				AnimationEvent endEvent = new AnimationEvent
				{
					time = animationClip.length,
					functionName = "OnEnd",
					messageOptions = SendMessageOptions.DontRequireReceiver
				};
				// Clips can be shared between animators, so an event is added only if none with
				// that function name exists yet, which avoids duplicates from other instances.
				if (!HasEvent(animationClip, "OnBegin"))
				{
					animationClip.AddEvent(beginEvent);
				}
				if (!HasEvent(animationClip, "OnEnd"))
				{
					animationClip.AddEvent(endEvent);
				}
			}
		}
	}

	private static bool HasEvent(AnimationClip clip, string functionName)
	{
		AnimationEvent[] events = clip.events;
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i].functionName == functionName)
			{
				return true;
			}
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private string BuildMessageFilter()
	{
		string separator = "/";
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(base.gameObject.name);
		GameObject current = gameObj;
		// Each parent's name and a slash go in front, so Hand under Arm under Root builds Hand,
		// then Arm/Hand, then Root/Arm/Hand.
		while (current.transform.parent != null)
		{
			string parentName = current.transform.parent.gameObject.name;
			stringBuilder.Insert(0, parentName);
			stringBuilder.Insert(parentName.Length, separator);
			current = current.transform.parent.gameObject;
		}
		return stringBuilder.ToString();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnBegin()
	{
		// Begin is sent only while the animator is enabled; OnEnd has no such check.
		if (animator.enabled)
		{
			Dispatch(beginMsg);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnEnd()
	{
		Dispatch(endMsg);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static MVAnimationAssistant()
	{
		beginMsg = new AnimationBegin();
		endMsg = new AnimationEnd();
	}
}
