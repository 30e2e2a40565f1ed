/*
 * A singleton that keeps the objects the pointer passed over while a product is dragged into the
 * scene; Awake publishes the instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 把产品拖进场景
/// </summary>
public class DragProductToU3D : MonoBehaviour
{
    public static DragProductToU3D dragProductToU3D;

    /// <summary>
    /// 拖动经过的对象
    /// </summary>
    public List<GameObject> lastoverList = new List<GameObject>();

    private void Awake()
    {
        dragProductToU3D = this;
    }
}
