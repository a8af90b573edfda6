/*
 * Lobby screen component; Awake makes this instance reachable as main.
 */
using UnityEngine;

public class UILobby : MonoBehaviour
{
    public static UILobby main;

    void Awake()
    {
        main = this;
    }
}
