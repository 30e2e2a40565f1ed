/*
 * Carries out the steps of showing the plan in 3D. It sets the 3D flag and camera, builds one
 * GameObject per wall under GlobalObject.wallParent, creates floor borders per room and lifts
 * decorations to their floor height. Plan values are in millimetres, and dividing by
 * ShareMethods.exceptNum converts them to scene units.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 进入 3D 的各步骤
/// </summary>
public static class Go3DScript
{
    /// <summary>
    /// 墙厚（毫米）
    /// </summary>
    public const float wallThickness = 240;

    /// <summary>
    /// 进入 3D 的初始状态：处于 3D 视图，显示 3D 相机
    /// </summary>
    public static void Go3DSetDefault(bool isRelationRoom)
    {
        ShareMethods.is3D = true;
        // When a relation room is being built, the camera's active state is left unchanged.
        if (!isRelationRoom)
            GlobalObject.camera3D.SetActive(true);
    }

    /// <summary>
    /// 创建墙：两点之间的墙体，层高与墙厚，以墙 GUID 命名
    /// </summary>
    public static void Go3DCreateWall(List<RoomWallDto> walls)
    {
        foreach (RoomWallDto wall in walls)
        {
            // Walls that already have an object are skipped, so calling this again adds only the
            // new walls.
            if (ShareMethods.getWallObjectByGUID(wall.gUID) != null)
                continue;
            GameObject wallObj = new GameObject(wall.gUID);
            wallObj.transform.SetParent(GlobalObject.wallParent.transform, false);
            CHouse3D.all3DWallParent.Add(wallObj);
            SetWallTransform(wallObj, wall);
        }
    }

    /// <summary>
    /// 墙节点位于墙中点、沿墙方向旋转；墙体按其门窗洞重建（CHouse3D.CreateWinAndDoorWallMesh）
    /// </summary>
    public static void SetWallTransform(GameObject wallObj, RoomWallDto wall)
    {
        RoomPointDto begin, end;
        ShareMethods.GetWallBeginAndEndPoint(wall, out begin, out end);
        // Places the node at the wall's midpoint, with plan y becoming scene z. Example: begin
        // (0,0) and end (4000,0) give x = 2000 / exceptNum and z = 0.
        wallObj.transform.localPosition = new Vector3((float)(begin.x + end.x) / 2 / ShareMethods.exceptNum, 0, (float)(begin.y + end.y) / 2 / ShareMethods.exceptNum);
        // The Y rotation is the negated line angle from begin to end, which turns the node to run
        // along the wall before its mesh is rebuilt.
        wallObj.transform.localEulerAngles = new Vector3(0, -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(begin.MyV2(), end.MyV2()), 0);
        CHouse3D.cHouse3D.CreateWinAndDoorWallMesh(wall);
    }

    /// <summary>
    /// 创建房间的波打线
    /// </summary>
    public static void Go3DCreateBoDaXian(List<RoomDto> rooms)
    {
        foreach (RoomDto room in rooms)
            DrawRoomScript.drawRoomScript.createCurrentRoomBoDaXian(room, true, true);
    }

    /// <summary>
    /// 饰品放到其离地高度
    /// </summary>
    public static void Go3DSetShiPinHeight()
    {
        foreach (string guid in ShareMethods.shareMethods.willDownloadedShiPin.Keys)
        {
            GameObject obj = ShareMethods.GetProduct3DGObj(guid);
            RoomProductDto product = ShareMethods.GetProductDataByGUID(guid);
            // Only the height changes, taken as marginFloor / exceptNum; x and z keep their
            // values. Keys with no scene object or no product data are skipped.
            if (obj != null && product != null)
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, product.marginFloor / ShareMethods.exceptNum, obj.transform.localPosition.z);
        }
    }
}
