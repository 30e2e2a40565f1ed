using UnityEngine;

/// <summary>
/// 拖动家具、门窗
/// </summary>
public class DragFurnitureOrDoorWin : MonoBehaviour
{
    public static DragFurnitureOrDoorWin current;

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// 2D 选中箭头的开关
    /// </summary>
    public void openOrCloseArrow2D(bool isOpen, GameObject obj, object arg)
    {
    }
}
