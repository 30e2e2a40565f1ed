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
    /// 进入 3D 的初始状态：显示 3D 相机
    /// </summary>
    public static void Go3DSetDefault(bool isRelationRoom)
    {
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
            if (ShareMethods.getWallObjectByGUID(wall.gUID) != null)
                continue;
            GameObject wallObj = new GameObject(wall.gUID);
            wallObj.transform.SetParent(GlobalObject.wallParent.transform, false);
            GameObject box = new GameObject(wall.gUID + "_Wall");
            box.transform.SetParent(wallObj.transform, false);
            box.AddComponent<MeshRenderer>().material = new Material(GlobalObject.defWallMat);
            box.AddComponent<BoxCollider>();
            CHouse3D.all3DWallParent.Add(wallObj);
            SetWallTransform(wallObj, wall);
        }
    }

    /// <summary>
    /// 墙节点位于墙中点、沿墙方向旋转；墙体为长 x 层高 x 墙厚的盒子
    /// </summary>
    public static void SetWallTransform(GameObject wallObj, RoomWallDto wall)
    {
        RoomPointDto begin, end;
        ShareMethods.GetWallBeginAndEndPoint(wall, out begin, out end);
        float height = ShareMethods.currentProgramData.houseHeight / ShareMethods.exceptNum;
        float length = Vector2.Distance(begin.MyV2(), end.MyV2()) / ShareMethods.exceptNum;
        wallObj.transform.localPosition = new Vector3((float)(begin.x + end.x) / 2 / ShareMethods.exceptNum, 0, (float)(begin.y + end.y) / 2 / ShareMethods.exceptNum);
        wallObj.transform.localEulerAngles = new Vector3(0, -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(begin.MyV2(), end.MyV2()), 0);
        Transform box = wallObj.transform.Find(wall.gUID + "_Wall");
        box.localPosition = new Vector3(0, height / 2, 0);
        box.localScale = new Vector3(length, height, wallThickness / ShareMethods.exceptNum);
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
            if (obj != null && product != null)
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, product.marginFloor / ShareMethods.exceptNum, obj.transform.localPosition.z);
        }
    }
}
