using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Profile
{
    /// <summary>
    /// One debug switch, kept in PlayerPrefs under its key as 1 (on) or 0 (off).
    /// </summary>
    public class InGameProfileModule
    {
        public string Name { get; private set; }

        private readonly string _prefsKey;

        public InGameProfileModule(string name, string prefsKey)
        {
            Name = name;
            _prefsKey = prefsKey;
        }

        public bool SwitchedOn
        {
            get { return PlayerPrefs.GetInt(_prefsKey, 0) == 1; }
            set
            {
                PlayerPrefs.SetInt(_prefsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
}
