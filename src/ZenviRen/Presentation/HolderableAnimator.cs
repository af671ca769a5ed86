/*
 * Tracks when an Animator has finished by summing the lengths of every clip in its controller and
 * advancing a timer scaled by Animator speed each frame until the timer passes that sum.
 * Initialize may run before Awake, which then skips it. Reset restarts the timer, SetTimeScale
 * changes the timer's rate through Animator speed, and JumpTime moves the playing state without
 * touching the timer.
 */
using UnityEngine;

namespace ZenviRen.Presentation {
  [RequireComponent(typeof(Animator))]
  public partial class HolderableAnimator : MonoBehaviour, IHolderable {
    Animator animator;
    float totalLength;
    float passedTime;
    bool isComplete;
    bool isInitialized;

    public float Duration => totalLength;
    void Awake() {
      if (!isInitialized) {
        Initialize();
      }
    }
    public void Initialize() {
      animator = GetComponent<Animator>();
      var clips = animator.runtimeAnimatorController.animationClips;

      for (int i = 0; i < clips.Length; i++) {
        var clip = clips[i];
        // Clips 1.0 s and 0.5 s give a Duration of 1.5 s.
        totalLength += clip.length;
      }

      isComplete = false;
      isInitialized = true;
    }
    void Update() {
      if (isComplete) {
        return;
      }
      // The check runs before the increment, so completion is reported one frame after the timer
      // passes the total.
      if (totalLength < passedTime) {
        isComplete = true;
        return;
      }

      // At speed 2, clips totalling 1.5 s complete after about 0.75 s of real time.
      passedTime += animator.speed * Time.deltaTime;
    }
    public void Reset() {
      passedTime = 0f;
      isComplete = false;
    }
    /// <summary>
    /// Advances the current state by the seconds, as a fraction of its clip's length; nothing
    /// happens when no clip matches layer 0's state.
    /// </summary>
    public void JumpTime(float seconds) {
      var curClip = GetCurrentAnimationClip();
      if (curClip != null) {
        animator.Play(curClip.name, 0, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + seconds / curClip.length);
      }
    }
    public void SetTimeScale(float scale) {
      animator.speed = scale;
    }
    public bool IsComplete() {
      return isComplete;
    }
    AnimationClip GetCurrentAnimationClip() {
      AnimationClip curClip = null;
      AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
      for (int i = 0; i < clips.Length; i++) {
        curClip = clips[i];
        var curState = animator.GetCurrentAnimatorStateInfo(0);
        // The first clip whose name matches layer 0's current state wins, and a clip named "Entry"
        // is never returned.
        if (curState.IsName(curClip.name) && curClip.name != "Entry") {
          return curClip;
        }
      }
      return null;
    }
  }

}
