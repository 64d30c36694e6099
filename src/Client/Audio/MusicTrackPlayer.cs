using UnityEngine;

namespace Assets.Scripts.Client.Audio
{
    /// <summary>
    /// Plays music tracks by group and name; with no audio here, it prints what it plays.
    /// </summary>
    public class MusicTrackPlayer
    {
        public enum MusicGroup
        {
            GamePlay
        }

        public static readonly MusicTrackPlayer Instance = new MusicTrackPlayer();

        public void FadeoutAll(float seconds)
        {
            Debug.Log(string.Format("Music: fade out all over {0}s", seconds));
        }

        public void FadeinMusic(MusicGroup group, string trackName, float seconds)
        {
            Debug.Log(string.Format("Music {0}: {1}, fading in over {2}s", group, trackName, seconds));
        }
    }
}
