/*
 * A singleton that holds the GuiZaoNi default colour and editing flag and shows GuiZaoNi pattern
 * images. CreateGuiZaoNiShangPinSubTex downloads each undeleted pattern of a room product. Each
 * completed download calls create3DGObjSubTex, which adds the layers still missing on the
 * product's 3D object.
 */
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// 硅藻泥产品的图案（子贴图）：下载其图片，下载后在 3D 对象上显示该图案
    /// </summary>
    public void CreateGuiZaoNiShangPinSubTex(Products proDto, RoomProductDto roomProDto)
    {
        // Each pattern gets a fresh RoomProductSubTexture. A callback does nothing when the
        // download failed or the 3D object no longer exists.
        foreach (RoomProSubTexDto subTex in GetSubTexs(roomProDto))
            DownloadManage.downloadManage.downloadGuiZaoNiSubTex(subTex.GuiZaoNiTuAnImageURL, proDto, new RoomProductSubTexture(), tex =>
            {
                GameObject obj = ShareMethods.GetProduct3DGObj(roomProDto.gUID);
                if (tex != null && obj != null)
                    create3DGObjSubTex(roomProDto, obj);
            });
    }

    /// <summary>
    /// 硅藻泥产品的 3D 对象上，图片已下载的每个图案一个对象（以其 GUID 命名），按方案中的次序一个在一个之前，铺在硅藻泥面（FurnitureDefault）之前，贴其图片
    /// </summary>
    public void create3DGObjSubTex(RoomProductDto roomProDto, GameObject obj, bool arg = true)
    {
        GameObject face = ShareMethods.GetSubGameObjectBySubName(obj, "FurnitureDefault");
        int order = 0;
        // The whole list is walked on each callback, but layers that already exist are skipped by
        // GUID, so only newly downloaded patterns are added.
        foreach (RoomProSubTexDto subTex in GetSubTexs(roomProDto))
        {
            // order counts every listed pattern, including skipped ones, so each offset depends on
            // list position, not download order; the third pattern sits at guiZaoNiFaceGap + 3 ×
            // guiZaoNiPatternGap.
            order++;
            if (ShareMethods.searchDownLoadTexture(subTex.GuiZaoNiTuAnImageURL) == null || ShareMethods.GetSubGameObjectBySubName(face, subTex.gUID) != null)
                continue;
            GameObject pattern = new GameObject(subTex.gUID);
            pattern.transform.SetParent(face.transform, false);
            pattern.AddComponent<MeshFilter>().mesh = ShareMethods.shareMethods.GuiZaoNiFaceMesh(ShareMethods.GetWallDataByGUID(roomProDto.wallGUID), roomProDto, pattern.transform, ShareMethods.guiZaoNiFaceGap + ShareMethods.guiZaoNiPatternGap * order);
            pattern.AddComponent<MeshRenderer>().material.mainTexture = ShareMethods.searchDownLoadTexture(subTex.GuiZaoNiTuAnImageURL);
        }
    }

    /// <summary>
    /// 方案中此房间产品未删除的图案
    /// </summary>
    static IEnumerable<RoomProSubTexDto> GetSubTexs(RoomProductDto roomProDto)
    {
        // Pattern order follows the order of roomProSubTexs in the plan.
        return ShareMethods.currentProgramData.roomProSubTexs.Where(t => t.roomProductGUID == roomProDto.gUID && t.DeleteStatus != 1);
    }
}
