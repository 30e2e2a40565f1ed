// Stand-in for NGUI's UICamera (asset-store UI event system): the camera that takes the pointer
// (the first UICamera's, here the plan's Camera2D), the current camera, and the raycast hit under the pointer.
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
        if (mainCamera == null)
            mainCamera = currentCamera = GetComponent<Camera>();
    }
}
