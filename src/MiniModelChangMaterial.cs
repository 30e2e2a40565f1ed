/*
 * Replaces one part's material with a new Standard material named after the library entry and
 * loads the big preview image into it in the background. It also records the choice by part name
 * on the owning product.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 迷你模型换材质：替换部件的材质并记入房间产品，随方案保存
/// </summary>
public class MiniModelChangMaterial
{
    public void changeMiniModelMaterial(MaterialLibraryData matData, Renderer part)
    {
        part.material = new Material(Shader.Find("Standard")) { name = matData.Name };
        // This class is not a MonoBehaviour, so the download runs as a coroutine started on
        // ShareMethods.shareMethods.
        ShareMethods.shareMethods.StartCoroutine(LoadTexture(matData.DisplayBigImageUrl, part.material));
        // 部件在模型节点下，其上是产品对象（GUID_3D）
        RoomProductDto product = ShareMethods.GetProductDataByGUID(part.transform.parent.parent.name.Split('_')[0]);
        // The product GUID is the grandparent's name up to the first underscore, so "abc_3D" gives
        // "abc". The material map is created on first use.
        if (product.MiniModelMaterials == null)
            product.MiniModelMaterials = new Dictionary<string, MaterialLibraryData>();
        // Keyed by part name, so a second choice for the same part replaces the earlier entry.
        product.MiniModelMaterials[part.name] = matData;
    }

    IEnumerator LoadTexture(string url, Material material)
    {
        // The using block disposes the request once the texture is taken or the request fails.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            // On failure the material keeps no texture and nothing is reported.
            if (request.result == UnityWebRequest.Result.Success)
                material.mainTexture = DownloadHandlerTexture.GetContent(request);
        }
    }
}
