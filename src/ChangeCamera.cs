using EasyAR;
using UnityEngine;

/// <summary>
/// Switches the phone between its back and front camera.
/// </summary>
public class ChangeCamera : MonoBehaviour
{
    public static ChangeCamera Instance;
    public CameraDeviceBaseBehaviour CameraDevice;

    void Awake()
    {
        Instance = this;
    }

    public void Change()
    {
        CameraDeviceType type = CameraDevice.CameraDeviceType == CameraDeviceType.Front ? CameraDeviceType.Back : CameraDeviceType.Front;
        CameraDevice.Close();
        CameraDevice.Open(type);
    }
}
