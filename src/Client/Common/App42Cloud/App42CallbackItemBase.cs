using System;
using com.shephertz.app42.paas.sdk.csharp;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    /// <summary>
    /// One App42 request's callback. The SDK's answer is held until App42ClientManager hands it to
    /// the caller's success or exception delegate on a later frame; after ForceQuit it is dropped.
    /// </summary>
    public abstract class App42CallbackItemBase : App42CallBack
    {
        private readonly Action<Exception> _onException;
        private object _response;
        private Exception _exception;
        private bool _answered;
        private bool _forceQuit;

        protected App42CallbackItemBase(Action<Exception> onException)
        {
            _onException = onException;
        }

        /// <summary>
        /// Neither delegate is called after this, e.g. when the screen that asked is destroyed.
        /// </summary>
        public void ForceQuit()
        {
            _forceQuit = true;
        }

        public void OnSuccess(object response)
        {
            _response = response;
            _answered = true;
        }

        public void OnException(Exception e)
        {
            _exception = e;
            _answered = true;
        }

        /// <summary>
        /// Calls the caller's delegate once the answer has come. Returns true when the item is done
        /// (answered or force-quit).
        /// </summary>
        internal bool TryDispatch()
        {
            if (_forceQuit)
            {
                return true;
            }

            if (!_answered)
            {
                return false;
            }

            if (_exception != null)
            {
                _onException(_exception);
            }
            else
            {
                OnSuccessResponse(_response);
            }

            return true;
        }

        protected abstract void OnSuccessResponse(object response);
    }

    /// <summary>
    /// A callback item whose success answer is a T.
    /// </summary>
    public class App42CallbackItem<T> : App42CallbackItemBase
    {
        private readonly Action<T> _onSuccess;

        public App42CallbackItem(Action<T> onSuccess, Action<Exception> onException) : base(onException)
        {
            _onSuccess = onSuccess;
        }

        protected override void OnSuccessResponse(object response)
        {
            _onSuccess((T) response);
        }
    }
}
