using UnityEngine;

public class CameraControl : MonoBehaviour
{
    // Seconds the camera takes to blend between stage display modes, and its wait before moving.
    public static readonly float stageDisplayModeMove_BlendTime = 0.5f;
    public static readonly float stageDisplayModeMove_Delay = 0.5f;
}
