// Stand-in for DOTween (DG.Tweening), not DOTween: the DO... shortcuts on engine objects that the game calls.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random _random = new System.Random();

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) => Rotate(target, endValue, duration, false);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) => Rotate(target, endValue, duration, true);

        // Absolute rotations take the short way round each axis; relative ones turn by the whole amount.
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, bool local)
        {
            var tweener = new Tweener(target, duration);
            Vector3 from = default, change = default;
            tweener.startup = () =>
            {
                from = local ? target.localEulerAngles : target.rotation.eulerAngles;
                change = tweener.isRelative ? endValue : new Vector3(Wrap(endValue.x - from.x), Wrap(endValue.y - from.y), Wrap(endValue.z - from.z));
            };
            tweener.apply = f =>
            {
                var q = Quaternion.Euler(f >= 1 && !tweener.isRelative ? endValue : from + change * f);
                if (local) target.localRotation = q;
                else target.rotation = q;
            };
            return tweener;
        }

        static float Wrap(float angle)
        {
            angle %= 360;
            return angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
        }

        // Moves through the points at an even speed, from where the transform stands.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            // pathType and pathMode are ignored: points are always joined by straight lines, where
            // DOTween's CatmullRom type curves through them.
            var tweener = new Tweener(target, duration);
            var points = new List<Vector3>();
            float length = 0;
            tweener.startup = () =>
            {
                points.Add(target.position);
                points.AddRange(path);
                for (int i = 1; i < points.Count; i++) length += Vector3.Distance(points[i - 1], points[i]);
            };
            tweener.apply = f =>
            {
                if (f >= 1) { target.position = points[points.Count - 1]; return; }
                float d = length * f;
                for (int i = 1; i < points.Count; i++)
                {
                    float segment = Vector3.Distance(points[i - 1], points[i]);
                    if (d <= segment) { target.position = Vector3.Lerp(points[i - 1], points[i], segment > 0 ? d / segment : 1); return; }
                    d -= segment;
                }
            };
            return tweener;
        }

        // A fading oscillation of vibrato shakes a second, back at the start at the end.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato)
        {
            // DOTween shakes in random directions; this stub follows a fixed sine pattern in x and
            // y, so every run shakes alike.
            var tweener = new Tweener(target, duration) { ease = Ease.Linear };
            Vector3 from = default;
            tweener.startup = () => from = target.localPosition;
            tweener.apply = f =>
            {
                float a = 2 * MathF.PI * vibrato * duration * f;
                target.localPosition = from + new Vector3(MathF.Sin(a), MathF.Sin(2 * a), 0) * (strength * (1 - f));
            };
            return tweener;
        }

        /// <summary>
        /// snapping is ignored here and in the X and Y forms; DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            DOTween.To(target, () => target.value, v => target.value = v, endValue, duration);

        public static Tweener DOColor(this Camera target, Color endValue, float duration) =>
            DOTween.To(target, () => target.backgroundColor, c => target.backgroundColor = c, endValue, duration,
                (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        // The end text shows from the left; the characters not reached yet are random digits.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode)
        {
            // richTextEnabled and scrambleMode are ignored, so unreached characters are digits
            // even with ScrambleMode.None, under which DOTween shows no scramble characters.
            var tweener = new Tweener(target, duration);
            tweener.apply = f =>
            {
                int shown = (int)Math.Round(endValue.Length * f);
                var text = new StringBuilder(endValue, 0, shown, endValue.Length);
                for (int i = shown; i < endValue.Length; i++) text.Append((char)('0' + _random.Next(10)));
                target.text = text.ToString();
            };
            return tweener;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.ForTarget(target, t => t.Kill(complete));
        public static int DOComplete(this Component target) => DOTween.ForTarget(target, t => t.DoComplete());
    }
}
