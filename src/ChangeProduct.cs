using UnityEngine;

/// <summary>
/// 修改产品
/// </summary>
public class ChangeProduct : MonoBehaviour
{
    public static ChangeProduct Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 按翻转状态（"左右上下"，1 为翻转）镜像对象
    /// </summary>
    public void MirrorOverturn(string flipStatus, GameObject obj)
    {
        Vector3 scale = obj.transform.localScale;
        obj.transform.localScale = new Vector3(flipStatus.Length > 0 && flipStatus[0] == '1' ? -System.Math.Abs(scale.x) : System.Math.Abs(scale.x), scale.y, flipStatus.Length > 1 && flipStatus[1] == '1' ? -System.Math.Abs(scale.z) : System.Math.Abs(scale.z));
    }
}
