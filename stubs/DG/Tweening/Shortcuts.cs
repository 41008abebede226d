// A small replacement for DOTween's shortcuts (DG.Tweening): each one tweens a value of the object
// it is called on, which is the tween's target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener To(object pTarget, float pDuration, Func<Action<float>> pBegin)
        {
            Tweener lTween = new Tweener { target = pTarget, duration = pDuration, begin = pBegin };
            DOTween.tweens.Add(lTween);
            return lTween;
        }

        private static Func<Action<float>> Lerp(Func<float> pGet, Action<float> pSet, float pTo) => () =>
        {
            float lFrom = pGet();
            return f => pSet(lFrom + (pTo - lFrom) * f);
        };

        private static Func<Action<float>> Lerp(Func<Vector3> pGet, Action<Vector3> pSet, Vector3 pTo) => () =>
        {
            Vector3 lFrom = pGet();
            return f => pSet(lFrom + (pTo - lFrom) * f);
        };

        // Random offsets within the strength, fading out if asked, back at the start at the end.
        private static Func<Action<float>> Shake(Func<Vector3> pGet, Action<Vector3> pSet, Vector3 pStrength, bool pFadeOut) => () =>
        {
            Vector3 lFrom = pGet();
            return f =>
            {
                Vector3 lOffset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * pStrength.x, UnityEngine.Random.Range(-1f, 1f) * pStrength.y, UnityEngine.Random.Range(-1f, 1f) * pStrength.z);
                pSet(f >= 1f ? lFrom : lFrom + lOffset * (pFadeOut ? 1f - f : 1f));
            };
        };

        public static Tweener DOScale(this Transform pTarget, float pTo, float pDuration) => pTarget.DOScale(Vector3.one * pTo, pDuration);
        public static Tweener DOScale(this Transform pTarget, Vector3 pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.localScale, v => pTarget.localScale = v, pTo));
        public static Tweener DOLocalMove(this Transform pTarget, Vector3 pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.localPosition, v => pTarget.localPosition = v, pTo));
        public static Tweener DOLocalMoveY(this Transform pTarget, float pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.localPosition.y, y => pTarget.localPosition = new Vector3(pTarget.localPosition.x, y, pTarget.localPosition.z), pTo));

        public static Tweener DOShakePosition(this Transform pTarget, float pDuration, float pStrength, int pVibrato, float pRandomness, bool pSnapping, bool pFadeOut) => pTarget.DOShakePosition(pDuration, Vector3.one * pStrength, pVibrato, pRandomness, pSnapping, pFadeOut);
        /// <summary>
        /// Vibrato, randomness and snapping are ignored in this stub, which picks a fresh random
        /// offset every frame; in DOTween they set how often the shake changes, how random it is
        /// and whether positions snap to whole numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform pTarget, float pDuration, Vector3 pStrength, int pVibrato, float pRandomness, bool pSnapping, bool pFadeOut) => To(pTarget, pDuration, Shake(() => pTarget.localPosition, v => pTarget.localPosition = v, pStrength, pFadeOut));

        /// <summary>
        /// Vibrato and randomness are ignored here as well, unlike DOTween.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform pTarget, float pDuration, Vector3 pStrength, int pVibrato, float pRandomness, bool pFadeOut)
        {
            Quaternion lFrom = Quaternion.identity;
            return To(pTarget, pDuration, Shake(() =>
            {
                lFrom = pTarget.rotation;
                return Vector3.zero;
            }, v => pTarget.rotation = lFrom * Quaternion.Euler(v), pStrength, pFadeOut));
        }

        public static Tweener DOColor(this Material pTarget, Color pTo, float pDuration) => To(pTarget, pDuration, () =>
        {
            Color lFrom = pTarget.color;
            return f => pTarget.color = lFrom + (pTo - lFrom) * f;
        });

        public static Tweener DOFade(this Graphic pTarget, float pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.color.a, a => pTarget.color = new Color(pTarget.color.r, pTarget.color.g, pTarget.color.b, a), pTo));
        public static Tweener DOFillAmount(this Image pTarget, float pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.fillAmount, v => pTarget.fillAmount = v, pTo));
        public static Tweener DOFieldOfView(this Camera pTarget, float pTo, float pDuration) => To(pTarget, pDuration, Lerp(() => pTarget.fieldOfView, v => pTarget.fieldOfView = v, pTo));

        // Ends the object's tweens at their end values, running their OnComplete.
        public static void DOComplete(this Component pTarget)
        {
            foreach (Tween lTween in DOTween.Of(pTarget))
            {
                lTween.Complete();
            }
        }

        public static void DOKill(this Component pTarget) => DOTween.Kill(pTarget);
    }
}
