/*
 * Animates a waiting label with trailing dots. A pending-action coroutine advances the dot counter
 * every half second, and Update rebuilds the label each frame from the current prefix and that
 * counter. SetConnectionConstructed swaps the prefix, and OnAfterFadeout stops the coroutine.
 */
using System.Collections;
using System.Text;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    internal class OnlineFightWaitingScreen : ScreenLogic
    {
        public Text LoadingTextBox;

        private const int MaxDotCount = 5;
        private const string WaitingOpponentText = "Looking for an opponent ";
        private const string LoadingText = "Connection Constructed. Loading ";
        private string _text;
        private int _dotCount;

        private GamePlay.PendingActions.PendingAction _updatingText;

        private void Start()
        {
            _text = WaitingOpponentText;
            _updatingText = GamePlay.PendingActions.PendingAction.CreateNew("Updating text",
                UpdateText, null);
        }

        private void Update()
        {
            LoadingTextBox.text = _text + GetDotText(_dotCount);
        }

        private static string GetDotText(int dotCount)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < dotCount; i++)
            {
                sb.Append(".");
            }
            return sb.ToString();
        }

        private IEnumerator UpdateText()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                // The modulo keeps the count between 0 and 4, so after 4 dots the label drops back
                // to none, and five dots never show.
                _dotCount = (_dotCount + 1) % MaxDotCount;
            }
        }

        public void SetConnectionConstructed()
        {
            _text = LoadingText;
        }

        protected override void OnAfterFadeout()
        {
            // Stops the endless loop so it does not keep ticking once the screen has faded out.
            _updatingText.Stop();
            _updatingText = null;
        }
    }
}
