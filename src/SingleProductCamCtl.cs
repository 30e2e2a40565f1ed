/*
 * Records the camera's local position and rotation in Awake and restores them one frame later when
 * CamMoveInitPos is run as a coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 单品查看相机：关闭时回到初始位置
/// </summary>
public class SingleProductCamCtl : MonoBehaviour
{
    private Vector3 initPosition;
    private Vector3 initEulerAngles;

    private void Awake()
    {
        initPosition = transform.localPosition;
        initEulerAngles = transform.localEulerAngles;
    }

    public IEnumerator CamMoveInitPos()
    {
        yield return null;
        transform.localPosition = initPosition;
        transform.localEulerAngles = initEulerAngles;
    }
}
