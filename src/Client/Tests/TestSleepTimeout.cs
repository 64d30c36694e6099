/*
 * Draws two buttons that switch the screen sleep timeout between the device's system setting and
 * never sleeping.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestSleepTimeout : MonoBehaviour
    {
        void OnGUI()
        {
            // GUILayout.Button returns true only in the GUI event that completes a click.
            if (GUILayout.Button("Set timeout to system value"))
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }

            if (GUILayout.Button("Set timeout to never"))
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
        }
    }
}
