using System.Collections;
using UnityEngine;

/// <summary>
/// 3D 中拖动的产品
/// </summary>
public class CHouse3D_DragObject : MonoBehaviour
{
    public static CHouse3D_DragObject current;

    private void Awake()
    {
        current = this;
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
