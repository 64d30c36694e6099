// Stand-in for the Unity engine (UnityEngine.Coroutine, WaitForSeconds, AsyncOperation):
// coroutines stepped by EngineLoop once a frame; nested IEnumerators run inside their parent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>Something running outside the frame loop; a coroutine that yields it waits until isDone.</summary>
    public class AsyncOperation
    {
        /// <summary>
        /// Always false in this stub, so a coroutine that yields a plain AsyncOperation waits
        /// forever; in Unity isDone turns true once the operation finishes.
        /// </summary>
        public virtual bool isDone
        {
            get { return false; }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingOn;
        private float _resumeAt;
        private int _lastFrame = -1;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal bool IsPending
        {
            get { return !Done && !(_waitingOn is WaitForSeconds) && !(_waitingOn is Coroutine); }
        }

        internal void Resume()
        {
            if (Done || _lastFrame == EngineLoop.FrameCount)
            {
                return;
            }
            switch (_waitingOn)
            {
                case WaitForSeconds _ when Time.time + 0.0001f < _resumeAt:
                case Coroutine other when !other.Done:
                case AsyncOperation op when !op.isDone:
                    return;
            }
            Advance();
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Advance()
        {
            _lastFrame = EngineLoop.FrameCount;
            _waitingOn = null;
            while (!Done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    Done = _stack.Count == 0;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    _resumeAt = Time.time + wait.Seconds;
                }
                _waitingOn = current;
                return;
            }
        }
    }
}
