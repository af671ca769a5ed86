/*
 * Null-guarded static helpers that forward dirty-marking requests to a UI Graphic, so callers can
 * pass a graphic that is missing or destroyed without checking it first. RepaintScene and SetDirty
 * carry the Conditional("UNITY_EDITOR") attribute, so the compiler removes calls to them from
 * builds where that symbol is not defined.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 유니티의 UI 그래픽에 대한 기존 매소드를 확장합니다.
/// </summary>
public static class GraphicEx
{
    //
    // 정적 함수
    //

    [MethodImpl(MethodImplOptions.NoInlining)]
    static GraphicEx()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetMaterialDirty(Graphic graphic)
    {
        // A destroyed Graphic also compares equal to null through Unity's overloaded operator, so
        // such a graphic is skipped here as well.
        if (graphic == null)
            return;

        graphic.SetMaterialDirty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetVerticesDirty(Graphic graphic)
    {
        if (graphic == null)
            return;

        graphic.SetVerticesDirty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetLayoutDirty(Graphic graphic)
    {
        if (graphic == null)
            return;

        graphic.SetLayoutDirty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetAllDirty(Graphic graphic)
    {
        if (graphic == null)
            return;

        // Graphic.SetAllDirty marks layout, vertices and material dirty together, replacing the
        // three separate calls above.
        graphic.SetAllDirty();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    [Conditional("UNITY_EDITOR")]
    public static void RepaintScene()
    {
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    [Conditional("UNITY_EDITOR")]
    static void SetDirty(Graphic graphic, string name)
    {
    }
}
