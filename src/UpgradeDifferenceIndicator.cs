/*
 * Drives a UI upgrade popup. A chosen text group shows a "+value" number and a unit in one color,
 * and a faded, enlarged copy of the group pops out over it. The group then fades away and the
 * whole indicator switches itself off. Awake pre-warms one pooled instance each of the glow and
 * the piece effects used later by the glow and trail methods. Because the appear sequence leaves
 * CanvasGroup alphas at zero and this object inactive, callers must call ResetCanvasGroupAlpha and
 * reactivate the object before showing it again.
 */
using System;
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using IxmeZa;
using ZenviRen.Localization;

public partial class UpgradeDifferenceIndicator : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        PrepareEffects();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PrepareEffects()
    {
        EffectPrefabPool.PreparePool("Prefabs/FX/Fx_UI_ExpGet_Glow", 1);
        EffectPrefabPool.PreparePool("Prefabs/FX/Fx_UI_ExpGet_Piece", 1);
    }

    //childName 使用"UpGradeText1_1"或"UpGradeText1_2" or "UpGradeText1_3"
    //這個function是把指定的一組文字開啟或關閉
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ControlSingleTextGroup(string childName, bool isActive)
    {
        var targetGo = this.gameObject.FindChild(childName);
        targetGo.SetActive(isActive);
    }

    //childName 使用"UpGradeText1_1"或"UpGradeText1_2" or "UpGradeText1_3"
    //放大數字的顏色和文字描述的顏色會同步
    //如果childName是"UpGradeText1_3"因為會有光跟餅干出現，和其他兩個不同需要另外顯示
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlaySingleTextGroupAppear(string childName, int value, string unitName, Color color, bool playGlow = false)
    {
        // Colorizing
        var targetGo = this.gameObject.FindChild(childName);
        var targetValueGo = targetGo.FindChild("Number");
        var targetValueText = targetValueGo.GetComponent<Text>();
        // Number and unit get the same color and are set before the copy below is made, so the
        // copy inherits both; a value of 25 shows as "+25".
        FontManager.CheckDefaultFont(targetValueText).text = "+" + value;
        targetValueText.color = color;

        var targetUnitGo = targetGo.FindChildByName("Unit");
        var targetUnitText = targetUnitGo.GetComponent<Text>();
        FontManager.CheckDefaultFont(targetUnitText).text = unitName;
        targetUnitText.color = color;

        // 放大
        var enlargedGo = Instantiate(targetGo, this.transform);
        var enlargedCanvasGroup = enlargedGo.GetComponent<CanvasGroup>();
        enlargedCanvasGroup.DOFade(0.1f, EnlargedDuration);
        var enlargedValueGo = enlargedGo.FindChild("Number");
        var targetCanvasGroup = targetGo.GetComponent<CanvasGroup>();

        GameObject glowEffect = null;
        if(playGlow)
        {
            glowEffect = PlayGlowEffect(targetGo);
        }
        // Everything after the pop runs from this scale callback. The copy is destroyed, and the
        // original group holds for IdleDuration, then fades to zero over MainFadeDuration. Only
        // after that fade is the glow removed and this whole object, not just the group, switched
        // off.
        enlargedValueGo.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), EnlargedDuration).OnComplete(() =>{
            GameObject.Destroy(enlargedGo);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendIntervalFix(IdleDuration);   //讓數字停一下
            sequence.AppendCallbackFix(() =>
            {
                targetCanvasGroup.DOFade(0f, MainFadeDuration).OnComplete(() =>{

                    if(glowEffect != null)
                    {
                        EffectTool.Destroy(glowEffect);
                    }

                    this.gameObject.SetActive(false);
                });
            });
        });
    }

    /// <summary>
    /// Resets to full opacity the text groups faded out by PlaySingleTextGroupAppear.
    /// GetComponentsInChildren is called without includeInactive, so only CanvasGroups on active
    /// objects are reset.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetCanvasGroupAlpha()
    {
        var canvasGroups = this.gameObject.GetComponentsInChildren<CanvasGroup>();
        foreach (var canvasGroup in canvasGroups)
        {
            canvasGroup.alpha = 1f;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayTrailEffect(Transform parent, Vector3 startPos, Vector3 endPos, Action onComplete = null)
    {
        GameObject trailGo = null;
        trailGo = EffectPrefabPool.Spawn("Prefabs/FX/Fx_UI_ExpGet_Piece", parent);
        trailGo.transform.position = startPos;

        // The flight is computed in 2D, and the start z is reused on every frame.
        var targetVec = (Vector2)endPos;
        var startPosVec2 = (Vector2)startPos;
        var zValue = startPos.z;
        var toVector = targetVec - startPosVec2;
        // The sideways bulge is perpendicular to the path, with length 100 times distance/300
        // clamped to 0.6..1. A 150-unit flight gives 60; a 600-unit flight gives 100.
        var orthogonalVector = toVector.Rotate(90).normalized * 100 * Mathf.Min(Mathf.Max(Vector2.Distance(targetVec, startPosVec2) / 300, 0.6f), 1);

        var tween = DOTweenEx.ToFloat(0, 1, 0.5f, delegate(float t) {
            // Quadratic arc: t*(1-t) is 0 at both ends and peaks at 0.25 when t is 0.5, so a
            // 60-unit bulge moves the piece at most 15 units off the straight line.
            Vector2 newPos = startPosVec2 + toVector * t + t * (1 - t) * orthogonalVector;
            trailGo.transform.position = new Vector3(newPos.x, newPos.y, zValue);
        });
        // The callback fires on arrival, but the piece object is destroyed only one second later.
        tween.OnComplete(delegate
        {
            if(onComplete != null)
                onComplete();
            DOVirtualEx.DelayedCallFix(1f, () =>
            {
                if (trailGo != null)
                    GameObject.Destroy(trailGo);
            });
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject GetChild(string childName)
    {
        return this.gameObject.FindChild(childName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObject PlayGlowEffect(GameObject target)
    {
        GameObject tempInstance;
        // The glow is parented to this indicator's parent and moved to last sibling so it draws
        // after its siblings. It is placed at the target group's world position once and does not
        // follow it afterward.
        tempInstance = EffectTool.PlayOnce("Prefabs/FX/Fx_UI_ExpGet_Glow", this.gameObject.transform.parent);
        tempInstance.transform.SetAsLastSibling();
        var trans = tempInstance.GetComponent<RectTransform>();
        trans.position = target.transform.position;

        return tempInstance;
    }
}
