// Stand-in for the connection to the game server, which is not here: it sends nothing and logs
// each request with its arguments.
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager main;

    void Awake()
    {
        main = this;
    }

    public void reqUpdateStamina(int chaSlot, int value1, int value2)
    {
        Debug.Log("reqUpdateStamina " + chaSlot + " " + value1 + " " + value2);
    }
}
