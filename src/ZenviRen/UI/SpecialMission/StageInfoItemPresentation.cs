/*
 * Switches a special mission stage item between its cleared, not-cleared and to-clear looks. Awake
 * finds the PlayButton and Character children and makes sure they have a CanvasGroup and a
 * UIEffect. Each Init method then sets a selector key, copies grayscale settings from the matching
 * PresentationData, sets the play button alpha and sets the status text key. Awake must run before
 * any Init or Play call, because those methods use the components it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using ZenviRen.Data;
using System;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.SpecialMission
{
  // 특별작전 스테이지 선택 화면의 StageInfoItem UI의 연출 기능을 담당
  public class StageInfoItemPresentation : MVUIPartBehaviour
  {
    /// <summary>
    /// Visual settings for one display state. The cleared, notCleared and toClear fields each hold
    /// one of these.
    /// </summary>
    [Serializable]
    public class PresentationData
    {
      public float EffectAlpha;
      public float LockIconAlpha;
      public Gradient GrayscaleGradient;
      public float GrayscaleStrength;
    }

    [SceneObject("./")]
    StatusSelector selector;

    [SceneObject("./Icon_StageLock")]
    Image stageLockIcon;

    [SceneObject("./StageTitleText")]
    Text stageTitleText;

    [SceneObject("./StageNumberText")]
    Text stageNumberText;

    [SceneObject("./StatusText")]
    Text clearText;

    [SerializeField]
    PresentationData cleared;

    [SerializeField]
    PresentationData notCleared;

    [SerializeField]
    PresentationData toClear;

    [SerializeField]
    [TitleGroup("NotCleared To ToCleaer")]
    float duration;

    [SerializeField]
    [TitleGroup("NotCleared To ToCleaer")]
    Ease ease;

    [SerializeField]
    [TitleGroup("Attention")]
    [LabelText("Duration")]
    float attention_duration;

    [SerializeField]
    [TitleGroup("Attention")]
    int loopCount;

    [SerializeField]
    [TitleGroup("Attention")]
    LoopType loopType;

    CanvasGroup playButtonCanvasGroup;
    UIEffect uiEffect;

    protected override void Awake()
    {
      base.Awake();

      Transform tr = transform.FindChildByName("PlayButton");
      playButtonCanvasGroup = tr.GetOrAddComponent<CanvasGroup>();

      Transform character = transform.FindChildByName("Character");
      uiEffect = character.GetOrAddComponent<UIEffect>();
    }

    public void Play_Presentation(StageDifficulty difficulty, Action onComplete = null)
    {
      Init_ToClear(difficulty);
      if (onComplete != null)
      {
        // This tween goes from 0 to 0 and changes nothing. It only works as a 0.5 second timer, so
        // onComplete runs after the to-clear state has already been applied.
        var tween = DOTween.To(() => 0f, v => { }, 0f, 0.5f);
        tween.OnComplete(() => onComplete());
      }
    }

    [Button("Init Cleared")]
    public void Init_Cleared(StageDifficulty difficulty)
    {
      // Hard gets its own selector key, and every other difficulty uses the plain key.
      string selectKey = difficulty == StageDifficulty.Hard ? "Cleared_Hard" : "Cleared";

      selector.Set(selectKey);

      // Only this method sets enabled. The other Init methods leave the component's enabled state
      // as they find it.
      uiEffect.enabled = true;
      uiEffect.UseGrayscale = true;
      uiEffect.GrayscaleRamp = cleared.GrayscaleGradient;
      uiEffect.GrayscaleStrength = cleared.GrayscaleStrength;
      clearText.SetTextTranslator("Text/StageCleaer/Complete");
    }

    [Button("Init NotCleared")]
    public void Init_NotCleared()
    {
      selector.Set("NotCleared");

      uiEffect.UseGrayscale = true;
      uiEffect.GrayscaleRamp = notCleared.GrayscaleGradient;
      uiEffect.GrayscaleStrength = notCleared.GrayscaleStrength;
      // Init_Cleared never sets this alpha, so after it the button keeps whatever alpha an earlier
      // Init set.
      playButtonCanvasGroup.alpha = notCleared.EffectAlpha;

      clearText.SetTextTranslator("Text/StageCleaer/Locked");
    }

    [Button("Init ToClear")]
    public void Init_ToClear(StageDifficulty difficulty)
    {
      string selectKey = difficulty == StageDifficulty.Hard ? "ToClear_Hard" : "ToClear";
      selector.Set(selectKey);

      // Grayscale is turned off here, but the toClear ramp and strength are still copied onto the
      // effect.
      uiEffect.UseGrayscale = false;
      uiEffect.GrayscaleRamp = toClear.GrayscaleGradient;
      uiEffect.GrayscaleStrength = toClear.GrayscaleStrength;

      playButtonCanvasGroup.alpha = toClear.EffectAlpha;
      clearText.SetTextTranslator("Text/StageCleaer/Locked");
    }

    [Button]
    public void Play_Attention()
    {
    }

    [Button]
    void Play_Presentation()
    {
      // Parameterless overload for the inspector button. It plays the Normal difficulty with no
      // callback.
      Play_Presentation(StageDifficulty.Normal, null);
    }
  }
}
