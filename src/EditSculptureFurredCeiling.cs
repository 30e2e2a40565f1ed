using UnityEngine;

/// <summary>
/// 造型吊顶、硅藻泥的子贴图与编辑状态
/// </summary>
public class EditSculptureFurredCeiling : MonoBehaviour
{
    public static EditSculptureFurredCeiling Instance;

    /// <summary>
    /// 硅藻泥默认颜色
    /// </summary>
    public Color defGuiZaoNiColor = Color.white;

    /// <summary>
    /// 是否在编辑迷你模型的材质
    /// </summary>
    public bool isEditMiniModelMaterial = false;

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
