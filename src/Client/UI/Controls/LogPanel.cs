/*
 * Shows the debug manager's message log in a text box and keeps it current. Start subscribes to
 * the clear and append events, loads the existing text and wires the clear button. OnDestroy
 * removes both handlers so the manager no longer calls into a destroyed panel.
 */
using SellaRo.Assets.Scripts.Common;
using TMPro;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    class LogPanel : UnityEngine.MonoBehaviour
    {
        public Button ButtonClearAllLogs;
        public TMP_Text LogTextBox;

        private void Start()
        {
            InGameDebugManager.Instance.MessagesCleared += OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended += OnNewMessageAppended;

            LogTextBox.text = InGameDebugManager.Instance.GetMessages();
            ButtonClearAllLogs.onClick.AddListener(OnClearAllLogsClicked);
        }

        private void OnDestroy()
        {
            InGameDebugManager.Instance.MessagesCleared -= OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended -= OnNewMessageAppended;
        }

        private void OnClearAllLogsClicked()
        {
            InGameDebugManager.Instance.ClearAll();
        }

        private void OnNewMessageAppended(string msg)
        {
            // The msg argument is ignored, and the whole log is reloaded from the manager each
            // time.
            LogTextBox.text = InGameDebugManager.Instance.GetMessages();
        }

        private void OnMessagesCleared()
        {
            LogTextBox.text = string.Empty;
        }
    }
}
