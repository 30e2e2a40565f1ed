/*
 * Sets product and wall appearance in 3D. It places objects for custom images on one side of a
 * wall, applies the mini-model materials stored on a room product, and downloads textures that are
 * applied when they arrive. The room product is found from the part of the object's name before
 * the first "_". SetModelTexture refuses a texture whose makeup differs from the product's chosen
 * MakeupID, so a default download that finishes late can't replace the choice.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 3D 中的自定义图片
/// </summary>
public class CHouse3D_DragObject : MonoBehaviour
{
    public static CHouse3D_DragObject current;

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// 把自定义图片贴到其墙面（BelongCategory "wall_a"/"wall_b"），以图片 GUID 命名
    /// </summary>
    public IEnumerator CreateCustomImageTo3D(HouseUsedCustomImage image, bool isGo3D)
    {
        GameObject wallObj = ShareMethods.getWallObjectByGUID(image.WallGUID);
        // Nothing is created when the wall is missing or a child matching the image GUID already
        // exists, so repeated calls don't stack images.
        if (wallObj != null && ShareMethods.GetSubGameObjectBySubName(wallObj, image.gUID) == null)
        {
            GameObject imageObj = new GameObject(image.gUID + "_CustomImage");
            imageObj.transform.SetParent(wallObj.transform, false);
            // "wall_b" goes on the negative local z side and any other category on the positive
            // side. Half the wall thickness puts the image on the surface, at half the house
            // height.
            float side = image.BelongCategory == "wall_b" ? -1 : 1;
            imageObj.transform.localPosition = new Vector3(0, ShareMethods.currentProgramData.houseHeight / 2 / ShareMethods.exceptNum, side * Go3DScript.wallThickness / 2 / ShareMethods.exceptNum);
            imageObj.AddComponent<MeshRenderer>();
        }
        // All the work is done before the first yield, so the coroutine finishes in one step.
        yield break;
    }

    /// <summary>
    /// 迷你模型：各部件换上其房间产品记下的材质
    /// </summary>
    public void SetMiniVersion3DProTexture(GameObject obj, Products proDto)
    {
        // Missing MiniModelMaterials counts as empty. Parts are matched by renderer object name
        // against the dictionary keys, and unmatched parts keep their materials.
        Dictionary<string, MaterialLibraryData> materials = ShareMethods.GetProductDataByGUID(obj.name.Split('_')[0]).MiniModelMaterials ?? new Dictionary<string, MaterialLibraryData>();
        foreach (Renderer part in obj.GetComponentsInChildren<Renderer>())
            if (materials.ContainsKey(part.name))
                ShareMethods.shareMethods.miniModelChangMaterial.changeMiniModelMaterial(materials[part.name], part);
    }

    /// <summary>
    /// 下载产品的默认贴图（ModelList[0].ModelMakeUPList[0]），贴到模型的各部件（模型节点即第一个子物体下）上；部件之下的（如硅藻泥的图案）不动
    /// </summary>
    public IEnumerator DownLoadTexture(GameObject obj, Products proDto)
    {
        // ModelList[0] must exist. makeupID is null when that model has no makeups.
        string makeupID = proDto.ModelList[0].ModelMakeUPList.Select(makeup => makeup.ID).FirstOrDefault();
        // The texture is applied later, when the download completes; this coroutine only waits one
        // frame and does not wait for the download.
        DownLoadMakeup(proDto, obj, tex => SetModelTexture(obj, tex, makeupID));
        yield return null;
    }

    /// <summary>
    /// 贴图 makeupID 贴到模型的各部件上；房间产品选的是另一个贴图时不贴（后到的默认贴图不覆盖所选的）
    /// </summary>
    public void SetModelTexture(GameObject obj, Texture2D tex, string makeupID)
    {
        RoomProductDto roomProDto = ShareMethods.GetProductDataByGUID(obj.name.Split('_')[0]);
        // A missing room product, or one with no MakeupID, accepts any texture.
        if (roomProDto != null && !string.IsNullOrEmpty(roomProDto.MakeupID) && roomProDto.MakeupID != makeupID)
            return;
        // Only direct children of the model node are textured. Reading Renderer.material gives
        // each part its own material instance.
        foreach (Transform part in obj.transform.GetChild(0))
            if (part.GetComponent<Renderer>() != null)
                part.GetComponent<Renderer>().material.mainTexture = tex;
    }

    /// <summary>
    /// 下载产品的贴图（默认为其第一个模型的第一个贴图），下载成功且对象还在时交给 apply；下载失败则不变
    /// </summary>
    public void DownLoadMakeup(Products proDto, GameObject obj, System.Action<Texture2D> apply, ProductModelTextures makeup = null)
    {
        // The default is the first model's first makeup only. If that model has no makeups the
        // result is null, even when later models have some.
        makeup = makeup ?? proDto.ModelList.Select(model => model.ModelMakeUPList.FirstOrDefault()).FirstOrDefault();
        if (makeup != null && !string.IsNullOrEmpty(makeup.ImageURL))
            DownloadManage.downloadManage.downloadTextureAsset(makeup.ImageURL, 0, null, 0, null, 0, (tex, texObj, pro, url) =>
            {
                // apply runs only when both the texture and the returned object are non-null;
                // otherwise nothing changes.
                if (tex != null && texObj != null)
                    apply(tex);
            }, obj, proDto);
    }
}
