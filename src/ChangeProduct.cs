using System.Collections;
using UnityEngine;

/// <summary>
/// 产品的镜像、换模型与铺贴
/// </summary>
public class ChangeProduct : MonoBehaviour
{
    public static ChangeProduct Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 3D 镜像：按翻转状态（"左右上下"，1 为翻转）镜像对象
    /// </summary>
    public void MirrorOverturn(string flipStatus, GameObject obj)
    {
        Vector3 scale = obj.transform.localScale;
        obj.transform.localScale = new Vector3(flipStatus.Length > 0 && flipStatus[0] == '1' ? -System.Math.Abs(scale.x) : System.Math.Abs(scale.x), scale.y, flipStatus.Length > 1 && flipStatus[1] == '1' ? -System.Math.Abs(scale.z) : System.Math.Abs(scale.z));
    }

    /// <summary>
    /// 2D 镜像：FlipStatus 第一位为左右、第二位为上下翻转
    /// </summary>
    public void MirrorOverturn(string flipStatus, GameObject obj, bool arg1, bool arg2)
    {
        if (string.IsNullOrEmpty(flipStatus) || flipStatus.Length < 2)
            return;
        Vector3 scale = obj.transform.localScale;
        obj.transform.localScale = new Vector3(flipStatus[0] == '1' ? -scale.x : scale.x, flipStatus[1] == '1' ? -scale.y : scale.y, scale.z);
    }

    /// <summary>
    /// 3D 镜像
    /// </summary>
    public void FurnitureMirrorImage(string flipStatus, GameObject obj, bool arg)
    {
        MirrorOverturn(flipStatus, obj);
    }

    public IEnumerator ChangeProductModelAndMakeUp(string modelID, string makeupID, int priceID, GameObject obj)
    {
        yield return null;
    }

    public void BespreadGuiZaoNiWithAllWall(RoomWallDto wall, RoomProductDto roomProDto)
    {
    }
}
