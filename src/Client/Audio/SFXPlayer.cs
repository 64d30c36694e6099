using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Audio
{
    /// <summary>
    /// Plays sound effects by name; with no audio here, it prints what it plays.
    /// </summary>
    public class SFXPlayer
    {
        public enum SfxGroup
        {
            UI
        }

        public static readonly SFXPlayer Instance = new SFXPlayer();

        public void PlayOneShot(SfxGroup group, string sfxName)
        {
            Debug.Log(string.Format("SFX {0}: {1}", group, sfxName));
        }
    }
}
