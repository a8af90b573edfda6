using UnityEngine;

/// <summary>
/// The first screen: loads the settings and the account, then opens the lobby.
/// </summary>
public class UIInitialize : MonoBehaviour
{
    public static UIInitialize main;

    void Awake()
    {
        main = this;
    }

    void Start()
    {
        DataManager.configLoad();
        DataManager.LoadGuestData();
    }

    public void loginAuthenticationComplete()
    {
        DataManager.dataAccountPreloadItemDataBase();
        new GameObject("UILobby").AddComponent<UILobby>();
        gameObject.SetActive(false);
    }
}
