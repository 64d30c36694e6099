using System;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// Short forms of the iTween calls the screens make.
    /// </summary>
    public static class ITweenHelper
    {
        /// <summary>
        /// Reports a value going from from to to over time seconds through onUpdate, then calls
        /// onComplete.
        /// </summary>
        public static void ValueTo(GameObject target, float from, float to, float time, iTween.LoopType loopType,
            iTween.EaseType easeType, Action<float> onUpdate, Action onComplete = null)
        {
            var args = iTween.Hash("from", from, "to", to, "time", time, "looptype", loopType, "easetype", easeType,
                "onupdate", onUpdate);
            if (onComplete != null)
            {
                args["oncomplete"] = onComplete;
            }
            iTween.ValueTo(target, args);
        }

        /// <summary>
        /// Moves the target through the local positions of path.
        /// </summary>
        public static void MoveAlongPath(GameObject target, Vector3[] path, iTween.EaseType easeType, iTween.LoopType loopType, float time)
        {
            iTween.MoveTo(target, iTween.Hash("path", path, "islocal", true, "easetype", easeType, "looptype", loopType, "time", time));
        }

        /// <summary>
        /// Scales the target up by the given factors and back within time seconds, after delay
        /// seconds; a looping pulse repeats with that delay before each pulse.
        /// </summary>
        public static void Pulse(GameObject target, float scaleX, float scaleY, float scaleZ, iTween.EaseType easeType,
            float time, bool loop, float delay)
        {
            if (loop)
            {
                target.AddComponent<PulseThis>().Setup(scaleX, scaleY, scaleZ, easeType, time, true, delay);
                return;
            }

            var scale = target.transform.localScale;
            var pulseScale = new Vector3(scale.x * scaleX, scale.y * scaleY, scale.z * scaleZ);
            Action scaleBack = () => iTween.ScaleTo(target, iTween.Hash("scale", scale, "time", time / 2, "easetype", easeType));
            iTween.ScaleTo(target, iTween.Hash("scale", pulseScale, "time", time / 2, "delay", delay, "easetype", easeType,
                "oncomplete", scaleBack));
        }
    }
}
