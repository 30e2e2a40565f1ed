/*
 * Records the types of 3D edits in order and raises isRecordHave3D. Only the type is kept; the
 * other arguments are accepted but not stored.
 */
using System.Collections.Generic;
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

    /// <summary>
    /// Assigned in Awake to the last instance that woke.
    /// </summary>
    public static CHous3D_UndoAndRedo Instance;

    /// <summary>
    /// 记录的三维操作
    /// </summary>
    public List<ThreeDUndoOrRedoType> operations = new List<ThreeDUndoOrRedoType>();

    private void Awake()
    {
        Instance = this;
    }

    public void InsertOperation(ThreeDUndoOrRedoType type, object arg1, object arg2, RoomProductDto roomProDto, object arg3 = null, List<RoomProductDto> roomProDtos = null)
    {
        operations.Add(type);
        // The flag is static, so it stays raised for every instance until something clears it.
        isRecordHave3D = true;
    }
}
