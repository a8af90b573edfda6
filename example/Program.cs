using UnityEngine;

/// <summary>
/// Does the engine's part for the first scene, as the Unity engine would: creates the scene's
/// objects, then runs its frames. All that follows is the game's own.
/// </summary>
class Program
{
    static void Main()
    {
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<ClientManager>();
        managers.AddComponent<DataManager>();
        managers.AddComponent<NetworkManager>();
        new GameObject("UIInitialize").AddComponent<UIInitialize>();
        // 130 one-second frames: long enough for two stamina polls from the lobby.
        for (int i = 0; i < 130; i++)
        {
            PlayerLoop.RunFrame(1f);
        }
    }
}
