/*
 * Creates a placeholder 3D object for a default door, window or hole on its wall, at most once per
 * GUID. The GUIDs already created are kept in hasRender3D, and RemoveHasRender3D drops a GUID so
 * that a later call can create that object again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 默认门窗洞（本地创建，无产品）
/// </summary>
public class AccurateDrawCreateGObj : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last; callers reach the creator through it.
    /// </summary>
    public static AccurateDrawCreateGObj current;

    /// <summary>
    /// 已在 3D 中创建的默认门窗洞 GUID
    /// </summary>
    public List<string> hasRender3D = new List<string>();

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// 在墙上创建默认门、窗或洞
    /// </summary>
    public void create3DDoubleFaceAttachment(RoomWallDoorDto door, RoomWallWindowDto window, RoomWallHoleDto hole)
    {
        // At least one argument must be non-null. A door takes precedence over a window, and a
        // window over a hole; kind 1, 2 or 3 below follows the same order.
        object dto = door ?? (object)window ?? hole;
        string guid = door != null ? door.gUID : window != null ? window.gUID : hole.gUID;
        string wallGUID = door != null ? door.wallGUID : window != null ? window.wallGUID : hole.wallGUID;
        int kind = door != null ? 1 : window != null ? 2 : 3;
        GameObject wallObj = ShareMethods.getWallObjectByGUID(wallGUID);
        // Returning when the GUID is already recorded keeps repeated calls from stacking duplicate
        // objects on the wall.
        if (wallObj == null || hasRender3D.Contains(guid))
            return;
        RoomPointDto begin, end;
        ShareMethods.GetWallBeginAndEndPoint(ShareMethods.GetWallDataByGUID(wallGUID), out begin, out end);
        GameObject obj = new GameObject(guid + "_Gaia");
        obj.transform.SetParent(wallObj.transform, false);
        obj.AddComponent<MeshRenderer>();
        Create3DDoorWinHoleGobj.Set3DDoorWinHoleTransform(obj, dto, kind, begin, end, null);
        // The GUID is recorded only after creation, so a call that was skipped because the wall
        // was missing can still create the object later.
        hasRender3D.Add(guid);
    }

    public void RemoveHasRender3D(string guid)
    {
        hasRender3D.Remove(guid);
    }
}
