using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Debug screen with the log and the profile switches; closing it lets InGameDebugManager show
    /// its entry button again.
    /// </summary>
    internal class InGameDebugScreen : ScreenLogic
    {
        public LogPanel LogPanel;
        public InGameProfilePanel ProfilePanel;
        public Button ButtonClose;

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
        }

        protected override void OnAfterFadeout()
        {
            InGameDebugManager.Instance.DebugScreenOpened = false;
        }
    }
}
