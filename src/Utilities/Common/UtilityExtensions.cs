using System;
using UnityEngine;

namespace SellaRo.Assets.Utilities.Common
{
    public static class UtilityExtensions
    {
        /// <summary>
        /// Destroys every child of the object (at the end of the frame, as Object.Destroy does);
        /// the object itself stays.
        /// </summary>
        public static void DestroyAllChildren(this GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Midnight at the start of the same day, keeping the DateTimeKind.
        /// </summary>
        public static DateTime StartOfDay(this DateTime dateTime)
        {
            return dateTime.Date;
        }
    }
}
