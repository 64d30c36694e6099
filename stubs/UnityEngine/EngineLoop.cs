// Stand-in for the Unity engine's player loop: EngineLoop is not a Unity class; it is the frame loop
// that the player program and the tests drive (Start, Update, coroutines, animator clips, OnGUI,
// destroys at the end of each frame), with a fixed time step so runs repeat.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. Tests and the player call RunFrame, RunFor(seconds) or RunUntilIdle, and act as
    /// a user with Click, Toggle, Type, PressKeys and ClickGui.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Seconds of game time per frame.</summary>
        public const float Step = 0.02f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();

        public static int FrameCount { get; private set; }

        /// <summary>Live objects in creation order (destroyed ones are left out).</summary>
        public static IEnumerable<GameObject> AllObjects
        {
            get { return Objects.Where(o => !o.Destroyed).ToList(); }
        }

        /// <summary>
        /// True while something moves on frame by frame without time being asked for: a Start not yet
        /// called, a destroy not yet done, a coroutine waiting a frame or on a request, an animator clip
        /// playing, remote settings not yet delivered, a web request in flight. A coroutine in
        /// WaitForSeconds is not pending: RunFor moves time on.
        /// </summary>
        public static bool IsPending
        {
            get
            {
                return DestroyQueue.Count > 0
                    || Behaviours.Any(b => !b.Destroyed && !b.Started && b.Awoken && b.isActiveAndEnabled)
                    || Coroutines.Any(c => c.IsPending)
                    || Animator.AnyPlaying
                    || RemoteSettings.IsPending
                    || Networking.UnityWebRequest.AnyInFlight;
            }
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, coroutines, animator clips, OnGUI, then the
        /// destroys. While a web request is in flight it first waits up to 50 ms of real time for it.
        /// </summary>
        public static void RunFrame()
        {
            Networking.UnityWebRequest.WaitForAny(50);
            FrameCount++;
            Time.time = (float)(FrameCount * 0.02);
            Time.deltaTime = Step;
            Input.BeginFrame();
            RemoteSettings.Deliver();

            for (var i = 0; i < Behaviours.Count; i++)
            {
                var b = Behaviours[i];
                if (!b.Destroyed && !b.Started && b.Awoken && b.isActiveAndEnabled)
                {
                    b.Started = true;
                    Lifecycle.Call(b, "Start");
                }
            }

            foreach (var b in Behaviours.ToList())
            {
                if (!b.Destroyed && b.Started && b.isActiveAndEnabled)
                {
                    Lifecycle.Call(b, "Update");
                }
            }

            foreach (var c in Coroutines.ToList())
            {
                c.Resume();
            }
            Coroutines.RemoveAll(c => c.Done);

            Animator.TickAll(Step);

            GUI.BeginPass();
            foreach (var b in Behaviours.ToList())
            {
                if (!b.Destroyed && b.isActiveAndEnabled && Lifecycle.Has(b, "OnGUI"))
                {
                    Lifecycle.Call(b, "OnGUI");
                }
            }
            GUI.EndPass();

            DestroyQueued();
        }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void RunFor(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / Step - 0.0001));
        }

        /// <summary>
        /// Runs one frame, then more while IsPending, for at most maxSeconds of game time. Returns
        /// whether it ended idle.
        /// </summary>
        public static bool RunUntilIdle(float maxSeconds = 60)
        {
            var frames = (int)(maxSeconds / Step);
            RunFrame();
            for (var i = 1; i < frames && IsPending; i++)
            {
                RunFrame();
            }
            return !IsPending;
        }

        /// <summary>Destroys every object at once (with OnDestroy), starts time again at 0 and leaves the next purchase unpaid; for tests.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.Where(o => !o.Destroyed && o.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            FrameCount = 0;
            Time.time = 0;
            Animator.Playing.Clear();
            GUI.Reset();
            Input.Reset();
            RemoteSettings.Reset();
            PlayerPrefs.Reset();
            Purchasing.StandardPurchasingModule.TestPaysNextPurchase = false;
        }

        /// <summary>The newest active object of that name having a T, or null.</summary>
        public static T Find<T>(string name) where T : Component
        {
            return Objects.Where(o => !o.Destroyed && o.name == name && o.activeInHierarchy)
                .Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);
        }

        /// <summary>
        /// Clicks the newest active button of that name, as a touch would: nothing happens on a
        /// non-interactable button or under a non-interactable CanvasGroup. Returns whether it clicked.
        /// </summary>
        public static bool Click(string name)
        {
            var button = Find<Button>(name);
            return button != null && button.Click();
        }

        /// <summary>Flips the newest active toggle of that name. Returns whether it did.</summary>
        public static bool Toggle(string name)
        {
            var toggle = Find<Toggle>(name);
            if (toggle == null || !toggle.IsClickable())
            {
                return false;
            }
            toggle.isOn = !toggle.isOn;
            return true;
        }

        /// <summary>Types into the newest active input field of that name (its text becomes the text).</summary>
        public static bool Type(string name, string text)
        {
            var input = Find<TMP_InputField>(name);
            if (input == null || !input.IsClickable())
            {
                return false;
            }
            input.text = text;
            return true;
        }

        /// <summary>Holds the keys down for the next frame (GetKey and GetKeyDown answer true).</summary>
        public static void PressKeys(params KeyCode[] keys)
        {
            Input.Press(keys);
        }

        /// <summary>Makes the OnGUI button with that text return true once. Returns whether the last pass drew it.</summary>
        public static bool ClickGui(string text)
        {
            return GUI.QueueClick(text);
        }

        /// <summary>Labels drawn by OnGUI in the last frame.</summary>
        public static IReadOnlyList<string> GuiLabels
        {
            get { return GUI.Labels; }
        }

        /// <summary>Buttons drawn by OnGUI in the last frame.</summary>
        public static IReadOnlyList<string> GuiButtons
        {
            get { return GUI.Buttons; }
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            Behaviours.Add(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !DestroyQueue.Contains(obj))
            {
                DestroyQueue.Add(obj);
            }
        }

        internal static void DestroyQueued()
        {
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToList();
                DestroyQueue.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            Objects.RemoveAll(o => o.Destroyed);
            Behaviours.RemoveAll(b => b.Destroyed);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.SetParentQuiet(null);
                foreach (var t in go.transform.SelfAndDescendants().ToList())
                {
                    foreach (var c in t.gameObject.Components.ToList())
                    {
                        DestroyComponent(c);
                    }
                    t.gameObject.Destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.Owner.Components.Remove(c);
            }
            else
            {
                obj.Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.Destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb && mb.Awoken)
            {
                if (mb.EnabledCalled)
                {
                    mb.EnabledCalled = false;
                    Lifecycle.Call(mb, "OnDisable");
                }
                Lifecycle.Call(mb, "OnDestroy");
            }
            c.Destroyed = true;
            foreach (var co in Coroutines.Where(co => co.Owner == (object)c))
            {
                co.Done = true;
            }
        }
    }
}
