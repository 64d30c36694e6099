using System;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Base of every screen that ScreenStack pushes and removes. The stack calls OnAfterFadein once
    /// the screen has faded in and OnAfterFadeout once it has faded out, just before it is destroyed.
    /// </summary>
    public class ScreenLogic : MonoBehaviour
    {
        /// <summary>
        /// Names the asset bundle that holds the screen's prefab; screens without it come from "Menu".
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class AssetBundleAttribute : Attribute
        {
            public string BundleName { get; private set; }

            public AssetBundleAttribute(string bundleName)
            {
                BundleName = bundleName;
            }
        }

        private ScreenFade _screen;

        /// <summary>
        /// The fade component on the screen's root, added when the prefab has none.
        /// </summary>
        public ScreenFade Screen
        {
            get
            {
                if (_screen == null)
                {
                    _screen = GetComponent<ScreenFade>() ?? gameObject.AddComponent<ScreenFade>();
                }
                return _screen;
            }
        }

        protected virtual void OnAfterFadein()
        {
        }

        protected virtual void OnAfterFadeout()
        {
        }

        internal void RaiseAfterFadein()
        {
            OnAfterFadein();
        }

        internal void RaiseAfterFadeout()
        {
            OnAfterFadeout();
        }
    }
}
