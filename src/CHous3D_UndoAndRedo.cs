using UnityEngine;

/// <summary>
/// 三维撤销与重做
/// </summary>
public class CHous3D_UndoAndRedo : MonoBehaviour
{
    /// <summary>
    /// 是否有要记录的三维修改
    /// </summary>
    public static bool isRecordHave3D = false;
}
