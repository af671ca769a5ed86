// Stands in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions46): DO... tweens on Unity objects.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }

        // ---------------------------------------------------------------- Transform
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { var t = DOTween.To(() => target.position, x => target.position = x, endValue, duration); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { var t = DOTween.ToAxis(() => target.position, x => target.position = x, endValue, duration, AxisConstraint.Y); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        { var t = DOTween.ToAxis(() => target.position, x => target.position = x, endValue, duration, AxisConstraint.Z); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { var t = DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { var t = DOTween.ToAxis(() => target.localPosition, x => target.localPosition = x, endValue, duration, AxisConstraint.X); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { var t = DOTween.ToAxis(() => target.localPosition, x => target.localPosition = x, endValue, duration, AxisConstraint.Y); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        { var t = DOTween.ToAxis(() => target.localPosition, x => target.localPosition = x, endValue, duration, AxisConstraint.Z); t.plugOptions.snapping = snapping; return On(t, target); }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => On(DOTween.Rotation(() => target.rotation, x => target.rotation = x, endValue, duration, mode), target);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => On(DOTween.Rotation(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode), target);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => On(QuaternionTo(() => target.rotation, x => target.rotation = x, endValue, duration), target);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => On(QuaternionTo(() => target.localRotation, x => target.localRotation = x, endValue, duration), target);

        static TweenerCore<Quaternion, Quaternion, NoOptions> QuaternionTo(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
            => DOTween.Make<Quaternion, Quaternion, NoOptions>(getter, setter, endValue, duration, q => q, null, null,
                (tw, a, b, f) => Slerp(a, b, f));

        /// <summary>Spherical interpolation along the shorter arc; f may pass 0..1 (Back and Elastic eases).</summary>
        static Quaternion Slerp(Quaternion a, Quaternion b, float f)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - f; wb = f; }
            else
            {
                double theta = Math.Acos(Math.Min(1.0, dot)), sin = Math.Sin(theta);
                wa = Math.Sin((1 - f) * theta) / sin; wb = Math.Sin(f * theta) / sin;
            }
            double x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            double n = Math.Sqrt(x * x + y * y + z * z + w * w);
            if (n < 1e-9) return b;
            return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => On(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => On(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => On(DOTween.ToAxis(() => target.localScale, x => target.localScale = x, endValue, duration, AxisConstraint.X), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => On(DOTween.ToAxis(() => target.localScale, x => target.localScale = x, endValue, duration, AxisConstraint.Y), target);

        /// <summary>
        /// The snapping argument is never used in this stub's shakes. DOTween applies it to the
        /// shake tween.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => On(DOTween.Shake(() => target.localPosition, x => target.localPosition = x, duration, new Vector3(strength, strength, strength), vibrato, randomness, false, fadeOut), target);
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => On(DOTween.Shake(() => target.localPosition, x => target.localPosition = x, duration, strength, vibrato, randomness, false, fadeOut), target);
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeRotation(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => On(DOTween.Shake(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), duration, strength, vibrato, randomness, false, fadeOut), target);
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeScale(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => On(DOTween.Shake(() => target.localScale, x => target.localScale = x, duration, strength, vibrato, randomness, false, fadeOut), target);


        /// <summary>
        /// The resolution and gizmoColor arguments are not used. DOTween takes resolution as the
        /// curve subdivisions of a CatmullRom path and gizmoColor as the colour of the path drawn
        /// in the editor.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => On(PathTween(() => target.localPosition, x => target.localPosition = x, path, duration, pathType, pathMode), target);

        static TweenerCore<Vector3, Path, PathOptions> PathTween(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] waypoints, float duration, PathType type, PathMode mode)
        {
            var t = DOTween.Make<Vector3, Path, PathOptions>(getter, setter, new Path(type, waypoints), duration,
                v => null, null, null, (tw, a, b, f) => tw.endValue.Evaluate(f));
            t.plugOptions.mode = mode;
            t.onStartup = tw =>
            {
                Vector3 origin = tw.getter();
                if (tw.isRelative) tw.endValue.Offset(origin);
                tw.endValue.Build(origin);
            };
            return t;
        }

        // ---------------------------------------------------------------- Camera, Material, Light and renderers
        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
            => On(DOTween.To(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Camera target, Color endValue, float duration)
            => On(DOTween.To(() => target.backgroundColor, x => target.backgroundColor = x, endValue, duration), target);
        /// <summary>
        /// The four camera shakes hand over to the Transform overloads, so each tween's target is
        /// the camera's transform. DOTween sets the Camera itself as the target, so DOKill or
        /// DOComplete called on the camera reaches these tweens there but not in this stub.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakePosition(target.transform, duration, strength, vibrato, randomness, false, fadeOut);
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakePosition(target.transform, duration, strength, vibrato, randomness, false, fadeOut);
        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeRotation(target.transform, duration, strength, vibrato, randomness, fadeOut);
        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeRotation(target.transform, duration, strength, vibrato, randomness, fadeOut);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
            => On(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
            => On(DOTween.To(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
            => On(DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, string property, float duration)
            => On(DOTween.ToAlpha(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration), target);
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
            => On(DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration), target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
            => On(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => On(DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration), target);

        // ---------------------------------------------------------------- control by target (Component and Material)
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOTogglePause(this Component target) => DOTween.TogglePause(target);
        /// <summary>Whether any tween has this component as its target.</summary>
        public static bool DOIsTweening(this Component target, bool alsoCheckIfIsPlaying = false) => DOTween.IsTweening(target, alsoCheckIfIsPlaying);
    }

    public static class ShortcutExtensions46
    {
        static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => On(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => On(DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => On(DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration), target);

        /// <summary>Types the text in from the current text to endValue over the duration.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // The richTextEnabled, scrambleMode and scrambleChars arguments are not used: tags are
            // revealed as plain characters and nothing is scrambled. DOTween's text tween honours
            // all three.
            string from = null;
            var t = new FuncTweener();
            t.start = () => from = target.text ?? "";
            t.apply = (f, raw) =>
            {
                string end = endValue ?? "";
                int n = (int)Math.Round(Math.Clamp(f, 0f, 1f) * end.Length);
                target.text = f >= 1f ? end : end.Substring(0, n) + (from.Length > n ? from.Substring(n) : "");
            };
            DOTween.Setup(t, duration);
            return On(t, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { var t = DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration); t.plugOptions.snapping = snapping; return On(t, target); }
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => AnchorAxis(target, endValue, duration, snapping, false);

        static TweenerCore<Vector2, Vector2, VectorOptions> AnchorAxis(RectTransform target, float endValue, float duration, bool snapping, bool x)
        {
            var t = DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, Vector2.zero, duration);
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = x ? AxisConstraint.X : AxisConstraint.Y;
            t.onStartup = tw =>
            {
                Vector2 e = tw.startValue;
                if (x) e.x = tw.isRelative ? e.x + endValue : endValue; else e.y = tw.isRelative ? e.y + endValue : endValue;
                tw.endValue = e;
                tw.changeValue = e - tw.startValue;
            };
            return On(t, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { var t = DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration); t.plugOptions.snapping = snapping; return On(t, target); }

        /// <summary>
        /// As with the Transform shakes, snapping is not used in either overload, while DOTween
        /// applies it.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => On(DOTween.Shake(() => (Vector3)target.anchoredPosition, x => target.anchoredPosition = x, duration, new Vector3(strength, strength, 0f), vibrato, randomness, true, fadeOut), target);
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => On(DOTween.Shake(() => (Vector3)target.anchoredPosition, x => target.anchoredPosition = x, duration, new Vector3(strength.x, strength.y, 0f), vibrato, randomness, true, fadeOut), target);

    }

    /// <summary>The UI tweens as plain static calls.</summary>
    public static class DOTweenModuleUI
    {
        /// <summary>
        /// DOTween declares its module UI methods as extension methods on the target. Here they are
        /// plain static methods that take the target as an ordinary argument, so they can be called
        /// only as DOTweenModuleUI.DOFade(target, ...).
        /// </summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(Graphic target, float endValue, float duration) => ShortcutExtensions46.DOFade(target, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOFade(CanvasGroup target, float endValue, float duration) => ShortcutExtensions46.DOFade(target, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(Graphic target, Color endValue, float duration) => ShortcutExtensions46.DOColor(target, endValue, duration);
    }
}
