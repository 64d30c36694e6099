using System;
using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// A named piece of work that runs as a coroutine on its own object kept across scenes, so it
    /// outlives the screen that started it. The work starts on the next frame, which lets the
    /// creator subscribe to OnFinished and show a loading circle first; OnFinished fires once, when
    /// the work ends or is stopped, and then the object is destroyed, so a finished action
    /// compares equal to null (SocialPanel relies on it).
    /// </summary>
    public class PendingAction : MonoBehaviour
    {
        private Coroutine _coroutine;

        public string Name { get; private set; }

        public bool IsFinished { get; private set; }

        public event Action<PendingAction> OnFinished;

        public static PendingAction CreateNew(string name, Func<IEnumerator> action, Action<PendingAction> onFinished = null)
        {
            return CreateAndStart(name, () => action(), onFinished);
        }

        public static PendingAction CreateNewWithGenericArg<T>(string name, Func<T, IEnumerator> action,
            Action<PendingAction> onFinished, T arg)
        {
            return CreateAndStart(name, () => action(arg), onFinished);
        }

        public void Stop()
        {
            if (IsFinished)
            {
                return;
            }

            StopCoroutine(_coroutine);
            Finish();
        }

        private static PendingAction CreateAndStart(string name, Func<IEnumerator> action, Action<PendingAction> onFinished)
        {
            var actionObject = new GameObject(name);
            DontDestroyOnLoad(actionObject);
            var pendingAction = actionObject.AddComponent<PendingAction>();
            pendingAction.Name = name;
            if (onFinished != null)
            {
                pendingAction.OnFinished += onFinished;
            }

            pendingAction._coroutine = pendingAction.StartCoroutine(pendingAction.Run(action));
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
            Destroy(gameObject);
        }
    }
}
