using UnityEngine;

/// <summary>
/// 模型所在的层
/// </summary>
public static class Model3DLayer
{
    /// <summary>
    /// 3D 模型的默认层（迷你版产品另用一层）
    /// </summary>
    public static void setModel3DDefaultLayer(GameObject obj, bool isMiniVersion)
    {
        obj.layer = isMiniVersion ? 9 : 8;
    }
}
