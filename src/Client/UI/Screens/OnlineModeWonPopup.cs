/*
 * Reuses Popup to announce an online victory and switch to a victory music track. When its
 * fade-out ends, it starts a level transition back to the title scene through the loading scene.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    class OnlineModeWonPopup : Popup
    {
        public OnlineModeWonPopup()
        {
        }

        private void Start()
        {
            ContentTextBox.text = "Congratulations! You won!";
            ButtonClose.gameObject.SetActive(false);

            // All current tracks fade over one second while the victory track fades in over the
            // same second.
            MusicTrackPlayer.Instance.FadeoutAll(1.0f);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, @"Victory1", 1.0f);

            ButtonClose.onClick.AddListener(() =>
            {
                ScreenStack.Instance.RemoveScreen(this);
            });
        }

        protected override void OnAfterFadeout()
        {
            // Calling the base first raises the Close event before the level load starts.
            base.OnAfterFadeout();

            var levelName = "TitleScene";
            var loadingLevelName = "LoadingScene";
            // GamePlay and InGameHUD are passed as scenes to leave and Menu as a scene to
            // deactivate, and the value 3000 is passed on unchanged.
            var oldScenes = new List<string>() { @"GamePlay", @"InGameHUD" };
            var deactiveScenes = new List<string>() { @"Menu" };
            GamePlay.PendingActions.LevelTransition.LoadLevel(levelName, loadingLevelName, oldScenes, deactiveScenes, 3000);
        }
    }
}
