// Stand-in for DOTween's shortcuts (DG.Tweening, with its UI, Sprite and TextMesh Pro modules): tweens on components.
using System;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // The angles are interpolated as given, whatever the mode.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);

        /// <summary>
        /// randomness and fadeOut are ignored by this and the next shortcut in this stub: the shake
        /// always runs along strength and always dies down, while DOTween randomizes the direction
        /// and dies down only when fadeOut is true.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut) =>
            Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato);

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut) =>
            Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato);

        // A damped oscillation around the start value that ends exactly on it.
        static Tweener Shake(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            float duration, Vector3 strength, int vibrato) =>
            DOTween.Make(target, getter, setter, strength, duration,
                (a, s, p) => a + s * ((float)Math.Sin(p * vibrato * Math.PI) * (1 - p)), null, null);

        /// <summary>
        /// snapping is ignored in this stub, while DOTween rounds the position to whole values when
        /// it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.Colour(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOMaxVisibleCharacters(this TMP_Text target, int endValue, float duration) =>
            DOTween.Int(target, () => target.maxVisibleCharacters, n => target.maxVisibleCharacters = n, endValue, duration);

        /// <summary>
        /// Returns nothing in this stub, whereas DOTween's DOKill returns the number of tweens it
        /// killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
