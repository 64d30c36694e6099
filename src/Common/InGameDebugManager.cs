/*
 * Keeps one persistent instance that listens to Unity's log, stores log lines for an in-game debug
 * screen and sends error reports as HTTP messages at a limited rate. HandleLog passes every line
 * to Append, which stores it and raises NewMessageAppended only in debug builds, and hands errors,
 * assertions and exceptions to ReportError while the allowance lasts. Update refills that
 * allowance once a minute and toggles the entry button on Ctrl+D, and OnGUI draws the button that
 * opens the debug screen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.HttpMessages;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public class InGameDebugManager : MonoBehaviour
    {
        /// <summary>
        /// Number of error reports allowed in a burst; the allowance regains one per minute up to
        /// this cap.
        /// </summary>
        private const int MaxSendErrorCount = 3;
        private float _time = 0;
        public static InGameDebugManager Instance;
        public bool DebugScreenOpened = false;
        private bool _hideEntryButton = false;

        private int _allowSendErrorCount = MaxSendErrorCount;

        private List<string> _msgs = new List<string>();

        public event Action<string> NewMessageAppended;

        public event Action MessagesCleared;

        /// <summary>
        /// A second instance destroys its own GameObject, so the first one stays in Instance.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            DontDestroyOnLoad(gameObject);
        }

        private void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Every log line goes to the debug log; errors are reported while the allowance lasts.
        /// </summary>
        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            Append(type == LogType.Log ? logString : type + ": " + logString);
            // Log and Warning entries are never reported. Append runs first, so in a non-debug
            // build an error is still reported even though its line is not stored.
            if (type != LogType.Log && type != LogType.Warning && _allowSendErrorCount > 0)
            {
                _allowSendErrorCount--;
                ReportError(logString, stackTrace, type);
            }
        }

        private void Update()
        {
            // Time.deltaTime is scaled, so refills slow or stop with Time.timeScale. Subtracting
            // 60 instead of zeroing keeps the overshoot: 60.4 becomes 0.4.
            _time += Time.deltaTime;
            if (_time > 60)
            {
                _time -= 60;
                _allowSendErrorCount = Mathf.Min(MaxSendErrorCount, _allowSendErrorCount + 1);
            }

            if (!DebugScreenOpened)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.D))
                    {
                        _hideEntryButton = !_hideEntryButton;
                    }
                }
            }
        }

        public void Append(string msg)
        {
            if (!Debug.isDebugBuild) return;

            //Add to our messages list
            _msgs.Add(msg);

            if (NewMessageAppended != null)
            {
                NewMessageAppended(msg);
            }
        }

        public string GetMessages()
        {
            var sb = new StringBuilder();
            foreach (var msg in _msgs)
            {
                sb.AppendLine(msg);
            }
            return sb.ToString();
        }

        public void ClearAll()
        {
            _msgs.Clear();
            if (MessagesCleared != null)
            {
                MessagesCleared();
            }
        }

        private void OnGUI()
        {
            if (!Debug.isDebugBuild) return;

            if (DebugScreenOpened)
            {
                return;
            }

            if (_hideEntryButton)
            {
                return;
            }

            // Sizes follow the screen: on a 1080 by 1920 portrait screen the font is 32 and the
            // button is 360 wide and 72 high at x 360, centred along the top edge.
            var style = new GUIStyle(GUI.skin.button) { fontSize = Screen.height / 60 };
            //Open debug screen
            if (GUI.Button(new Rect(Screen.width / 2 - Screen.width / 6, 0, Screen.width / 3, Screen.width / 15), "Open Debug Screen", style))
            {
                StartCoroutine(
                   ScreenStack.Instance.PushScreenNew<InGameDebugScreen>("Screens/InGameDebugScreen/Screen", null, ScreenFade.FadeinTypes.None, false, true));
                // This class only ever sets the flag to true; while it stays true the button and
                // the Ctrl+D toggle are both skipped.
                DebugScreenOpened = true;
            }
        }

        /// <summary>
        /// Reads the user id from ClientUserDataManager's user data, so that data has to exist
        /// whenever an error is logged.
        /// </summary>
        public void ReportError(string logString,string stacktrace,LogType type)
        {
            var msg = new ClientReportErrorMessage(new ClientReportErrorMessage.RequestData()
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                Platform = Application.platform,
                Log = logString,
                LogType = type,
                Stacktrace = stacktrace
            });
            HttpMessageManager.SendHttpMessage(msg);
        }
    }
}
