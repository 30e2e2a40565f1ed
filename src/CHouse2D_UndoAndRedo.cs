using UnityEngine;

/// <summary>
/// 二维撤销与重做
/// </summary>
public class CHouse2D_UndoAndRedo : MonoBehaviour
{
    /// <summary>
    /// 是否有要记录的二维修改
    /// </summary>
    public static bool isRecordHave2D = false;
}
