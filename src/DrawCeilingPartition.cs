/*
 * A singleton that tracks whether ceiling-partition drawing is active and creates one empty object
 * per partition, named by GUID, under CeilingPartitionParent.
 */
using UnityEngine;

/// <summary>
/// 吊顶分区
/// </summary>
public class DrawCeilingPartition : MonoBehaviour
{
    public static DrawCeilingPartition current;

    /// <summary>
    /// 是否处于绘制吊顶分区状态
    /// </summary>
    public bool isOpenDraw;

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// 创建吊顶分区对象（以分区 GUID 命名）
    /// </summary>
    public void RefreshCeilingPartitionMesh(CeilingPartitionDto dto)
    {
        // Looking up the GUID first keeps repeated refreshes from adding duplicate partition
        // objects.
        if (ShareMethods.GetSubGameObjectBySubName(GlobalObject.CeilingPartitionParent, dto.GUID) == null)
            new GameObject(dto.GUID).transform.SetParent(GlobalObject.CeilingPartitionParent.transform, false);
    }

    public void setCeilingOpenDrawState(bool isOpen, bool isRefresh)
    {
        isOpenDraw = isOpen;
    }
}
