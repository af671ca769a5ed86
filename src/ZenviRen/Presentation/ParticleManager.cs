/*
 * Fades child particle effects in and out by setting the alpha of a tint color from a timer. The
 * timer counts up while appearing and down while disappearing. Awake adds a SetPropertyGraphic to
 * each UiParticles child, and alpha is written only through those graphics. Destroy starts the
 * fade-out and removes the object after the remaining time.
 */
using System;
using Sirenix.OdinInspector;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation {
  public partial class ParticleManager : MonoBehaviour {
    enum State { Appear, Disappear }

    public float FadeDuration = 0.5f;
    State currentState;
    float passedTime;
    Color tintColor;
    readonly System.Collections.Generic.List<Material> materialList = new System.Collections.Generic.List<Material>();
    readonly System.Collections.Generic.List<SetPropertyGraphic> graphicList = new System.Collections.Generic.List<SetPropertyGraphic>();

    void Awake() {
      UiParticles.UiParticles[] uiParticles = GetComponentsInChildren<UiParticles.UiParticles>();

      if (uiParticles.Length == 0) {
        Renderer[] rens = GetComponentsInChildren<Renderer>();
        foreach (var ren in rens) {
          materialList.Add(ren.material);
        }
      } else {
        foreach (UiParticles.UiParticles uiPar in uiParticles) {
          materialList.Add(uiPar.material);
          graphicList.Add(uiPar.gameObject.AddComponent<SetPropertyGraphic>());
        }
      }

      // The tint starts mid-gray at zero alpha, so effects are invisible until the Appear timer
      // raises it.
      tintColor = new Color(0.5f, 0.5f, 0.5f, 0f);
      SetParticleAlpha(0f);

      currentState = State.Appear;
    }
    public void PlayAppearence() {
      currentState = State.Appear;
    }
    /// <summary>
    /// A given duration permanently replaces FadeDuration, so later appear fades use it too.
    /// </summary>
    public void PlayDisappearence(float? fadeDuration = null) {
      if (fadeDuration.HasValue)
        FadeDuration = fadeDuration.Value;

      // The Appear branch can overshoot by one frame. With FadeDuration 0.5, a timer of 0.52 is
      // cut back to 0.5 before fading out.
      if (passedTime > FadeDuration)
        passedTime = FadeDuration;

      currentState = State.Disappear;
    }
    public void Destroy(float? fadeDuration = null) {
      PlayDisappearence(fadeDuration);

      // The clamped timer is the delay, so an effect that is only partly faded in is destroyed
      // sooner.
      Destroy(this.gameObject, passedTime);
    }
    void Update() {
      switch (currentState) {
        case State.Appear:
          if (passedTime < FadeDuration) {
            passedTime += Time.deltaTime;
            SetParticleAlpha(GetCurrentAlpha());
          }
          break;
        case State.Disappear:
          if (passedTime > 0f) {
            passedTime -= Time.deltaTime;
            SetParticleAlpha(GetCurrentAlpha());
          }

          break;
        default:
          Debug.LogError("비정상적인 상태에 도달했습니다");
          break;
      }
    }
    /// <summary>
    /// 제곱비례 betweeen 0.0f ~ 1.0f
    /// </summary>
    float GetCurrentAlpha() {
      // Alpha grows with the square of progress, so a timer of 0.25 out of 0.5 gives an alpha of
      // 0.25.
      float value = (float)Math.Pow(passedTime / FadeDuration, 2);

      // Values near the ends snap: 0.049 out of 0.5 squares to about 0.0096, which becomes 0, and
      // anything above 0.99 becomes 1.
      value = (value > 0.99f || value < 0.01f) ? (value > 0.5f ? 1f : 0f) : value;

      return value;
    }
    void SetParticleAlpha(float alpha) {
      foreach (var group in graphicList) {
        // Every graphic gets the same alpha. With no UiParticles children the list is empty and
        // nothing changes.
        tintColor.a = alpha;

        group.SetColor("_TintColor", tintColor);
      }
    }
    /// <summary>
    /// Odin inspector buttons for triggering the fades by hand in the editor.
    /// </summary>
    [Button]
    public void AppearDebug() {
      PlayAppearence();
    }
    [Button]
    public void DisappearDebug() {
      PlayDisappearence();
    }
  }
}
