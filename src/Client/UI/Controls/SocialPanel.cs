/*
 * Shows a set of three-day leaderboards from the App42 game service and lets the player page
 * through LeaderboardTypes with next and previous buttons. Switching boards clears the rows and
 * builds a PendingAction that runs DoFetchLeaderboardData, with a callback that pops up pending
 * rewards, and hands it to LoadingCircle.Create. Top scores, user records, the player's own score
 * and fetch times sit in static dictionaries keyed by leaderboard type, so they outlive any one
 * panel and a board is requested from the server at most once a minute. Update redraws a payout
 * countdown every second, and OnDestroy force-quits outstanding requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Utilities.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.shephertz.app42.paas.sdk.csharp.game;
using Multiplayer;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.reward;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class SocialPanel : SubPanel
    {
        public const int LeaderboardPayoutTimeHour = 0;
        public const int LeaderboardPayoutTimeMinute = 0;
        public GameObject LeaderboardParent;
        public Button ButtonNext;
        public Button ButtonPrevious;
        public TMP_Text LeaderboardName;
        public Button ButtonRewards;
        /// <summary>
        /// Order sets the paging order; the list must be non-empty, since paging divides by its
        /// Count and indexes into it.
        /// </summary>
        public List<LeaderboardType> LeaderboardTypes = new List<LeaderboardType>();
        public TMP_Text LeaderboardCountDownText;
        public TMP_Text LeaderboardValueTypeText;

        /// <summary>
        /// Static, so the selected board is kept when the panel is destroyed and rebuilt, and is
        /// shared by every instance.
        /// </summary>
        private static int _currentLeaderboardIndex;

        /// <summary>
        /// Failure handlers store an empty list here, so rendering finds an entry and draws no
        /// rows.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, IList<com.shephertz.app42.paas.sdk.csharp.game.Game.Score>> TopScores =
            new Dictionary<LeaderboardType, IList<com.shephertz.app42.paas.sdk.csharp.game.Game.Score>>();

        private static readonly Dictionary<LeaderboardType, IList<User>> Users = new Dictionary<LeaderboardType, IList<User>>();

        /// <summary>
        /// The entry is removed when the own-score request fails, which suppresses the extra "my
        /// rank" row.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, com.shephertz.app42.paas.sdk.csharp.game.Game.Score> MyScore =
            new Dictionary<LeaderboardType, com.shephertz.app42.paas.sdk.csharp.game.Game.Score>();

        /// <summary>
        /// Stamped with local DateTime.Now when a fetch starts, and read only by
        /// CanFetchLeaderboardData.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, DateTime> LastFetchLeaderboardDataTimes =
            new Dictionary<LeaderboardType, DateTime>();

        /// <summary>
        /// Every type placed in LeaderboardTypes needs an entry here, or SwitchToLeaderboard throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, string> LeaderboardNames = new Dictionary<LeaderboardType, string>()
        {
            {LeaderboardType.ThreeDaysWinFight, "Victory"},
            {LeaderboardType.ThreeDaysCardsGot, "Collected Cards"},
            {LeaderboardType.ThreeDaysTotalComboCount, "Total Combo"}
        };

        /// <summary>
        /// Handles to in-flight requests, kept so OnDestroy can force them to quit.
        /// </summary>
        private App42CallbackItemBase _getTopScoresCallbackItem;
        private App42CallbackItemBase _getUsersCallbackItem;
        private App42CallbackItemBase _getMyScoreCallbackItem;
        /// <summary>
        /// Each flag is cleared by its request's callback; the fetch coroutine spins until all
        /// three are false.
        /// </summary>
        private bool _fetchingTopScores;
        private bool _fetchingUserNames;
        private bool _fetchingMyScore;

        /// <summary>
        /// Accumulates frame time so the countdown text is rebuilt about once a second, not every
        /// frame.
        /// </summary>
        private float _timeInterval;
        /// <summary>
        /// While this is non-null, the navigation buttons and GettingFocus do not start another
        /// switch.
        /// </summary>
        private PendingAction _fetchLeaderboardDataAction;
        private const int MinTimeIntervalBetweenLeaderboardFetchesInMinute = 1;

        private void Start()
        {
            ButtonNext.onClick.AddListener(OnButtonNextClicked);
            ButtonPrevious.onClick.AddListener(OnButtonPreviousClicked);
            ButtonRewards.onClick.AddListener(OnButtonRewardsClicked);
        }

        private void OnButtonNextClicked()
        {
            if (_fetchLeaderboardDataAction == null)
            {
                // Wraps forward: with three types, index 2 becomes (2 + 1) % 3 = 0.
                _currentLeaderboardIndex = (_currentLeaderboardIndex + 1) % LeaderboardTypes.Count;
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        private void OnButtonPreviousClicked()
        {
            if (_fetchLeaderboardDataAction == null)
            {
                // Adding Count keeps the operand non-negative: with three types, index 0 becomes
                // (0 - 1 + 3) % 3 = 2.
                _currentLeaderboardIndex = (_currentLeaderboardIndex - 1 + LeaderboardTypes.Count) % LeaderboardTypes.Count;
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        private void OnButtonRewardsClicked()
        {
            // Show leaderboard rewards screen.
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<LeaderboardRewardsScreen>("Screens/LeaderboardRewardsScreen/Screen",
                    null));
        }

        private bool CanFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            // A board never fetched has no entry and may be fetched; one fetched 30 seconds ago
            // gives 30 s < 1 min and is refused.
            if (LastFetchLeaderboardDataTimes.ContainsKey(leaderboardType) &&
                DateTime.Now - LastFetchLeaderboardDataTimes[leaderboardType] <
                TimeSpan.FromMinutes(MinTimeIntervalBetweenLeaderboardFetchesInMinute))
            {
                return false;
            }

            return true;
        }

        public override void GettingFocus()
        {
            if (_fetchLeaderboardDataAction == null)
            {
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        /// <summary>
        /// Sets both labels to the board's display name, then builds the fetch action with the
        /// board type as its argument and returns it to be stored by the caller.
        /// </summary>
        private PendingAction SwitchToLeaderboard(LeaderboardType leaderboardType)
        {
            LeaderboardName.text = LeaderboardNames[leaderboardType];
            LeaderboardValueTypeText.text = LeaderboardNames[leaderboardType];
            // Rows of the previously shown board are removed before the new ones are instantiated,
            // so the two lists never mix.
            LeaderboardParent.DestroyAllChildren();
            var fetchData = PendingAction.CreateNewWithGenericArg("Fetch leaderboard data", DoFetchLeaderboardData,
                delegate(PendingAction action)
                {
                    PopupPendingRewards();
                },
                leaderboardType);

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", fetchData);
            return fetchData;
        }

        /// <summary>
        /// Used when the user-record request fails; blanking TopScores means no rows try to read
        /// the missing Users entry. An exception that is not an App42Exception makes the cast
        /// throw.
        /// </summary>
        private void OnException(Exception ex, LeaderboardType leaderboardType)
        {
            _fetchingTopScores = false;
            _fetchingUserNames = false;
            TopScores[leaderboardType] = new List<com.shephertz.app42.paas.sdk.csharp.game.Game.Score>();
            var app42Exception = (App42Exception) ex;
            ScreenStack.Instance.PopupNoCloseButton("Error code " + app42Exception.GetAppErrorCode(), "OK", null);
        }

        private void PopupPendingRewards()
        {
            // With no pending rewards nothing is pushed, so every board switch can call this
            // safely.
            if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count == 0)
            {
                return;
            }

            // Show pending reward screen.
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew("Screens/PendingRewardScreen/Screen",
                    delegate(PendingRewardScreen rewardScreen)
                    {
                        rewardScreen.Setup();
                        rewardScreen.RewardSource = SourceAndSinks.Source_Leaderboards;
                    }));
        }

        public override void LostFocus()
        {
        }

        private void Update()
        {
            // Example: diff of 50 h 3 min 7 s gives "Payout in 50:03:07"; TotalHours is truncated,
            // so days show as hours.
            _timeInterval += Time.deltaTime;
            if (_timeInterval >= 1f)
            {
                _timeInterval = 0f;
                var nextPayoutTime = GetNextLeaderboardPayoutTime();
                var diff = nextPayoutTime - DateTime.UtcNow;
                LeaderboardCountDownText.text = string.Format("Payout in {0}:{1:00}:{2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
            }
        }

        /// <summary>
        /// Steps forward from the configured start in 72-hour increments until the value is no
        /// longer before UTC now. With a start at day 0 and now at day 4, it goes day 0, day 3, day
        /// 6 and returns day 6. A start already in the future is returned without stepping.
        /// </summary>
        private DateTime GetNextLeaderboardPayoutTime()
        {
            // For each 3 days.
            DateTime result = App42Common.ThreeDaysLeaderboardStartTime;
            for (DateTime now = DateTime.UtcNow;
                result < now;
                result += new TimeSpan(3 * 24, 0, 0))
            {
            }

            // Get the start time for that day.
            return result.StartOfDay();
        }

        /// <summary>
        /// Each outstanding request item is told to ForceQuit and its reference dropped, so no
        /// request this panel started is left running against it.
        /// </summary>
        private void OnDestroy()
        {
            if (_getTopScoresCallbackItem != null)
            {
                _getTopScoresCallbackItem.ForceQuit();
                _getTopScoresCallbackItem = null;
            }

            if (_getUsersCallbackItem != null)
            {
                _getUsersCallbackItem.ForceQuit();
                _getUsersCallbackItem = null;
            }

            if (_getMyScoreCallbackItem != null)
            {
                _getMyScoreCallbackItem.ForceQuit(); 
                _getMyScoreCallbackItem = null;
            }
        }

        /// <summary>
        /// Maps the numeric user id to the name App42 stores in Score.userName, which is how the
        /// player's own rows are recognised.
        /// </summary>
        private static string GetUserName(int userId)
        {
            return App42Common.GetUserName(userId, false);
        }

        /// <summary>
        /// Runs under the PendingAction. An unauthenticated user gets no rows at all. A throttled
        /// board skips the network and redraws from the cached static data.
        /// </summary>
        private IEnumerator DoFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            if (!App42ClientManager.Instance.UserAuthenticated)
            {
                yield break;
            }

            if (CanFetchLeaderboardData(leaderboardType))
            {
                // Stamped before the requests go out, so a failed fetch also blocks retries for a
                // minute.
                LastFetchLeaderboardDataTimes[leaderboardType] = DateTime.Now;
                // All three flags are raised before any request starts, so the wait loop cannot
                // see them all false too early.
                _fetchingTopScores = true;
                _fetchingUserNames = true;
                _fetchingMyScore = true;
                // Asks for the top 10 scores; the user-record request is chained inside the
                // success callback because it needs the names from those scores.
                _getTopScoresCallbackItem = App42ClientManager.Instance.GetTopScores(leaderboardType, 10,
                    // On success.
                    delegate(com.shephertz.app42.paas.sdk.csharp.game.Game game)
                    {
                        _fetchingTopScores = false;
                        TopScores[leaderboardType] = game.scoreList;

                        // Fetch leaderboard users.
                        var userNames =
                            TopScores[leaderboardType].Select(s => s.GetUserName())
                                .ToList();
                        _getUsersCallbackItem = App42ClientManager.Instance.GetUsers(userNames,
                            // On success.
                            delegate(IList<User> users)
                            {
                                Users[leaderboardType] = users;
                                _fetchingUserNames = false;
                            },
                            // On exception.
                            delegate(Exception ex)
                            {
                                OnException(ex, leaderboardType);
                            });
                    },
                    // On exception.
                    delegate(Exception ex)
                    {
                        // The user-record request is never made on this path, so its flag is
                        // cleared here as well, or the wait loop would never end.
                        _fetchingTopScores = false;
                        _fetchingUserNames = false;
                        TopScores[leaderboardType] = new List<com.shephertz.app42.paas.sdk.csharp.game.Game.Score>();
                    });

                // Fetch my score and ranking.
                _getMyScoreCallbackItem = App42ClientManager.Instance.GetMyScoreAndRanking(leaderboardType,
                    // On success.
                    delegate(com.shephertz.app42.paas.sdk.csharp.game.Game game)
                    {
                        _fetchingMyScore = false;
                        MyScore[leaderboardType] = game.scoreList.First();
                    },
                    // On exception.
                    delegate(Exception ex)
                    {
                        _fetchingMyScore = false;
                        if (MyScore.ContainsKey(leaderboardType))
                        {
                            MyScore.Remove(leaderboardType);
                        }
                    });

                // Yields one frame at a time until the top-score, user-record and own-score
                // requests have each reported success or failure.
                while (_fetchingTopScores || _fetchingUserNames || _fetchingMyScore)
                {
                    yield return null;
                }
            }

            // True only when one of the fetched top scores carries the current player's App42 user
            // name.
            var meOnLeaderboard = TopScores.ContainsKey(leaderboardType) &&
                TopScores[leaderboardType].Any(ts => ts.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId));

            for (var i = 0; i < TopScores[leaderboardType].Count; i++)
            {
                // When the player is not in the list, only the first nine rows (indices 0 to 8)
                // are drawn, leaving room for the own-rank row added below; otherwise all of up to
                // ten are drawn.
                if (!meOnLeaderboard && i > 8)
                {
                    break;
                }

                var score = TopScores[leaderboardType][i];
                var item = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent);
                var itemScript = item.GetComponent<LeaderboardScorePanel>();
                // FirstOrDefault yields null when no fetched user matches the score's name, and
                // that null is passed on to SetData.
                var user = Users[leaderboardType].FirstOrDefault(u => u.userName == score.GetUserName());
                var isMe = score.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId);
                itemScript.SetData(score, user, i + 1, isMe);
            }

            // Appends the player's own row, with the rank from the server, only when they are off
            // the visible list and their own-score fetch succeeded.
            if (!meOnLeaderboard && MyScore.ContainsKey(leaderboardType))
            {
                var item = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent);
                var itemScript = item.GetComponent<LeaderboardScorePanel>();
                itemScript.SetData(MyScore[leaderboardType], ClientUserDataManager.Instance.UserData.PlayerNickname,
                    ClientUserDataManager.Instance.UserData.PortraitId, MyScore[leaderboardType].rank, true);
            }
        }


        /// <summary>
        /// Pushes the current nickname and portrait into visible rows flagged IsMe, then patches
        /// the cached User records for the player. The portrait id goes into the profile's mobile
        /// field as text, and the nickname into the first-name field as Base64 of its UTF-8 bytes;
        /// "Hero" becomes "SGVybw==".
        /// </summary>
        public void RefreshUserInfo()
        {
            var scorePanels = LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>();
            foreach (var scorePanel in scorePanels)
            {
                if (scorePanel.IsMe)
                {
                    scorePanel.SetUserInfo(ClientUserDataManager.Instance.UserData.PlayerNickname,
                        ClientUserDataManager.Instance.UserData.PortraitId);
                }
            }

            foreach (var leaderboardUsers in Users)
            {
                for (var i = 0; i < leaderboardUsers.Value.Count; i++)
                {
                    if (leaderboardUsers.Value[i].userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId))
                    {
                        var profile = leaderboardUsers.Value[i].GetProfile();
                        profile.SetMobile(ClientUserDataManager.Instance.UserData.PortraitId.ToString());
                        var nickNameString = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes( ClientUserDataManager.Instance.UserData.PlayerNickname ));
                        profile.SetFirstName(nickNameString);
                    }
                }
            }
        }

    }
}
