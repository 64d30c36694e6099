/*
 * Runs a screen's enter and exit transitions as coroutines a caller can yield on. Both lerp a
 * CanvasGroup's alpha over FadeDuration, and fade-in can also slide the screen down into place by
 * FromTopOffset. The None types return at once, leaving alpha and position untouched.
 */
using System.Collections;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Sits on every screen's root: fades the screen in and out through a CanvasGroup and holds the
    /// Animator and sorting layer that the screen's own effects use.
    /// </summary>
    public class ScreenFade : MonoBehaviour
    {
        public enum FadeinTypes
        {
            None,
            Classic,
            ClassicPopup
        }

        public enum FadeoutTypes
        {
            None,
            Classic
        }

        public const float FadeDuration = 0.25f;

        /// <summary>
        /// How far above its place a screen pushed from the top starts its slide.
        /// </summary>
        private const float FromTopOffset = 200f;

        public Animator Animator;
        public string SortingLayerName = "Default";

        private void Awake()
        {
            if (Animator == null)
            {
                Animator = GetComponent<Animator>() ?? gameObject.AddComponent<Animator>();
            }
        }

        public IEnumerator Fadein(FadeinTypes fadeinType, bool fromTop)
        {
            if (fadeinType == FadeinTypes.None)
            {
                yield break;
            }

            var rectTransform = GetComponent<RectTransform>();
            var endPosition = rectTransform.anchoredPosition;
            // With fromTop an end position of (0, 0) starts at (0, 200); otherwise start and end
            // match and the lerp leaves the screen where it is.
            var startPosition = fromTop ? endPosition + new Vector2(0, FromTopOffset) : endPosition;
            yield return Fade(0f, 1f, t => rectTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t));
        }

        public IEnumerator Fadeout(FadeoutTypes fadeoutType)
        {
            if (fadeoutType == FadeoutTypes.None)
            {
                yield break;
            }

            yield return Fade(1f, 0f, null);
        }

        private IEnumerator Fade(float fromAlpha, float toAlpha, System.Action<float> step)
        {
            // Added when the prefab has none, so alpha fading works on any screen root.
            var canvasGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            for (var elapsed = 0f; elapsed < FadeDuration; elapsed += Time.deltaTime)
            {
                // Inside the loop t stays below 1; at 0.125 s elapsed t is 0.5 and alpha is
                // halfway.
                var t = elapsed / FadeDuration;
                canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, t);
                if (step != null)
                {
                    step(t);
                }
                yield return null;
            }

            // The loop exits before t reaches 1, so the end alpha and final position are set here;
            // a long frame can jump from mid-fade straight to these values.
            canvasGroup.alpha = toAlpha;
            if (step != null)
            {
                step(1f);
            }
        }
    }
}
