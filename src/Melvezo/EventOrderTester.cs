/*
 * Writes a console line for each Unity message the component receives, made of the object name, a
 * dot and the message name, so the order in which the engine calls them can be read off the log.
 * All handlers go through Print except the audio callback, which uses a name copied in OnEnable.
 * Values the engine passes to handlers are ignored.
 */
using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// Not marked ExecuteInEditMode, so outside Play mode only editor-driven messages such as Reset
	/// and the gizmo callbacks appear; in Play mode Update and the other per-frame or per-step
	/// messages flood the console.
	/// </summary>
	public class EventOrderTester : MonoBehaviour
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Awake() => Print(nameof(Awake) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Start() => Print(nameof(Start) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Reset() => Print(nameof(Reset) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnEnable()
		{
			// Copied here because Object.name may only be read on the main thread, while
			// OnAudioFilterRead runs on the audio thread; the copy goes stale if the object is
			// renamed while enabled.
			cachedName = name;
			Print(nameof(OnEnable) + "()");
		}

		/// <summary>
		/// Copy of the object name, for callbacks that run off the main thread.
		/// </summary>
		string cachedName;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDisable() => Print(nameof(OnDisable) + "(): ");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDestroy() => Print(nameof(OnDestroy) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Update() => Print(nameof(Update) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void LateUpdate() => Print(nameof(LateUpdate) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void FixedUpdate() => Print(nameof(FixedUpdate) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseEnter() => Print(nameof(OnMouseEnter) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseOver() => Print(nameof(OnMouseOver) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseExit() => Print(nameof(OnMouseExit) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseDown() => Print(nameof(OnMouseDown) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseUp() => Print(nameof(OnMouseUp) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseUpAsButton() => Print(nameof(OnMouseUpAsButton) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnMouseDrag() => Print(nameof(OnMouseDrag) + "()");

		/// <summary>
		/// The collision messages are declared without a Collision parameter, which Unity accepts;
		/// the contact data is then not passed in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnCollisionEnter() => Print(nameof(OnCollisionEnter) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnCollisionExit() => Print(nameof(OnCollisionExit) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnCollisionStay() => Print(nameof(OnCollisionStay) + "()");

		/// <summary>
		/// Sent when any renderer on this object enters or leaves the view of any camera, the Scene
		/// view camera included.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnBecameVisible() => Print(nameof(OnBecameVisible) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnBecameInvisible() => Print(nameof(OnBecameInvisible) + "()");

		/// <summary>
		/// In the built-in render pipeline, OnPreCull, OnPreRender and OnPostRender reach only
		/// scripts on a Camera, so on other objects these lines never appear.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnPreCull() => Print(nameof(OnPreCull) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnPreRender() => Print(nameof(OnPreRender) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnPostRender() => Print(nameof(OnPostRender) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnRenderObject() => Print(nameof(OnRenderObject) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnWillRenderObject() => Print(nameof(OnWillRenderObject) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnRenderImage(RenderTexture src, RenderTexture dest) => Print(nameof(OnRenderImage) + "()");

		/// <summary>
		/// Gizmo callbacks run in the editor whenever the Scene view repaints, and the Selected
		/// variant only while this object is selected.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDrawGizmosSelected() => Print(nameof(OnDrawGizmosSelected) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDrawGizmos() => Print(nameof(OnDrawGizmos) + "()");

		/// <summary>
		/// The pause and focus flags are not logged, so the line shows that the message arrived but
		/// not which state it reported.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnApplicationPause(bool pauseStatus) => Print(nameof(OnApplicationPause) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnApplicationFocus(bool hasFocus) => Print(nameof(OnApplicationFocus) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnApplicationQuit() => Print(nameof(OnApplicationQuit) + "()");

		/// <summary>
		/// Builds the line itself rather than calling Print, because Print reads name, which is not
		/// allowed off the main thread; data and channels are left unchanged, so the audio passes
		/// through as it is.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnAudioFilterRead(float[] data, int channels) => Debug.Log(cachedName + "." + nameof(OnAudioFilterRead) + "()");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnAnimatorMove() => Print(nameof(OnAnimatorMove) + "()");

		/// <summary>
		/// Called once per animator layer that has IK Pass enabled; the layer index is not logged,
		/// so the layers cannot be told apart in the output.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnAnimatorIK(int layerIndex) => Print(nameof(OnAnimatorIK) + "()");

		/// <summary>
		/// Reads name on each call, so a rename shows up in later lines; it must run on the main
		/// thread.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Print(string str) => Debug.Log(name + "." + str);
	}
}
