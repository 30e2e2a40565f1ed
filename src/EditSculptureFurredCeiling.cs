using UnityEngine;

/// <summary>
/// 造型与吊顶编辑状态
/// </summary>
public class EditSculptureFurredCeiling : MonoBehaviour
{
    public static EditSculptureFurredCeiling Instance;

    /// <summary>
    /// 是否在编辑迷你模型的材质
    /// </summary>
    public bool isEditMiniModelMaterial = false;

    private void Awake()
    {
        Instance = this;
    }
}
