// Stand-in for NGUI's UICamera (asset-store UI event system): the camera that takes the pointer
// (the one it is on), the current camera, and the raycast hit under the pointer.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera;
    public static Camera currentCamera;

    public static RaycastHit lastHit
    {
        get
        {
            RaycastHit hit;
            Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit);
            return hit;
        }
    }

    void Awake()
    {
        mainCamera = currentCamera = GetComponent<Camera>();
    }
}
