/*
 * Declares a sub-panel whose two focus callbacks have empty bodies, so gaining or losing focus
 * starts no data loading, refresh or screen change here.
 */
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class PvpPanel : SubPanel
    {
        /// <summary>
        /// Unlike panels that start a leaderboard fetch on focus, this override returns
        /// immediately.
        /// </summary>
        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }
    }
}
