using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    /// <summary>
    /// Lets code run a callback at a point of an animation clip.
    /// </summary>
    public static class AnimationEventHandler
    {
        /// <summary>
        /// Runs callback when the animator's clip clipName passes normalizedTime (0 = start,
        /// 1 = end).
        /// </summary>
        public static void RegisterAnimationEvent(Animator animator, string clipName, float normalizedTime, Action callback)
        {
            animator.AddClipEvent(clipName, normalizedTime, callback);
        }
    }
}
