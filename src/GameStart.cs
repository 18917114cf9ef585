using AlroZa;
using RenteNor.Config;
using UnityEngine;

/// <summary>
/// The component the first scene starts with: creates the managers and sets them going. The URLs are
/// settings, filled in for the server the build talks to.
/// </summary>
public class GameStart : MonoBehaviour
{
    public string serverURL = string.Empty;
    // Formatted with the app version and the current time.
    public string configURL = string.Empty;

    private void Start()
    {
        gameObject.AddComponent<UnityMainThreadDispatcher>();
        GameObject uiRoot = new GameObject("UIManager");
        uiRoot.AddComponent<UIManager>();
        UIManager.Init(uiRoot.transform, "Main", "Pop");
        TouchManager touchManager = TouchManager.Instance;
        UpdateManager updateManager = UpdateManager.Instance;
        NetworkManager.Init(serverURL);
        DataTrackingManager.Instance.InitAppConfig();
        ConfigManager<GameConfig>.Instance.Init(this, configURL, (config) =>
        {
            DataTrackingManager.Instance.UpdateUserLabel();
        });
        Singleton<LuaManager>.Instance.Init();
    }
}
