/*
 * Holds store, server and asset bundle URLs as static properties. Initialize, run from Awake or
 * called directly, sets defaults and subscribes to Unity's RemoteSettings.Updated, whose handler
 * overwrites several values. OnGUI draws the update flag and three values as labels. ServerUrl and
 * AssetBundlesUrl are set only from defaults, while Url_EULA and the privacy URL stay null until
 * the first update.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common {
  public class RemoteSettingsTest : MonoBehaviour {

    public static string AppUrl_AppleStore { get; private set; }
    public static string AppUrl_GooglePlayStore { get; private set; }
    public static string ServerUrl { get; private set; }
    public static string AssetBundlesUrl { get; private set; }
    public static string Url_EULA { get; private set; }
    public static string Url_CyteTecPrivacyPolicy { get; private set; }

    /// <summary>
    /// Stays false until an update supplies the key as true.
    /// </summary>
    public static bool Build_3967_uses_dev_server { get; private set; }

    // Awake is called when the script instance is being loaded.
    void Awake() {
      Initialize();
    }

    // Use this for initialization
    public static void Initialize() {

      // Set default values
      AppUrl_AppleStore = "https://itunes.apple.com/app/heroes-of-elements/id1136062434?ls=1&mt=8";
      AppUrl_GooglePlayStore = "http://play.google.com/store/apps/details?id=net.velderen.heroesofelements";
      ServerUrl = "https://www.sellaro.com/Handlers/";
      AssetBundlesUrl = "https://sellaro.s3.amazonaws.com/AssetBundles/";

      // Removed first, so calling Initialize again keeps a single subscription.
      RemoteSettings.Updated -= RemoteSettingsOnUpdated;
      RemoteSettings.Updated += RemoteSettingsOnUpdated;

    }

    /// <summary>
    /// Each GetString or GetBool returns its second argument when the key is absent, so the store
    /// URLs fall back to their defaults and the bool to false.
    /// </summary>
    static void RemoteSettingsOnUpdated() {
      _updated = true;

      // Fetch value for things you want to overwrite like AppUrl_AppleStore
      AppUrl_AppleStore = RemoteSettings.GetString("AppUrl_AppleStore",
        "https://itunes.apple.com/app/heroes-of-elements/id1136062434?ls=1&mt=8");
      AppUrl_GooglePlayStore = RemoteSettings.GetString("AppUrl_GooglePlayStore",
        "http://play.google.com/store/apps/details?id=net.velderen.heroesofelements");
      Url_EULA = RemoteSettings.GetString("Url_EULA", "https://www.cytetec.org/eula");
      Url_CyteTecPrivacyPolicy = RemoteSettings.GetString("Url_CyteTecPrivacyPolicy",
        "https://www.cytetec.org/privacy-policy");
      Build_3967_uses_dev_server = RemoteSettings.GetBool("Build_3967_uses_dev_server", false);
    }

    void OnGUI() {
      GUILayout.Label("Remote settings updated is " + _updated);
      GUILayout.Label("AppUrl_AppleStore is " + AppUrl_AppleStore);
      GUILayout.Label("AppUrl_GooglePlayStore is " + AppUrl_GooglePlayStore);
      GUILayout.Label("Build_3967_uses_dev_server is " + Build_3967_uses_dev_server);
    }

    /// <summary>
    /// Set true by the first Updated callback and never reset; read only by OnGUI.
    /// </summary>
    static bool _updated = false;
  }

}
