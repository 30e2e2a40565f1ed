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
        if (wallObj != null && ShareMethods.GetSubGameObjectBySubName(wallObj, image.gUID) == null)
        {
            GameObject imageObj = new GameObject(image.gUID + "_CustomImage");
            imageObj.transform.SetParent(wallObj.transform, false);
            float side = image.BelongCategory == "wall_b" ? -1 : 1;
            imageObj.transform.localPosition = new Vector3(0, ShareMethods.currentProgramData.houseHeight / 2 / ShareMethods.exceptNum, side * Go3DScript.wallThickness / 2 / ShareMethods.exceptNum);
            imageObj.AddComponent<MeshRenderer>();
        }
        yield break;
    }

    /// <summary>
    /// 迷你模型：各部件换上其房间产品记下的材质
    /// </summary>
    public void SetMiniVersion3DProTexture(GameObject obj, Products proDto)
    {
        Dictionary<string, MaterialLibraryData> materials = ShareMethods.GetProductDataByGUID(obj.name.Split('_')[0]).MiniModelMaterials ?? new Dictionary<string, MaterialLibraryData>();
        foreach (Renderer part in obj.GetComponentsInChildren<Renderer>())
            if (materials.ContainsKey(part.name))
                ShareMethods.shareMethods.miniModelChangMaterial.changeMiniModelMaterial(materials[part.name], part);
    }

    /// <summary>
    /// 下载产品所选的贴图（ModelList[0].ModelMakeUPList[0]），贴到模型的各部件（模型节点即第一个子物体下）上；部件之下的（如硅藻泥的图案）不动
    /// </summary>
    public IEnumerator DownLoadTexture(GameObject obj, Products proDto)
    {
        ProductModelTextures makeup = proDto.ModelList[0].ModelMakeUPList.FirstOrDefault();
        if (makeup != null && !string.IsNullOrEmpty(makeup.ImageURL))
            DownloadManage.downloadManage.downloadTestureAsset2(makeup.ImageURL, 0, null, 0, null, 0, (tex, texObj, pro, url) =>
            {
                if (tex != null && texObj != null)
                    foreach (Transform part in texObj.transform.GetChild(0))
                        if (part.GetComponent<Renderer>() != null)
                            part.GetComponent<Renderer>().material.mainTexture = tex;
            }, obj, proDto);
        yield return null;
    }
}
