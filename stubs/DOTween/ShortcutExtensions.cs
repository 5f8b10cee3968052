// Stand-in for DOTween's shortcut extensions (no Unity on .NET): the tweens the game starts straight on
// a Transform, RectTransform, Graphic or CanvasGroup, and killing or restarting a component's tweens.
// A tween on one axis or on alpha sets only that part, so tweens on other parts run beside it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return TweenManager.Make(target, () => getter(), x => setter(x), endValue, duration, TweenManager.Lerp);
        }

        static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Make(target, () => getter(), x => setter(x), endValue, duration, Vector3.LerpUnclamped);
        }

        static Vector3 WithX(Vector3 v, float x) { v.x = x; return v; }

        static Vector3 WithY(Vector3 v, float y) { v.y = y; return v; }

        static Vector3 WithZ(Vector3 v, float z) { v.z = z; return v; }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.x, x => target.localScale = WithX(target.localScale, x), endValue, duration);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.z, z => target.localScale = WithZ(target.localScale, z), endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.x, x => target.position = WithX(target.position, x), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => target.localPosition = WithX(target.localPosition, x), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y => target.localPosition = WithY(target.localPosition, y), endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.eulerAngles, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localEulerAngles, q => target.localRotation = q, endValue, duration, mode);
        }

        // Euler angles are eased from the start; Fast takes the shorter way round on each axis,
        // FastBeyond360 goes the whole way to the given angles.
        static Tweener Rotate(Transform target, Func<Vector3> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = default, change = default;
            return new Tweener(target, duration, () =>
            {
                start = getter();
                change = endValue - start;
                // Any mode other than Fast, LocalAxisAdd included, eases straight to endValue as
                // absolute angles. In DOTween, LocalAxisAdd instead adds endValue to the current
                // rotation about the target's local axes.
                if (mode == RotateMode.Fast) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            }, f => setter(Quaternion.Euler(f == 1f ? endValue : start + change * f)));
        }

        static float Shortest(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        // Turns by the given angles about the local axes, adding to whatever else rotates the target.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 turned = Vector3.zero;
            return new Tweener(target, duration, () => turned = Vector3.zero, f =>
            {
                Vector3 now = byValue * f;
                target.localRotation = target.localRotation * Quaternion.Euler(now - turned);
                turned = now;
            });
        }

        // The path starts at the target's position when the tween begins and runs straight from
        // point to point, at a speed even along its length.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // This stub ignores pathType, pathMode, resolution and gizmoColor and only moves
            // straight between points. DOTween also offers curved path types, whose smoothness is
            // set by resolution.
            return Path(target, () => target.position, v => target.position = v, path, duration);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, () => target.localPosition, v => target.localPosition = v, path, duration);
        }

        static Tweener Path(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3[] path, float duration)
        {
            Vector3[] points = null;
            return new Tweener(target, duration, () => points = new[] { getter() }.Concat(path).ToArray(), f => setter(PointAt(points, f)));
        }

        static Vector3 PointAt(Vector3[] points, float f)
        {
            float length = 0f;
            for (int i = 1; i < points.Length; i++) length += Vector3.Distance(points[i - 1], points[i]);
            float along = Mathf.Clamp01(f) * length;
            for (int i = 1; i < points.Length; i++)
            {
                float segment = Vector3.Distance(points[i - 1], points[i]);
                if (along < segment) return Vector3.LerpUnclamped(points[i - 1], points[i], along / segment);
                along -= segment;
            }
            return points[points.Length - 1];
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenManager.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenManager.Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        // Kills the running tweens started on this target; complete jumps them to their end first.
        public static int DOKill(this Component target, bool complete = false)
        {
            var running = TweenManager.OfTarget(target);
            foreach (Tween t in running) t.Kill(complete);
            return running.Count;
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            var running = TweenManager.OfTarget(target);
            foreach (Tween t in running) t.Restart(includeDelay);
            return running.Count;
        }
    }
}
