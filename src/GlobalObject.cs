using UnityEngine;

/// <summary>
/// 3D 场景的公共节点
/// </summary>
public static class GlobalObject
{
    static GameObject furniture;

    /// <summary>
    /// 3D 产品的父节点
    /// </summary>
    public static GameObject furniturePanel
    {
        get
        {
            if (furniture == null)
                furniture = new GameObject("furniturePanel");
            return furniture;
        }
    }
}
