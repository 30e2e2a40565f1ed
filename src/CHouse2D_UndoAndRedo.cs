/*
 * Same pattern for 2D: InsertUndoAndRedo appends the operation type and raises isRecordHave2D, and
 * the arguments other than the type are not stored.
 */
using System.Collections.Generic;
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

    /// <summary>
    /// Static handle assigned in Awake.
    /// </summary>
    public static CHouse2D_UndoAndRedo cHouse2D_UndoAndRedo;

    /// <summary>
    /// 记录的二维操作
    /// </summary>
    public List<UndoOrRedoType> operations = new List<UndoOrRedoType>();

    private void Awake()
    {
        cHouse2D_UndoAndRedo = this;
    }

    public void InsertUndoAndRedo(UndoOrRedoType type, object arg1, object arg2, object arg3, RoomProductDto roomProDto)
    {
        operations.Add(type);
        // Static flag, shared across instances and left raised after each insert.
        isRecordHave2D = true;
    }
}
