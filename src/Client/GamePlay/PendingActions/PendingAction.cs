using System;
using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// A named piece of work that runs as a coroutine on a host object kept across scenes, so it
    /// outlives the screen that started it. The work starts on the next frame, which lets the
    /// creator subscribe to OnFinished and show a loading circle first; OnFinished fires once, when
    /// the work ends or is stopped.
    /// </summary>
    public class PendingAction
    {
        private static Host _host;

        private Coroutine _coroutine;

        public string Name { get; private set; }

        public bool IsFinished { get; private set; }

        public event Action<PendingAction> OnFinished;

        public static PendingAction CreateNew(string name, Func<IEnumerator> action, Action<PendingAction> onFinished = null)
        {
            return Start(name, () => action(), onFinished);
        }

        public static PendingAction CreateNewWithGenericArg<T>(string name, Func<T, IEnumerator> action,
            Action<PendingAction> onFinished, T arg)
        {
            return Start(name, () => action(arg), onFinished);
        }

        public void Stop()
        {
            if (IsFinished)
            {
                return;
            }

            GetHost().StopCoroutine(_coroutine);
            Finish();
        }

        private static PendingAction Start(string name, Func<IEnumerator> action, Action<PendingAction> onFinished)
        {
            var pendingAction = new PendingAction { Name = name };
            if (onFinished != null)
            {
                pendingAction.OnFinished += onFinished;
            }

            pendingAction._coroutine = GetHost().StartCoroutine(pendingAction.Run(action));
            return pendingAction;
        }

        private IEnumerator Run(Func<IEnumerator> action)
        {
            yield return null;
            yield return action();
            Finish();
        }

        private void Finish()
        {
            IsFinished = true;
            if (OnFinished != null)
            {
                OnFinished(this);
            }
        }

        private static Host GetHost()
        {
            if (_host == null)
            {
                var hostObject = new GameObject("PendingActions");
                UnityEngine.Object.DontDestroyOnLoad(hostObject);
                _host = hostObject.AddComponent<Host>();
            }
            return _host;
        }

        /// <summary>
        /// Runs the coroutines of every pending action.
        /// </summary>
        private class Host : MonoBehaviour
        {
        }
    }
}
