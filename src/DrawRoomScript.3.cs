using UnityEngine;

public partial class DrawRoomScript : MonoBehaviour
{
    public static DrawRoomScript drawRoomScript;

    /// <summary>
    /// 当前保存是否为另存为工厂硬装
    /// </summary>
    [HideInInspector]
    public bool isSaveAsFacHard = false;

    /// <summary>
    /// 是否显示工厂硬装提示
    /// </summary>
    [HideInInspector]
    public bool isDisplayFacHard = false;

    private void Awake()
    {
        drawRoomScript = this;
    }
}
