/*
 * Names the four background music tracks as an enum.
 */
using UnityEngine;

public class BGMControl : MonoBehaviour
{
    public enum Tracks
    {
        Title,
        Lobby,
        Battle,
        Boss
    }
}
