/*
 * Data for one product group. ParentGUID links it to an enclosing group and is empty for a
 * top-level group.
 */
using System.Collections.Generic;

/// <summary>
/// 产品组合：组合坐标 "x_y"、所在房间、上级组合与其中的产品
/// </summary>
public class HouseGroupProduct
{
    public string GUID;
    public string ParentGUID;
    public string coordinate;
    public string RoomDtoGUID;
    public List<string> ProductGUIDList = new List<string>();
    public int DeleteStatus;
}
