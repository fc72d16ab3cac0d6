// Stand-in for DOTween's shortcut methods on Transform and SpriteRenderer (see DOTween.cs).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener V(Transform t, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float d) =>
            DOTween.Add(DOTween.Make(get, set, end, d), t);
        static Tweener F(Transform t, System.Func<float> get, System.Action<float> set, float end, float d) =>
            DOTween.Add(DOTween.Make(get, set, end, d), t);

        /// <summary>
        /// The snapping argument is ignored in this stub, as it is in the other move shortcuts
        /// here; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
            V(t, () => t.position, v => t.position = v, end, d);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snapping = false) =>
            F(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, end, d);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) =>
            F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
            V(t, () => t.localPosition, v => t.localPosition = v, end, d);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) =>
            F(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end, d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) =>
            F(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, d);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) =>
            V(t, () => t.localScale, v => t.localScale = v, end, d);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DOScaleY(this Transform t, float end, float d) =>
            F(t, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), end, d);

        /// <summary>Euler angles; RotateMode.Fast turns each axis the short way.</summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.eulerAngles, v => t.eulerAngles = v, end, d, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, d, mode);
        static Tweener Rotate(Transform t, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float d, RotateMode mode)
        {
            var tw = DOTween.Make(get, set, end, d);
            if (mode == RotateMode.Fast)
                tw.adjustChange = c => new Vector3(Mathf.DeltaAngle(0, c.x), Mathf.DeltaAngle(0, c.y), Mathf.DeltaAngle(0, c.z));
            return DOTween.Add(tw, t);
        }
        public static Tweener DOLocalRotateQuaternion(this Transform t, Quaternion end, float d) =>
            t.DOLocalRotate(end.eulerAngles, d);

        /// <summary>
        /// pathType, pathMode, resolution and gizmoColor are ignored in this stub, so a CatmullRom
        /// path still runs along straight segments between the points, unlike DOTween, which curves
        /// it through them.
        /// </summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            Path(t, () => t.position, v => t.position = v, path, d);
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            Path(t, () => t.localPosition, v => t.localPosition = v, path, d);

        /// <summary>From where the object is when the tween starts, along straight lines through the points, at even speed.</summary>
        static Tweener Path(Transform t, System.Func<Vector3> get, System.Action<Vector3> set, Vector3[] path, float d)
        {
            var points = new List<Vector3>();
            var tw = DOTween.Make(() => 0f, f => set(PointAt(points, f)), 1f, d);
            tw.onStartup = () => { points.Clear(); points.Add(get()); points.AddRange(path); };
            return DOTween.Add(tw, t);
        }

        static Vector3 PointAt(List<Vector3> points, float f)
        {
            float total = 0;
            for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
            float left = Mathf.Clamp01(f) * total;
            for (int i = 1; i < points.Count; i++)
            {
                float seg = Vector3.Distance(points[i - 1], points[i]);
                if (left <= seg && seg > 0) return Vector3.Lerp(points[i - 1], points[i], left / seg);
                left -= seg;
            }
            return points[points.Count - 1];
        }

        public static Tweener DOColor(this SpriteRenderer r, Color end, float d) =>
            DOTween.Add(DOTween.Make(() => r.color, c => r.color = c, end, d), r);
    }
}
