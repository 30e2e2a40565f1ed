/*
 * Builds the default lights of a room: a sun outside its largest window, one light per ceiling
 * fixture, one per feature-wall product, and ceiling lights at positions chosen by callers. Each
 * builder fills a LightDto, appends it to roomDto.addLightList and then calls saveDefJsonStr. The
 * static allWallDic and allPointDic, keyed by GUID, must be filled before any of these run,
 * because walls and points are read through the indexer and a missing key throws. Coordinates and
 * sizes travel as underscore-joined strings: they are split and parsed on the way in and joined on
 * the way out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 默认灯光（CV）：墙与点的缓存，太阳、灯具、墙面产品与天花灯光
/// </summary>
public partial class RenderLight
{
    /// <summary>
    /// 造型墙的分类
    /// </summary>
    public static List<string> zaoXingQiangCategorys = new List<string>();

    public static Dictionary<string, RoomWallDto> allWallDic;
    public static Dictionary<string, RoomPointDto> allPointDic;

    /// <summary>
    /// 房间在该墙前的进深：房间各点到墙所在直线的最大距离
    /// </summary>
    static float getWinDepth(RoomDto roomDto, RoomWallDto wall)
    {
        // The distance is the cross product of the wall vector and each point's offset, divided by
        // the wall length. Example: a wall from (0,0) to (4000,0) and a room point at (1000,3000)
        // give |4000·3000 − 0| / 4000 = 3000. The begin and end points must differ, or the length
        // is zero.
        Vector2 a = allPointDic[wall.BeginPointGUID].MyV2(), b = allPointDic[wall.EndPointGUID].MyV2();
        float length = Vector2.Distance(a, b);
        float depth = 0;
        foreach (Vector2 p in ShareMethods.ReturnRoomPointDto(roomDto.PointGUIDList))
            depth = Math.Max(depth, Math.Abs((b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x)) / length);
        return depth;
    }

    /// <summary>
    /// 墙外一侧（[0]）与房间一侧（[1]）距墙上 point 为 distance 的点
    /// </summary>
    static Vector2[] outAndInPoints(RoomDto roomDto, RoomWallDto wall, Vector2 point, float distance)
    {
        // The midpoint of line[0] and line[1] is tested with the X or Y ray against the room's
        // walls. A hit puts line[1] on the room side, so it is returned second; otherwise it is
        // returned first.
        Vector2[] line = DrawRoomScript.drawRoomScript.shareMathD.GetPerpendicularPoints(allPointDic[wall.BeginPointGUID].MyV2(), point, distance);
        Vector2 center = DrawRoomScript.drawRoomScript.shareMathD.GetCenterPoint(line[0], line[1]);
        if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, center, allPointDic, allWallDic) || ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, center, allPointDic, allWallDic))
            return new[] { line[2], line[1] };
        return new[] { line[1], line[2] };
    }

    /// <summary>
    /// 太阳：从最大的窗外 3 米、窗顶高处照进房间
    /// </summary>
    static void createSun_CV(RoomDto roomDto, RoomWallWindowDto maxWindow, RenderLightPackage lightPackage, float E)
    {
        // With no window the room gets no sun.
        if (maxWindow == null) return;
        RoomWallDto wall = allWallDic[maxWindow.wallGUID];
        // The window's anchor lies distanceFromStart along the wall from its begin point.
        Vector2 point = DrawRoomScript.drawRoomScript.shareMathD.GetPointByMarginSegmentBeginPointTo2D(allPointDic[wall.BeginPointGUID].MyV2(), allPointDic[wall.EndPointGUID].MyV2(), (float)maxWindow.distanceFromStart);
        // Index 0 is the outer point, 3000 from the wall.
        Vector2 sun = outAndInPoints(roomDto, wall, point, 3000)[0];
        LightDto lightDto = new LightDto();
        lightDto.productGUID = maxWindow.gUID;
        lightDto.isSun = true;
        lightDto.color = "255_244_229";
        lightDto.coordinate = sun.x + "_" + sun.y;
        // The angle is the negated angle of the line from the sun to the window point.
        lightDto.angle = -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(sun, point);
        // Height is the scaled marginFloor plus the third realSize part plus 3000, so marginFloor
        // 900 at Scale 1 with realSize "1500_200_1500" gives 900 + 1500 + 3000 = 5400.
        lightDto.marginFloor = maxWindow.marginFloor * ShareMethods.currentProgramData.Scale + float.Parse(maxWindow.realSize.Split('_')[2]) + 3000;
        lightDto.brightness = E;
        roomDto.addLightList.Add(lightDto);
        lightDto.saveDefJsonStr();
    }

    /// <summary>
    /// 灯具（吊灯、吸顶灯）：每件一盏，在灯具的位置与高度
    /// </summary>
    static void createProLight_CV(RoomDto roomDto, RenderLightPackage lightPackage, float E)
    {
        foreach (RoomProductDto pro in ShareMethods.currentProgramData.RoomProductDtoList.Where(p => p != null && p.DeleteStatus != 1 && p.RoomDtoGuid == roomDto.gUID))
        {
            Products product = CSencesController.Instance.fnGetProducts(pro.productID);
            // Only products known to fnGetProducts whose proSort is defaultDiaoDengID or
            // defaultXiDingDengID get a light.
            if (product == null || (product.proSort != ProduceSortList.defaultDiaoDengID && product.proSort != ProduceSortList.defaultXiDingDengID))
                continue;
            string[] size = pro.tempRealSize.Split('_');
            LightDto lightDto = new LightDto();
            lightDto.productGUID = pro.gUID;
            lightDto.color = "255_240_220";
            lightDto.size = size[0] + "_" + size[1];
            lightDto.coordinate = pro.tempCoordinate;
            lightDto.angle = pro.angle;
            lightDto.marginFloor = pro.marginFloor;
            // Fixtures get ten times the room illuminance, so E 0.6 gives 6.
            lightDto.brightness = E * 10;
            roomDto.addLightList.Add(lightDto);
            lightDto.saveDefJsonStr();
        }
    }

    /// <summary>
    /// 墙面产品（造型墙）：离墙 distance 处一盏朝墙的灯，在产品半高处
    /// </summary>
    static void createWallProductLight_CV(RoomDto roomDto, int distance)
    {
        // categoryID is compared as text because zaoXingQiangCategorys holds strings; products
        // with no wall GUID, or whose wall is not in allWallDic, are skipped.
        foreach (RoomProductDto pro in ShareMethods.currentProgramData.RoomProductDtoList.Where(p => p != null && p.DeleteStatus != 1 && p.RoomDtoGuid == roomDto.gUID
            && zaoXingQiangCategorys.Contains(p.categoryID.ToString()) && !string.IsNullOrEmpty(p.wallGUID) && allWallDic.ContainsKey(p.wallGUID)))
        {
            RoomWallDto wall = allWallDic[pro.wallGUID];
            string[] xy = pro.tempCoordinate.Split('_');
            string[] size = pro.tempRealSize.Split('_');
            Vector2 point = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
            // Index 1 is the room-side point, at distance from the product's position on its wall.
            Vector2 pos = outAndInPoints(roomDto, wall, point, distance)[1];
            LightDto lightDto = new LightDto();
            lightDto.productGUID = pro.gUID;
            lightDto.color = "255_255_255";
            // The size uses the first and third parts of tempRealSize.
            lightDto.size = size[0] + "_" + size[2];
            lightDto.coordinate = pos.x + "_" + pos.y;
            lightDto.angle = -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(pos, point);
            // The light sits at half the product height above its marginFloor, so marginFloor 0
            // with height 2400 gives 1200.
            lightDto.marginFloor = pro.marginFloor + float.Parse(size[2]) / 2;
            lightDto.brightness = 1;
            roomDto.addLightList.Add(lightDto);
            lightDto.saveDefJsonStr();
        }
    }

    /// <summary>
    /// 房间的照度 E：按房间的曝光值（1 为 0.6）
    /// </summary>
    static void SetE_Real(RoomDto roomDto, float roomArea, Dictionary<string, RoomProductDto> allRoomProDic, ref float E)
    {
        // Only ExposureControlValue is read, so an exposure of 1.5 gives 0.9.
        E = 0.6f * roomDto.ExposureControlValue;
    }

    /// <summary>
    /// 区域分到的亮度：窗系数 × 区域占房间面积的比例，限定在 0.3 到 10
    /// </summary>
    static float SetBrightness(float roomWindowPer, float cellArea, float roomArea, RenderLightPackage lightPackage)
    {
        // Example: roomWindowPer 2, a cell of 5 and a room of 20 give 0.5; a result of 0.1 becomes
        // 0.3 and 25 becomes 10. roomArea must be nonzero.
        return Mathf.Clamp(roomWindowPer * cellArea / roomArea, 0.3f, 10);
    }

    /// <summary>
    /// 一盏天花灯：在房间内时加入房间灯光并返回，在房间外返回 null
    /// </summary>
    static LightDto createCeilLightDto_CV(RoomDto roomDto, Vector2 pos, float lightWidth, float lightLength, float brightness, double roomAreaNoSize, float marginFloor, float rotY, List<Vector2> orderDots,
        Dictionary<string, RoomProductDto> allRoomProDic, Dictionary<string, GameObject> diaoDingGObjDic)
    {
        // Only the X-direction ray decides whether pos is inside; a position outside adds nothing.
        if (!ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, pos, allPointDic, allWallDic))
            return null;
        LightDto lightDto = new LightDto();
        lightDto.color = "255_255_255";
        // Width and length are each multiplied by ShareMethods.exceptNum before being joined.
        lightDto.size = lightWidth * ShareMethods.exceptNum + "_" + lightLength * ShareMethods.exceptNum;
        lightDto.coordinate = pos.x + "_" + pos.y;
        lightDto.angle = rotY;
        lightDto.marginFloor = marginFloor;
        lightDto.brightness = brightness;
        roomDto.addLightList.Add(lightDto);
        lightDto.saveDefJsonStr();
        return lightDto;
    }
}
