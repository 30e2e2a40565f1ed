// Stand-in for NGUI's UICamera (asset-store UI event system): the camera that takes the pointer,
// the current camera, and the last raycast hit under the pointer.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera;
    public static Camera currentCamera;
    public static RaycastHit lastHit;
}
