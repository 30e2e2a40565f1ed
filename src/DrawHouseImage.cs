/*
 * A singleton that turns a room's wall GUIDs into wall data, dropping GUIDs that do not resolve
 * and, unless isContainDelete is set, walls with DeleteStatus 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 户型绘制
/// </summary>
public class DrawHouseImage : MonoBehaviour
{
    public static DrawHouseImage current;

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// 房间的未删除墙体
    /// </summary>
    public List<RoomWallDto> GetInRoomWall(RoomDto room, bool isContainDelete)
    {
        return room.WallGUIDList.Select(ShareMethods.GetWallDataByGUID).Where(wall => wall != null && (isContainDelete || wall.DeleteStatus != 1)).ToList();
    }
}
