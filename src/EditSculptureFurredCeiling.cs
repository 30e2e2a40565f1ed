using UnityEngine;

/// <summary>
/// 造型吊顶与硅藻泥的子贴图
/// </summary>
public class EditSculptureFurredCeiling : MonoBehaviour
{
    public static EditSculptureFurredCeiling Instance;

    /// <summary>
    /// 硅藻泥默认颜色
    /// </summary>
    public Color defGuiZaoNiColor = Color.white;

    private void Awake()
    {
        Instance = this;
    }

    public void CreateGuiZaoNiShangPinSubTex(Products proDto, RoomProductDto roomProDto)
    {
    }

    public void create3DGObjSubTex(RoomProductDto roomProDto, GameObject obj, bool arg = true)
    {
    }
}
