using UnityEngine;

/// <summary>
/// 设计场景的公共对象
/// </summary>
public static class GlobalObject
{
    /// <summary>
    /// 3D 家具的父节点、硅藻泥素材预制体
    /// </summary>
    public static GameObject furniturePanel;
    public static GameObject GuiZaoNiSuCai;
}
