/*
 * Repeats a single, non-looping pulse from a coroutine: each round waits delay seconds, pulses
 * once through ITweenHelper.Pulse, then waits out the pulse.
 */
using System.Collections;
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    /// <summary>
    /// Pulses its object to draw the eye: waits delay seconds, pulses, and repeats while looping.
    /// </summary>
    public class PulseThis : MonoBehaviour
    {
        public void Setup(float scaleX, float scaleY, float scaleZ, iTween.EaseType easeType, float time, bool loop, float delay)
        {
            StartCoroutine(DoPulse(scaleX, scaleY, scaleZ, easeType, time, loop, delay));
        }

        private IEnumerator DoPulse(float scaleX, float scaleY, float scaleZ, iTween.EaseType easeType, float time, bool loop, float delay)
        {
            do
            {
                yield return new WaitForSeconds(delay);
                // Loop is false because a looping ITweenHelper.Pulse adds another PulseThis; the
                // delay is zero because it was already waited.
                ITweenHelper.Pulse(gameObject, scaleX, scaleY, scaleZ, easeType, time, false, 0f);
                // Covers both halves of the pulse, up and back, before the next round's delay
                // starts.
                yield return new WaitForSeconds(time);
            }
            while (loop);
        }
    }
}
