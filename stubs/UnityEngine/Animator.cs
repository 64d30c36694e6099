// Stand-in for the Unity engine (UnityEngine.Animator): parameters are recorded; a clip that has
// events added plays once, one second long, from when its first event is added, and fires each
// event at its normalised time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal static readonly List<Clip> Playing = new List<Clip>();

        /// <summary>Parameters set so far (a trigger is recorded as true).</summary>
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void SetTrigger(string name)
        {
            Parameters[name] = true;
        }

        public void SetInteger(string name, int value)
        {
            Parameters[name] = value;
        }

        /// <summary>
        /// Not in Unity: adds an event at normalisedTime (0..1) to the named clip. The clip starts
        /// playing when it has no events yet; it ends once a second has passed and all its events fired.
        /// </summary>
        public void AddClipEvent(string clipName, float normalisedTime, Action onEvent)
        {
            var clip = Playing.FirstOrDefault(c => c.Animator == this && c.Name == clipName);
            if (clip == null)
            {
                clip = new Clip { Animator = this, Name = clipName };
                Playing.Add(clip);
            }
            clip.Events.Add((normalisedTime, onEvent));
        }

        /// <summary>Clips whose animator is active and enabled.</summary>
        internal static bool AnyPlaying
        {
            get { return Playing.Any(c => c.Animator.isActiveAndEnabled); }
        }

        internal static void TickAll(float deltaTime)
        {
            foreach (var clip in Playing.ToList())
            {
                if (clip.Animator.Destroyed)
                {
                    Playing.Remove(clip);
                    continue;
                }
                if (!clip.Animator.isActiveAndEnabled)
                {
                    continue;
                }
                clip.Elapsed += deltaTime;
                while (true)
                {
                    var due = clip.Events.Where(e => e.Time <= clip.Elapsed + 0.0001f).OrderBy(e => e.Time).FirstOrDefault();
                    if (due.Callback == null)
                    {
                        break;
                    }
                    clip.Events.Remove(due);
                    try
                    {
                        due.Callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                if (clip.Elapsed + 0.0001f >= 1f && clip.Events.Count == 0)
                {
                    Playing.Remove(clip);
                }
            }
        }

        internal sealed class Clip
        {
            public Animator Animator;
            public string Name;
            public float Elapsed;
            public readonly List<(float Time, Action Callback)> Events = new List<(float Time, Action Callback)>();
        }
    }
}
