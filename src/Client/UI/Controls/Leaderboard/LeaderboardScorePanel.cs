/*
 * Displays one leaderboard row built from an App42 score: the rank, the name, the whole-number
 * score and a portrait, with a highlight when the row is the current user's. Ranks 1 to 3 show a
 * medal image in place of the rank text. The overload that takes a user decodes the nickname and
 * portrait id from that user's profile, then hands plain values to the string overload. Awake
 * hides all three medals first, so that only the one SetData turns on is visible.
 */
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    public class LeaderboardScorePanel : MonoBehaviour
    {
        public TMP_Text Rank;
        public Text UserName;
        public TMP_Text UserScore;
        public Image UserPortrait;
        public Image Background;
        public Image MyScoreBackground;
        public Image Rank1st;
        public Image Rank2nd;
        public Image Rank3rd;
        public Image Portrait;

        /// <summary>
        /// Records the isMe flag from the last SetData call.
        /// </summary>
        public bool IsMe { get; private set; }

        private void Awake()
        {
            Rank1st.gameObject.SetActive(false);
            Rank2nd.gameObject.SetActive(false);
            Rank3rd.gameObject.SetActive(false);
        }

        public void SetData(com.shephertz.app42.paas.sdk.csharp.game.Game.Score userScore, string userNickname, int userPortraitId, string rank, bool isMe)
        {
            IsMe = isMe;
            MyScoreBackground.gameObject.SetActive(isMe);
            // int.Parse throws on a non-numeric rank. Nothing here re-shows Rank or hides a medal,
            // so if a panel is reused, what an earlier call turned on stays on.
            switch (int.Parse(rank))
            {
                case 1:
                    Rank1st.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                case 2:
                    Rank2nd.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                case 3:
                    Rank3rd.gameObject.SetActive(true);
                    Rank.gameObject.SetActive(false);
                    break;
                default:
                    Rank.text = rank;
                    break;
            }

            UserName.text = userNickname;
            // The cast to int drops any fraction toward zero, so a value of 1234.9 shows as 1234.
            UserScore.text = ((int)userScore.GetValue()).ToString();

            // overrideSprite replaces the sprite that is shown while leaving Image.sprite as it
            // is.
            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }

        public void SetData(com.shephertz.app42.paas.sdk.csharp.game.Game.Score userScore,
            com.shephertz.app42.paas.sdk.csharp.user.User user, int rank, bool isMe)
        {
            // Stays 0 when the user is null, when the mobile field is empty, or when that field is
            // not a number, because TryParse writes 0 when it fails.
            int userPortraitId = 0;
            if (user != null)
            {
                // The profile's mobile field holds the portrait id as text.
                string portraitValue = user.GetProfile().GetMobile();
                if (!string.IsNullOrEmpty(portraitValue))
                {
                    int.TryParse(portraitValue, out userPortraitId);
                }
            }

            string userNickname = string.Empty;
            if (user == null)
            {
                userNickname = "Player";
            }
            else
            {
                // The first name is expected to hold Base64-encoded UTF-8 text.
                userNickname = user.GetProfile().GetFirstName();
                // If decoding throws (invalid Base64, or a null name), the exception is swallowed
                // and the raw first name is kept.
                try
                {
                    userNickname = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(userNickname));
                }
                catch (System.Exception)
                {
                }
                // Covers both a missing first name and text that decodes to nothing.
                if (string.IsNullOrEmpty(userNickname))
                {
                    userNickname = "Player";
                }
            }

            // The int rank becomes a string here, and the other overload parses it back to choose
            // a medal.
            SetData(userScore, userNickname, userPortraitId, rank.ToString(), isMe);
        }

        /// <summary>
        /// Changes only the name and the portrait, and leaves the rank, score and highlight as they
        /// were.
        /// </summary>
        public void SetUserInfo(string userNickname, int userPortraitId)
        {
            UserName.text = userNickname;
            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(userPortraitId, "Odin"));
        }
    }
}
