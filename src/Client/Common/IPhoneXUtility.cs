using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public static class IPhoneXUtility
    {
        /// <summary>
        /// True on an iPhone whose screen has the iPhone X resolution, 1125 x 2436, either way up.
        /// </summary>
        public static bool IsIPhoneX()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return false;
            }
            return (Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 2436 && Screen.height == 1125);
        }
    }
}
