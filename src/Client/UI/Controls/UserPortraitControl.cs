/*
 * Shows one selectable portrait tile. Setup must run before Start, because Start reads the stored
 * sprite name and flags to load the sprite, grey undiscovered portraits with BlackWhiteMaterial
 * and show the selection frame. Clicking a discovered, unselected tile selects it and reports its
 * id to the callback, and NotUsing lets the owner clear the frame when another tile is chosen.
 */
using System;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class UserPortraitControl : MonoBehaviour
    {
        public Button ClickButton;
        public Image Portrait;
        public Image SelectedFrame;
        public Material BlackWhiteMaterial;

        public int UserPortraitId { get; private set; }

        private string _portraitName;
        private bool _discovered;
        private bool _used;
        private Action<int> _portraitUsed;

        public void Setup(int userPortraitId, string portraitName, bool discovered, bool used, Action<int> portraitUsed)
        {
            UserPortraitId = userPortraitId;
            _portraitName = portraitName;
            _discovered = discovered;
            _used = used;
            _portraitUsed = portraitUsed;
        }

        public void NotUsing()
        {
            SelectedFrame.gameObject.SetActive(false);
            _used = false;
        }

        private void Start()
        {
            ClickButton.onClick.AddListener(OnClicked);

            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", _portraitName);
            // A null material makes the Image fall back to its default material, so discovered
            // portraits show in full colour.
            Portrait.material = _discovered ? null : BlackWhiteMaterial;
            SelectedFrame.gameObject.SetActive(_used);
        }

        private void OnClicked()
        {
            if (!_discovered)
            {
                return;
            }

            // A tile that is already selected ignores clicks, so the callback fires only when the
            // selection changes.
            if (!_used)
            {
                _used = true;
                SelectedFrame.gameObject.SetActive(true);
                if (_portraitUsed != null)
                {
                    _portraitUsed(UserPortraitId);
                }
            }
        }
    }
}
