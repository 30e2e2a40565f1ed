using System.Collections;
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

    public void SetMiniVersion3DProTexture(GameObject obj, Products proDto)
    {
    }

    /// <summary>
    /// 下载产品的贴图
    /// </summary>
    public IEnumerator DownLoadTexture(GameObject obj, Products proDto)
    {
        yield return null;
    }
}
