using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Holds the open screens, newest last. Screens are loaded from their prefab path, faded in on
    /// push and faded out before they are destroyed on removal.
    /// </summary>
    public class ScreenStack : MonoBehaviour
    {
        private const string DefaultAssetBundle = "Menu";
        private const string PopupPath = "Screens/Popup/Screen";
        private const string PopupOneExtraButtonPath = "Screens/PopupOneExtraButton/Screen";

        private static ScreenStack _instance;

        private readonly List<ScreenLogic> _screens = new List<ScreenLogic>();

        /// <summary>
        /// Screens hidden by a screen pushed with hideScreenBelow, to show again when it goes.
        /// </summary>
        private readonly Dictionary<ScreenLogic, ScreenLogic> _hiddenBelow = new Dictionary<ScreenLogic, ScreenLogic>();

        /// <summary>
        /// The stack of the current scene, which goes with a scene load; made on first use.
        /// </summary>
        public static ScreenStack Instance
        {
            get
            {
                if (_instance == null)
                {
                    new GameObject("ScreenStack").AddComponent<ScreenStack>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }

        /// <summary>
        /// Loads the screen from its prefab, runs setupCallback before the screen's Start, adds it to
        /// the stack, runs handleCommandCallback, then fades it in and calls its OnAfterFadein. The
        /// caller runs the returned enumerator as a coroutine.
        /// </summary>
        public IEnumerator PushScreenNew<T>(string prefabPath, Action<T> setupCallback = null,
            ScreenFade.FadeinTypes fadeInType = ScreenFade.FadeinTypes.Classic, bool fromTop = false,
            bool addToStack = true, bool hideScreenBelow = false, Action<T> handleCommandCallback = null)
            where T : ScreenLogic
        {
            var screenObject = ResourceManager.InstantiateRectTransformPrefab(GetAssetBundle(typeof(T)), prefabPath, gameObject);
            var screen = screenObject.GetComponent<T>();

            if (setupCallback != null)
            {
                setupCallback(screen);
            }

            if (hideScreenBelow && _screens.Count > 0)
            {
                var below = _screens[_screens.Count - 1];
                below.gameObject.SetActive(false);
                _hiddenBelow[screen] = below;
            }

            if (addToStack)
            {
                _screens.Add(screen);
            }

            if (handleCommandCallback != null)
            {
                handleCommandCallback(screen);
            }

            yield return screen.Screen.Fadein(fadeInType, fromTop);

            screen.RaiseAfterFadein();
        }

        /// <summary>
        /// Takes the screen off the stack, fades it out, calls its OnAfterFadeout and destroys it.
        /// With FadeoutTypes.None all of this happens before the call returns.
        /// </summary>
        public void RemoveScreen(ScreenLogic screen, ScreenFade.FadeoutTypes fadeoutType = ScreenFade.FadeoutTypes.Classic)
        {
            _screens.Remove(screen);

            ScreenLogic below;
            if (_hiddenBelow.TryGetValue(screen, out below))
            {
                _hiddenBelow.Remove(screen);
                if (below != null)
                {
                    below.gameObject.SetActive(true);
                }
            }

            StartCoroutine(DoRemoveScreen(screen, fadeoutType));
        }

        private IEnumerator DoRemoveScreen(ScreenLogic screen, ScreenFade.FadeoutTypes fadeoutType)
        {
            if (fadeoutType != ScreenFade.FadeoutTypes.None)
            {
                yield return screen.Screen.Fadeout(fadeoutType);
            }

            screen.RaiseAfterFadeout();
            Destroy(screen.gameObject);
        }

        /// <summary>
        /// The newest screen of type T on the stack, or null.
        /// </summary>
        public T GetScreen<T>() where T : ScreenLogic
        {
            for (var i = _screens.Count - 1; i >= 0; i--)
            {
                var screen = _screens[i] as T;
                if (screen != null)
                {
                    return screen;
                }
            }
            return null;
        }

        /// <summary>
        /// Message popup whose only button closes it; close runs after the fade-out.
        /// </summary>
        public void PopupNoCloseButton(string contents, string closeText, Action close = null, Action afterFadein = null, string title = null)
        {
            StartCoroutine(PushScreenNew<Popup>(PopupPath, popup =>
            {
                popup.Title = title ?? string.Empty;
                popup.Contents = contents;
                popup.CloseText = closeText;
                if (close != null)
                {
                    popup.Close += close;
                }
                if (afterFadein != null)
                {
                    popup.AfterFadein += afterFadein;
                }
            }, ScreenFade.FadeinTypes.ClassicPopup, true));
        }

        /// <summary>
        /// Message popup with a close button and one extra button; after the fade-out exactly one of
        /// close or extraButtonClicked runs, for the button that was pressed.
        /// </summary>
        public void PopupExtraButton(string contents, string closeText, string extraButtonText, Action close,
            Action extraButtonClicked, Action afterFadein = null, string title = null)
        {
            StartCoroutine(PushScreenNew<PopupOneExtraButton>(PopupOneExtraButtonPath, popup =>
            {
                popup.Title = title ?? string.Empty;
                popup.Contents = contents;
                popup.CloseText = closeText;
                popup.ExtraButtonText = extraButtonText;
                if (close != null)
                {
                    popup.Close += close;
                }
                if (extraButtonClicked != null)
                {
                    popup.ExtraButtonClicked += extraButtonClicked;
                }
                if (afterFadein != null)
                {
                    popup.AfterFadein += afterFadein;
                }
            }, ScreenFade.FadeinTypes.ClassicPopup, true));
        }

        private static string GetAssetBundle(Type screenType)
        {
            var attribute = screenType.GetCustomAttribute<ScreenLogic.AssetBundleAttribute>(true);
            return attribute != null ? attribute.BundleName : DefaultAssetBundle;
        }
    }
}
