/*
 * Builds the default set of lights for one room from the current program data: a light on each
 * window, a grid of ceiling lights, then sun, product and wall-product lights. setDefaultByCV must
 * run first, because it refills the shared static allWallDic and allPointDic that the window and
 * ceiling passes read. The ceiling pass cuts the room's corner coordinates into a grid of cells.
 * It lights every cell no wall crosses, lights a quarter of any cell cut by a diagonal wall, and
 * merges neighbouring lit cells into larger rectangles. New LightDto objects are appended to
 * roomDto.addLightList, which is emptied at the start of each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DestMath;
using System.Linq;

public partial class RenderLight : MonoBehaviour
{
    #region 创建灯光 CV

    /// <summary>
    /// Rebuilds the lookup tables, measures the room's windows, picks the window-light brightness,
    /// then runs the five creation stages in a fixed order. A null room returns before anything is
    /// touched. Otherwise addLightList is created or cleared first, so each run starts from an
    /// empty list.
    /// </summary>
    public static void setDefaultByCV(RoomDto roomDto, RenderLightPackage lightPackage)
    {
        if (roomDto == null) return;
        if (roomDto.addLightList == null)
            roomDto.addLightList = new List<LightDto>();
        else
            roomDto.addLightList.Clear();



        // Area of the room outline, divided by exceptNum twice because it is a square measure. It
        // is used only in the window-to-room test that sets lightFixNum.
        double polygonArea = DrawRoomScript.drawRoomScript.shareMathD.PolygonAreas(ShareMethods.ReturnRoomPointDto(roomDto.PointGUIDList).ToArray());
        double roomArea = polygonArea / ShareMethods.exceptNum / ShareMethods.exceptNum;


        // The category list is filled only when it already exists and is empty. A null list is not
        // created here, and a list that already holds entries is reused.
        if (CSencesController.Instance != null
            && zaoXingQiangCategorys != null && zaoXingQiangCategorys.Count == 0)
        {
            CSencesController.Instance.fnZaoXingQiangCategory(out zaoXingQiangCategorys);
        }

        // allWallDic and allPointDic are static and shared with createWindowLight_CV and
        // createCeilLight_CV, so they are rebuilt from currentProgramData on every call before any
        // stage reads them. Null entries are skipped, and with duplicate GUIDs the first entry
        // wins.
        if (allWallDic == null)
        {
            allWallDic = new Dictionary<string, RoomWallDto>();
        }
        allWallDic.Clear();
        if (allPointDic == null)
        {
            allPointDic = new Dictionary<string, RoomPointDto>();
        }
        allPointDic.Clear();

        foreach (RoomWallDto roomWallDto in ShareMethods.currentProgramData.WallList)
        {
            if (roomWallDto != null && !allWallDic.ContainsKey(roomWallDto.gUID))
            {
                allWallDic.Add(roomWallDto.gUID, roomWallDto);
            }
        }
        foreach (RoomPointDto roomPointDto in ShareMethods.currentProgramData.PointList)
        {
            if (roomPointDto != null && !allPointDic.ContainsKey(roomPointDto.gUID))
            {
                allPointDic.Add(roomPointDto.gUID, roomPointDto);
            }
        }

        // Products with DeleteStatus 1 are left out. Each remaining product gets
        // setTempSizeAndCoordinate here, before any stage uses it. Products of category 7333 that
        // have a 3D object also go into diaoDingGObjDic, which the ceiling stage receives; the
        // allRoomProDic check keeps that Add from meeting a duplicate key.
        Dictionary<string,GameObject> diaoDingGObjDic = new Dictionary<string, GameObject>();
        Dictionary<string, RoomProductDto> allRoomProDic = new Dictionary<string, RoomProductDto>();
        foreach (RoomProductDto roomProductDto in ShareMethods.currentProgramData.RoomProductDtoList)
        {
            if (roomProductDto != null && roomProductDto.DeleteStatus != 1 && !allRoomProDic.ContainsKey(roomProductDto.gUID))
            {
                allRoomProDic.Add(roomProductDto.gUID, roomProductDto);

                roomProductDto.setTempSizeAndCoordinate();

                if (roomProductDto.categoryID == 7333)
                {
                    GameObject diaoDingGObj = ShareMethods.GetProduct3DGObj(roomProductDto.gUID);
                    if (diaoDingGObj != null)
                    {
                        diaoDingGObjDic.Add(roomProductDto.gUID, diaoDingGObj);
                    }
                }
            }
        }


        // maxWindowDto is the window handed to the sun stage. maxWidth holds the largest width ×
        // height seen so far, and maxDepth holds the getWinDepth value of that window's wall.
        RoomWallWindowDto maxWindowDto = null;
        float maxWidth = 0;
        float maxDepth = 0;

        // areaSum adds every valid window's area after dividing each side by exceptNum and by the
        // program Scale.
        float areaSum = 0;

        // Unlike createWindowLight_CV, this scan does not check the wall's mesh room GUIDs, so
        // windows on every wall of the room count toward areaSum and toward the sun window.
        foreach (string items in roomDto.WallGUIDList)
        {
            RoomWallDto wallCode = null;
            if (allWallDic.ContainsKey(items))
            {
                wallCode = allWallDic[items];
            }
            if (wallCode != null && wallCode.DeleteStatus != 1)
            {
                RoomPointDto beginCode = null;
                if (allPointDic.ContainsKey(wallCode.BeginPointGUID))
                {
                    beginCode = allPointDic[wallCode.BeginPointGUID];
                }
                RoomPointDto endCode = null;
                if (allPointDic.ContainsKey(wallCode.EndPointGUID))
                {
                    endCode = allPointDic[wallCode.EndPointGUID];
                }
                // Walls with a missing begin or end point, or with no windows, add nothing here.
                if (beginCode != null && endCode != null && wallCode.WallWindowList != null && wallCode.WallWindowList.Count > 0)
                {
                    foreach (RoomWallWindowDto windowDto in wallCode.WallWindowList)
                    {
                        if (windowDto != null && windowDto.DeleteStatus != 1)
                        {
                            float area_ = 0;

                            // realSize is split on '_' and must give exactly three numbers. Part 0
                            // is used as width and part 2 as height; a window with any other shape
                            // or an unparseable part is skipped entirely.
                            string[] realSizeArr = windowDto.realSize.Split('_');
                            float windowWidth = 0;
                            float windowHeight = 0;
                            if (realSizeArr.Length == 3 && float.TryParse(realSizeArr[0], out windowWidth) && float.TryParse(realSizeArr[2], out windowHeight))
                            {
                                areaSum += windowWidth / ShareMethods.exceptNum / ShareMethods.currentProgramData.Scale * (windowHeight / ShareMethods.exceptNum / ShareMethods.currentProgramData.Scale);
                                area_ = windowWidth * windowHeight;

                                float wDepth = getWinDepth(roomDto, wallCode);

                                // Example: windows of 1200×1500 and 1500×1200 both give 1800000.
                                // The later one replaces the earlier only if its wall's depth is
                                // larger, so on equal depth the first one seen is kept.
                                if (area_ > maxWidth)
                                {
                                    maxWidth = area_;
                                    maxWindowDto = windowDto;
                                    maxDepth = wDepth;
                                }
                                else if (area_ == maxWidth)
                                {
                                    if (maxDepth < wDepth)
                                    {
                                        maxWidth = area_;
                                        maxWindowDto = windowDto;
                                        maxDepth = wDepth;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        // Window-light brightness. The Real package always keeps 4. Other packages drop to 2 when
        // the windows cover more than half the room: areaSum 3 with roomArea 5 gives 6 > 5, so 2.
        // An areaSum of 0 keeps 4.
        float lightFixNum = 4;
        if (lightPackage != RenderLightPackage.Real)
        {
            if(areaSum > 0 && areaSum * 2 > roomArea)
            {
                lightFixNum = 2;
            }
            else
            {
                lightFixNum = 4;
            }
        }

        // Each stage has its own try/catch with an empty handler. An exception in one stage is
        // discarded, and the later stages still run with the defaults: totalWinArea stays 0 and E
        // stays 0.6 if their stage throws. Lights added before a throw stay in addLightList.
        float totalWinArea = 0;
        try
        {
            totalWinArea = createWindowLight_CV(roomDto, lightPackage, lightFixNum);
        }
        catch (System.Exception) { }
        float E = 0.6f;
        try
        {
            // ExposureControlValue is reset to 1 before the ceiling stage. The E that stage
            // returns, possibly changed by SetE_Real, feeds the sun and product stages.
            roomDto.ExposureControlValue = 1;
            E = createCeilLight_CV(roomDto, lightPackage, totalWinArea,allRoomProDic,diaoDingGObjDic);
        }
        catch (System.Exception) { }
        try
        {
            createSun_CV(roomDto, maxWindowDto, lightPackage, E);
        }
        catch (System.Exception) { }
        try
        {
            createProLight_CV(roomDto, lightPackage, E);
        }
        catch (System.Exception) { }
        try
        {
            createWallProductLight_CV(roomDto, 1000);
        }
        catch (Exception)
        {
        }
        // Only the local product table is cleared. The static wall and point tables keep their
        // contents until the next call.
        allRoomProDic.Clear();
    }


    #region 窗户 CV 
    /// <summary>
    /// Adds one light per valid window on the room's walls and returns the summed window area. Each
    /// window counts width/1000 × height/1000, so 1200×1500 gives 1.8. lightFixNum becomes every
    /// window light's brightness. If no window qualifies it returns 0, which makes the ceiling
    /// stage pick 16 instead of 14 for roomWindowPer.
    /// </summary>
    private static float createWindowLight_CV(RoomDto roomDto, RenderLightPackage lightPackage, float lightFixNum = 1)
    {
        float winArea = 0;
        foreach (string items in roomDto.WallGUIDList)
        {
            RoomWallDto wallCode = null;
            if (allWallDic.ContainsKey(items))
            {
                wallCode = allWallDic[items];
            }
            if (wallCode != null && wallCode.DeleteStatus != 1)
            {
                RoomPointDto beginCode = null;
                if (allPointDic.ContainsKey(wallCode.BeginPointGUID))
                {
                    beginCode = allPointDic[wallCode.BeginPointGUID];
                }
                RoomPointDto endCode = null;
                if (allPointDic.ContainsKey(wallCode.EndPointGUID))
                {
                    endCode = allPointDic[wallCode.EndPointGUID];
                }
                if (beginCode != null && endCode != null)
                {
                    // Only walls with an empty WallmeshARoomGuid or an empty WallmeshBRoomGuid are
                    // used. A wall with both GUIDs set gets no window light.
                    if (string.IsNullOrEmpty(wallCode.WallmeshARoomGuid) || string.IsNullOrEmpty(wallCode.WallmeshBRoomGuid))
                    {
                        if (wallCode.WallWindowList != null && wallCode.WallWindowList.Count > 0)
                        {
                            foreach (RoomWallWindowDto windowDto in wallCode.WallWindowList)
                            {
                                if (windowDto != null && windowDto.DeleteStatus != 1)
                                {
                                    string[] realSizeArr = windowDto.realSize.Split('_');
                                    // As in the earlier scan, a window whose size is not three
                                    // numbers is left out.
                                    float width, width2, height;
                                    if (realSizeArr.Length != 3 || !float.TryParse(realSizeArr[0], out width) || !float.TryParse(realSizeArr[1], out width2) || !float.TryParse(realSizeArr[2], out height))
                                        continue;
                                    // pointV2 lies distanceFromStart along the wall from its begin
                                    // point. widthPoint is a tenth of the middle size part, with a
                                    // floor of 10: 240 gives 24, and 80 gives 10.
                                    Vector2 pointV2 = DrawRoomScript.drawRoomScript.shareMathD.GetPointByMarginSegmentBeginPointTo2D(beginCode.MyV2(), endCode.MyV2(), (float)windowDto.distanceFromStart);
                                    float widthPoint = width2 / 10;
                                    if (width2 < 10)
                                        widthPoint = 10;
                                    // Entries 1 and 2 of the returned array are the two candidate
                                    // positions for the light; entry 0 only takes part in the
                                    // inside test below.
                                    Vector2[] perpendicularPoints = DrawRoomScript.drawRoomScript.shareMathD.GetPerpendicularPoints(beginCode.MyV2(), pointV2, widthPoint);
                                    Vector2 centerVector = Vector2.zero;
                                    Vector2 centerVector2 = Vector2.zero;
                                    // If the midpoint lies inside the room, perpendicularPoints[1] is taken
                                    // as the inner side. The light is then pushed from the other
                                    // side toward it.
                                    if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, DrawRoomScript.drawRoomScript.shareMathD.GetCenterPoint(perpendicularPoints[0], perpendicularPoints[1]), allPointDic, allWallDic) ||
                                        ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, DrawRoomScript.drawRoomScript.shareMathD.GetCenterPoint(perpendicularPoints[0], perpendicularPoints[1]), allPointDic, allWallDic))
                                    {
                                        centerVector = perpendicularPoints[1];
                                        centerVector2 = perpendicularPoints[2];
                                    }
                                    else
                                    {
                                        centerVector = perpendicularPoints[2];
                                        centerVector2 = perpendicularPoints[1];
                                    }
                                    // The base light comes from createDefaultWindowLight(60). Each
                                    // window then gets its own GUID link, a fixed colour string,
                                    // and its size as "width_height" from parts 0 and 2 of
                                    // realSize.
                                    LightDto lightDto = ShareMethods.createDefaultWindowLight(60);
                                    lightDto.productGUID = windowDto.gUID;
                                    lightDto.color = "211_227_255";
                                    // The angle is the negated angle of the wall line, turned a
                                    // further 180 when this room is the wall's A side. Lights on
                                    // the A side and the B side therefore differ by half a turn.
                                    if (!string.IsNullOrEmpty(wallCode.WallmeshARoomGuid) && wallCode.WallmeshARoomGuid == roomDto.gUID)
                                    {
                                        lightDto.angle = -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(beginCode.MyV2(), endCode.MyV2()) + 180;
                                    }
                                    else
                                    {
                                        lightDto.angle = -DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(beginCode.MyV2(), endCode.MyV2());
                                    }
                                    lightDto.size = width.ToString() + "_" + height.ToString();
                                    // The light moves from the outer point toward the inner one
                                    // by sin(60°) times a tenth of the height.
                                    float inwardOffset = Mathf.Sin(60 * Mathf.Deg2Rad) * height / 10;
                                    // MoveTowards does not overshoot: if the two candidate points
                                    // are closer than inwardOffset, the light lands on the inner
                                    // point. Example: a height of 1500 gives 0.866 × 150 ≈ 129.9
                                    // units of offset.
                                    centerVector2 = Vector3.MoveTowards(centerVector2, centerVector, inwardOffset);
                                    lightDto.coordinate = centerVector2.x.ToString() + "_" + centerVector2.y.ToString();
                                    // Places the light at the window's mid-height: the window's
                                    // floor margin scaled by Scale, plus half the height.
                                    lightDto.marginFloor = windowDto.marginFloor * ShareMethods.currentProgramData.Scale + height / 2;
                                    // wArea is summed into the return value only; the light's own
                                    // brightness stays lightFixNum.
                                    float wArea = width / 1000 * (height / 1000);
                                    lightDto.brightness = lightFixNum;


                                    lightDto.openAffectReflections = true;

                                    lightDto.isWindowsLight = true;

                                    roomDto.addLightList.Add(lightDto);
                                    // saveDefJsonStr is called after every field of the light has
                                    // been set and the light is in the room's list.
                                    lightDto.saveDefJsonStr();
                                    winArea += wArea;
                                }
                            }
                        }
                    }
                }
            }
        }
        return winArea;
    }
    #endregion

    #region 天花 CV 
    /// <summary>
    /// Places the ceiling lights and returns the illuminance factor E that later stages use. It
    /// takes the room's points and walls from clearInRoomPointAndWall and drops points where two
    /// walls continue in a straight line. Distinct X and Y coordinates then become grid cuts, wall
    /// ends are snapped onto those cuts, and each grid cell is lit before neighbouring lit cells
    /// are merged. WinArea only chooses roomWindowPer.
    /// </summary>
    private static float createCeilLight_CV(RoomDto roomDto, RenderLightPackage lightPackage, float WinArea,Dictionary<string,RoomProductDto> allRoomProDic,Dictionary<string,GameObject> diaoDingGObjDic)
    {
        // Room height times 1000; it is handed to every ceiling light as marginFloor.
        float height_ = ShareMethods.returnRoomHeight(roomDto) * 1000;


        List<string> Points;
        List<string> Walls;
        ShareMethods.shareMethods.clearInRoomPointAndWall(roomDto, out Points, out Walls);

        List<RoomWallDto> roomWallDtoList = new List<RoomWallDto>();


        // Wall GUIDs missing from allWallDic are skipped. Each kept wall must have both of its
        // points in allPointDic, because the indexer below throws otherwise and the caller's catch
        // then ends the stage.
        foreach (string guid in Walls)
        {
            if (allWallDic.ContainsKey(guid))
            {
                RoomWallDto wallDto = allWallDic[guid];
                roomWallDtoList.Add(wallDto);
            }
        }

        float epsilonf = 0.001f;
        // Vector2Equal compares with a 0.001 tolerance. The pointToLineMap keys use Vector2's
        // exact equality, so a point finds its segments only when it matches a wall end exactly.
        bool Vector2Equal(Vector2 a, Vector2 b)
        {
            return Mathf.Abs(a.x - b.x) < epsilonf && Mathf.Abs(a.y - b.y) < epsilonf;
        }


        // Each wall becomes a two-point segment. pointToLineMap lists the segments touching each
        // end point, so a point's neighbours can be found without scanning every wall.
        var lines = new Vector2[roomWallDtoList.Count][];
        var pointToLineMap = new Dictionary<Vector2, List<Vector2[]>>();

        for (int i = 0; i < roomWallDtoList.Count; i++)
        {
            var wall = roomWallDtoList[i];
            Vector2 a = allPointDic[wall.BeginPointGUID].MyV2();
            Vector2 b = allPointDic[wall.EndPointGUID].MyV2();

            var currentLine = new Vector2[] { a, b };
            lines[i] = currentLine;

            if (!pointToLineMap.ContainsKey(a))
                pointToLineMap[a] = new List<Vector2[]>();

            pointToLineMap[a].Add(currentLine);
            if (!pointToLineMap.ContainsKey(b))
                pointToLineMap[b] = new List<Vector2[]>();

            pointToLineMap[b].Add(currentLine);
        }

        // orderDots keeps the room's corner points in the order of Points. A point is kept if it
        // touches no segment, if it is not both the start of one segment and the end of another,
        // or if its neighbours P and Q make a real bend (not collinear, and Angle above 1).
        // Otherwise the point is dropped and its segments are replaced by one P–Q segment, so a
        // straight wall split in two counts as one wall.
        var orderDots = new List<Vector2>();
        var linesList = new HashSet<Vector2[]>(lines);
        foreach (var pointGUID in Points)
        {
            if (!allPointDic.TryGetValue(pointGUID, out RoomPointDto pointDto))
                continue;

            Vector2 pointV3 = pointDto.MyV2();
            // 获取与当前点相连的所有线
            if (!pointToLineMap.TryGetValue(pointV3, out var connectedLines) || connectedLines.Count == 0)
            {
                orderDots.Add(pointV3); // 没有连接任何线
                continue;
            }


            // ToList takes a copy, because the removal loop below edits pointToLineMap[pointV3]
            // while it walks these segments.
            var relatedLines = connectedLines.ToList();

            // 找出 line1 和 line2
            Vector2? connectedPoint1 = null;
            Vector2? connectedPoint2 = null;

            // connectedPoint2 is the far end of a segment that starts at the point, and
            // connectedPoint1 is the start of a segment that ends there. Later matches overwrite
            // earlier ones until both are set.
            foreach (var l in relatedLines)
            {
                if (Vector2Equal(l[0], pointV3))
                    connectedPoint2 = l[1];
                else if (Vector2Equal(l[1], pointV3))
                    connectedPoint1 = l[0];

                // 如果两个点都找到，提前结束
                if (connectedPoint1.HasValue && connectedPoint2.HasValue)
                    break;
            }

            if (!connectedPoint1.HasValue || !connectedPoint2.HasValue)
            {
                orderDots.Add(pointV3); // 没有找到有效点对
                continue;
            }

            // 如果三点共线，则跳过该点
            Vector2 P = connectedPoint1.Value;
            Vector2 Q = connectedPoint2.Value;
            if (!DrawRoomScript.drawRoomScript.shareMathD.ThreePointInLine(P, Q, pointV3) &&
                DrawRoomScript.drawRoomScript.shareMathD.Angle(P, Q, pointV3) > 1)
            {
                orderDots.Add(pointV3); // 三点不共线，保留该点
                continue;
            }

            // 移除旧线段
            foreach (var l in relatedLines)
            {
                // Each of the point's segments is removed from the set and from the lists of both
                // its end points.
                linesList.Remove(l);
                pointToLineMap[l[0]].Remove(l);
                pointToLineMap[l[1]].Remove(l);
            }

            // 添加新线段 P-Q，不经过 pointV3
            var newLine = new Vector2[] { P, Q };
            linesList.Add(newLine);

            if (!pointToLineMap.ContainsKey(P))
                pointToLineMap[P] = new List<Vector2[]>();
            pointToLineMap[P].Add(newLine);

            if (!pointToLineMap.ContainsKey(Q))
                pointToLineMap[Q] = new List<Vector2[]>();
            pointToLineMap[Q].Add(newLine);
        }
        // lines is rebuilt from the HashSet, so its order follows the set's enumeration rather
        // than the original wall order.
        lines = linesList.ToArray();

        var cutOrderDots = new List<float>();
        var cutOrderDotsY = new List<float>();
        Debug.Log("有这么多点 : " + orderDots.Count);


        // Each cut keeps the first coordinate of a group lying within 1 unit: X values 0, 0.5 and
        // 300 give cuts 0 and 300. Sorting makes neighbouring cuts bound each grid cell.
        foreach (var orderDot in orderDots)
        {
            if (!cutOrderDots.Exists(x => Mathf.Abs(x - orderDot.x) < 1))
                cutOrderDots.Add(orderDot.x);
            if (!cutOrderDotsY.Exists(y => Mathf.Abs(y - orderDot.y) < 1))
                cutOrderDotsY.Add(orderDot.y);
        }


        cutOrderDots.Sort();
        cutOrderDotsY.Sort();

        // 线段端点对齐到切分坐标
        for (int index = 0; index <= lines.Length - 1; index++)
        {
            Vector2 lineBegin = lines[index][0];
            Vector2 lineEnd = lines[index][1];
            foreach (var x in cutOrderDots)
            {
                if (Mathf.Abs(x - lineBegin.x) < 1)
                    lineBegin.x = x;
                if (Mathf.Abs(x - lineEnd.x) < 1)
                    lineEnd.x = x;
            }
            foreach (var y in cutOrderDotsY)
            {
                if (Mathf.Abs(y - lineBegin.y) < 1)
                    lineBegin.y = y;
                if (Mathf.Abs(y - lineEnd.y) < 1)
                    lineEnd.y = y;
            }
            // Snapped ends are written back only when the segment stays longer than 0.5, so a
            // short wall does not collapse to a point. lines holds the same arrays, so the cell
            // tests below see the snapped ends.
            if (Vector2.Distance(lineBegin, lineEnd) > 0.5f)
            {
                lines[index][0] = lineBegin;
                lines[index][1] = lineEnd;
            }
        }


        // dots[i][j] is the grid point (X cut i, Y cut j), and cell (i, j) spans dots[i][j] to
        // dots[i+1][j+1]. Three X cuts and four Y cuts give 2 × 3 cells.
        var dots = new Vector2[cutOrderDots.Count][];
        for (int i = 0; i < dots.Length; i++)
        {
            var ys = new List<Vector2>();
            foreach (var y in cutOrderDotsY)
            {
                ys.Add(new Vector2(cutOrderDots[i], y));
            }
            dots[i] = ys.ToArray();
        }



        // Adding 0.01 keeps RoomArea from being 0 for an empty or degenerate outline, since
        // Setbrightness_CV divides by it.
        float RoomArea = (float)(DrawRoomScript.drawRoomScript.shareMathD.PolygonAreas(orderDots.ToArray()) / ShareMethods.exceptNum / ShareMethods.exceptNum) + 0.01f;

        // roomWindowPer is 16 when the window stage produced no area and 14 otherwise. It reaches
        // SetBrightness only.
        float roomWindowPer = WinArea == 0 ? 16 : 14;

        float E = 0.6f;
        // SetE_Real may change E through ref. The resulting value drives every ceiling brightness
        // below and is also returned.
        SetE_Real(roomDto, RoomArea, allRoomProDic, ref E);

        // regions collects only cells that were lit whole. Cells cut by a diagonal wall light a
        // quarter cell and never take part in merging.
        List<Region> regions = new List<Region>();

        for (int i = 0; i < dots.Length - 1; i++)
        {
            for (int j = 0; j < dots[i].Length - 1; j++)
            {
                Region regionDto = new Region();
                var dot4 = new List<Vector2>();
                var dot4Line = new List<Vector2[]>();
                dot4.Add(dots[i][j]);
                dot4.Add(dots[i][j + 1]);
                dot4.Add(dots[i + 1][j]);
                dot4.Add(dots[i + 1][j + 1]);

                dot4Line.Add(new Vector2[] { dots[i][j], dots[i][j + 1] });
                dot4Line.Add(new Vector2[] { dots[i + 1][j], dots[i + 1][j + 1] });

                dot4Line.Add(new Vector2[] { dots[i][j], dots[i + 1][j] });
                dot4Line.Add(new Vector2[] { dots[i][j + 1], dots[i + 1][j + 1] });

                var dot4LinePoints = new List<Vector2[]>();
                bool noWallCrossesCell = true;
                for (int index = 0; index <= lines.Length - 1; index++)
                {
                    // When both ends of the segment are corners of this cell, an axis-aligned
                    // segment is just a cell edge and is ignored. Any other such segment is a
                    // diagonal across the cell.
                    if (dot4.Contains(lines[index][0]) && dot4.Contains(lines[index][1]))
                    {
                        if (lines[index][0].x == lines[index][1].x || lines[index][0].y == lines[index][1].y)
                            continue;
                        // length_ is half the cell's Y extent and width_ half its X extent. For
                        // the diagonal through dots[i][j], v003 and v004 are the centres of the
                        // low-X/high-Y and high-X/low-Y quarters, which lie on opposite sides of
                        // it. Example: cell (0,0)-(400,200) gives v003 (100,150) and v004
                        // (300,50). The first candidate found inside the room gets lights sized to
                        // one quarter.
                        float length_ = Vector2.Distance(dots[i][j], dots[i][j + 1]) / 2;
                        float width_ = Vector2.Distance(dots[i][j], dots[i + 1][j]) / 2;
                        if (lines[index].Contains(dots[i][j]))
                        {
                            Vector2 v003 = new Vector2(dots[i][j].x + width_ / 2, dots[i][j].y + length_ / 2 + length_);
                            Vector2 v004 = new Vector2(dots[i][j].x + width_ / 2 + width_, dots[i][j].y + length_ / 2);

                            if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, v003, allPointDic, allWallDic) ||
                                ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, v003, allPointDic, allWallDic))
                            {
                                calculationCeilLight_CV(roomDto, v003, length_, width_, SetBrightness(roomWindowPer, length_ * width_ / 10000, RoomArea, lightPackage), E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);
                            }
                            else if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, v004, allPointDic, allWallDic) ||
                                     ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, v004, allPointDic, allWallDic))
                            {
                                calculationCeilLight_CV(roomDto, v004, length_, width_, SetBrightness(roomWindowPer, length_ * width_ / 10000, RoomArea, lightPackage), E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);
                            }
                        }
                        else
                        {
                            // For the other diagonal, v005 and v006 are the centres of the
                            // low-X/low-Y and high-X/high-Y quarters.
                            Vector2 v005 = new Vector2(dots[i][j].x + width_ / 2, dots[i][j].y + length_ / 2);
                            Vector2 v006 = new Vector2(dots[i][j].x + width_ / 2 + width_, dots[i][j].y + length_ / 2 + length_);

                            if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, v005, allPointDic, allWallDic) ||
                                ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, v005, allPointDic, allWallDic))
                            {
                                calculationCeilLight_CV(roomDto, v005, length_, width_, SetBrightness(roomWindowPer, length_ * width_ / 10000, RoomArea, lightPackage), E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);
                            }
                            else if (ShareMethods.GuidelinesRay_X(roomDto.WallGUIDList, v006, allPointDic, allWallDic) ||
                                     ShareMethods.GuidelinesRay_Y(roomDto.WallGUIDList, v006, allPointDic, allWallDic))
                            {
                                calculationCeilLight_CV(roomDto, v006, length_, width_, SetBrightness(roomWindowPer, length_ * width_ / 10000, RoomArea, lightPackage), E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);
                            }

                        }

                        // A diagonal marks the cell as handled and stops the scan of its other
                        // segments, so the cell is neither lit whole nor added to regions.
                        noWallCrossesCell = false;
                        break;
                    }
                    else
                    {

                        // Any other segment is intersected with the cell edges that share none of
                        // its end points. A crossing counts only when GetIntersections reports
                        // exactly one point and that point is not a cell corner.
                        List<Vector2> points = new List<Vector2>();
                        foreach (var dotLine4 in dot4Line)
                        {
                            if (!dotLine4.Contains(lines[index][0]) && !dotLine4.Contains(lines[index][1]))
                            {
                                Vector2 vector2Find = new Vector2();

                                int intersectionCount = DrawRoomScript.drawRoomScript.shareMathD.GetIntersections(dotLine4[0], dotLine4[1],
                                    lines[index][0], lines[index][1], out vector2Find);
                                if (intersectionCount == 1)
                                {
                                    if (!points.Contains(vector2Find))
                                    {
                                        bool isOk = true;
                                        foreach (var item in dot4)
                                        {
                                            // A crossing at one of the cell's corners is
                                            // dropped.
                                            if (item == vector2Find)
                                            {
                                                isOk = false;
                                            }
                                        }
                                        if (isOk)
                                        {
                                            points.Add(vector2Find);
                                        }
                                    }
                                }

                            }
                        }
                        if (points.Count > 0)
                        {
                            dot4LinePoints.Add(points.ToArray());
                        }
                    }

                }
                // A single counted crossing from any segment keeps the whole cell from being lit.
                if (dot4LinePoints.Count > 0)
                {
                    noWallCrossesCell = false;
                }

                if (noWallCrossesCell)
                {

                    // Here length is the Y extent and width the X extent. They are passed in that
                    // order into calculationCeilLight_CV's width and length parameters, with the
                    // light placed at the cell centre.
                    float length = Vector2.Distance(dots[i][j], dots[i][j + 1]);
                    float width = Vector2.Distance(dots[i][j], dots[i + 1][j]);
                    Vector2 centerVector2 = new Vector2(dots[i][j].x + width / 2, dots[i][j].y + length / 2);
                    regionDto.lights = calculationCeilLight_CV(roomDto, centerVector2,
                        length,
                        width,
                        SetBrightness(roomWindowPer, length * width / 10000, RoomArea, lightPackage),
                        E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);

                    // A Region with the cell's four corners is kept only if at least one light was
                    // made for it.
                    if (regionDto.lights.Count > 0)
                    {
                        regionDto.Dots = dot4;
                        regions.Add(regionDto);
                    }
                }
            }
        }


        //拼合灯光
        for (int i = 0; i < regions.Count; i++)
        {

            for (int j = 0; j < regions.Count; j++)
            {
                if (i != j)
                {
                    // oneVector2List gathers the corners of each region that the other region does
                    // not share.
                    List<Vector2> oneVector2List = new List<Vector2>();
                    foreach (var v2 in regions[j].Dots)
                    {
                        if (!regions[i].Dots.Contains(v2))
                        {
                            oneVector2List.Add(v2);
                        }
                    }

                    foreach (var v2 in regions[i].Dots)
                    {
                        if (!regions[j].Dots.Contains(v2))
                        {
                            oneVector2List.Add(v2);
                        }
                    }


                    // Four unshared corners means the regions share exactly two, as side-by-side
                    // cells do. For example, (0,0)-(300,300) and (300,0)-(600,300) leave (0,0),
                    // (0,300), (600,0) and (600,300). Both regions' lights are removed from
                    // addLightList, and the bounding box, here 600 × 300 centred at (300,150), is
                    // lit instead. A merged region can merge again.
                    if (oneVector2List.Count == 4)
                    {
                        List<LightDto> rmLightList = new List<LightDto>(regions[i].lights);
                        rmLightList.AddRange(regions[j].lights);
                        foreach (LightDto lightDtoRM in rmLightList)
                        {
                            roomDto.addLightList.Remove(lightDtoRM);
                        }
                        Region mergedRegion = new Region();
                        mergedRegion.Dots = oneVector2List;
                        // The minimum and maximum corners both start at the first corner. The
                        // else-if is enough because a value below the minimum cannot also be above
                        // the maximum.
                        var minCorner = mergedRegion.Dots[0];
                        var maxCorner = mergedRegion.Dots[0];
                        foreach (var dot in oneVector2List)
                        {
                            // This builds the bounding box of the merged region.
                            if (dot.x < minCorner.x)
                            {
                                minCorner = new Vector2(dot.x, minCorner.y);
                            }
                            else if (dot.x > maxCorner.x)
                            {
                                maxCorner = new Vector2(dot.x, maxCorner.y);
                            }
                            if (dot.y < minCorner.y)
                            {
                                minCorner = new Vector2(minCorner.x, dot.y);
                            }
                            else if (dot.y > maxCorner.y)
                            {
                                maxCorner = new Vector2(maxCorner.x, dot.y);
                            }
                        }

                        // lengthFF is the box's Y span and widthFF its X span, mirroring length
                        // and width for a single cell.
                        float lengthFF = Vector2.Distance(new Vector2(0, minCorner.y), new Vector2(0, maxCorner.y));
                        float widthFF = Vector2.Distance(new Vector2(minCorner.x, 0), new Vector2(maxCorner.x, 0));
                        Vector2 centerV2FF = new Vector2(minCorner.x + widthFF / 2, minCorner.y + lengthFF / 2);
                        mergedRegion.lights = calculationCeilLight_CV(roomDto, centerV2FF,
                            lengthFF,
                            widthFF,
                            SetBrightness(roomWindowPer, lengthFF * widthFF / 10000, RoomArea, lightPackage),
                            E, RoomArea, height_, orderDots, lightPackage,allRoomProDic,diaoDingGObjDic);
                        // The greater index is removed first so that removing it does not shift
                        // the other one. After that, i-- runs the scan again from the same slot.
                        regions.RemoveAt(Math.Max(i, j));
                        regions.RemoveAt(Math.Min(i, j));
                        regions.Add(mergedRegion);
                        i--;
                        break;
                    }
                }
            }
        }

        


        // E is returned even if no cell received a light.
        return E;
    }
    //素材包天花灯光的设定
    private static List<LightDto> calculationCeilLight_CV(RoomDto roomDto, Vector2 centerV2, float width, float length,
        float brightness, float E, float allarea, float marginFloor, List<Vector2> orderDotsList, RenderLightPackage lightPackage,Dictionary<string,RoomProductDto> allRoomProDic,Dictionary<string,GameObject> diaoDingGObjDic)
    {
        // Lays out a row of ceiling lights in a rectangle. Each side is divided by exceptNum,
        // shortened by 1.5 and floored at 0. The longer side sets how many lights form the row,
        // and the shorter side (at least 0.5) sets each light's second size. isHead is true when
        // length is the longer side; the row then runs along X and the lights get the 90 turn in
        // YY.
        float endLength = length / ShareMethods.exceptNum - 1.5f;
        float endWidth = width / ShareMethods.exceptNum - 1.5f;
        if (endLength < 0)
            endLength = 0;
        if (endWidth < 0)
            endWidth = 0;
        float splitWidth = 1.5f;
        float maxLightWidth = 0;
        float minLightWidth = 0;
        float lightWidth = 0.5f;
        bool isHead = true;
        if (endLength > endWidth)
        {
            maxLightWidth = endLength;
            minLightWidth = endWidth;
        }
        else
        {
            maxLightWidth = endWidth;
            minLightWidth = endLength;
            isHead = false;
        }
        if (minLightWidth < 0.5f)
        {
            minLightWidth = 0.5f;
        }
        // splitWidth ends as 1. offSetNum is the floor of the longer side, and one gap is added
        // when the spacing (longer − 0.5) / offSetNum exceeds 1. A side of 3.5 gives 3 gaps of 1.0
        // and 4 lights. A side of 3.8 gives 3 gaps of 1.1, then 4 gaps of 0.825 and 5 lights.
        splitWidth = 1f;
        float nowOffSet = 0;
        int lightNum = 1;
        int offSetNum = 0;
        if (splitWidth > 0)
        {
            // Below 1 the floor is 0 and the float division gives infinity or NaN instead of
            // throwing. A side between 0.5 and 1 ends with one gap and 2 lights; a side of at most
            // 0.5 keeps a single light.
            offSetNum = Mathf.FloorToInt(maxLightWidth / splitWidth);
            nowOffSet = (maxLightWidth - 0.5f) / offSetNum;
            if (nowOffSet > splitWidth)
            {
                offSetNum += 1;
                nowOffSet = (maxLightWidth - 0.5f) / offSetNum;
            }
        }
        lightNum = offSetNum + 1;
        float YY = 0;
        if (isHead)
        {
            YY = 90;
        }
        List<LightDto> lightDtoList = new List<LightDto>();

        double roomAreaNoSize = 0;

        // The brightness argument is overwritten here. Setbrightness_CV computes the value from
        // this rectangle and the light's 0.5 × shorter-side size.
        brightness = Setbrightness_CV(allarea, width, length, lightWidth, minLightWidth, lightNum, E, lightPackage);


        // createCeilLightDto_CV may return null, and such lights are left out, so the list can be
        // shorter than lightNum or empty.
        if (lightNum == 1)
        {
            LightDto lightDto = createCeilLightDto_CV(roomDto, centerV2, lightWidth, minLightWidth, brightness, roomAreaNoSize, marginFloor, YY, orderDotsList,allRoomProDic, diaoDingGObjDic);
            if (lightDto != null)
                lightDtoList.Add(lightDto);
        }
        else
        {
            // With several lights, the row starts half the longer side (times exceptNum) from the
            // centre: toward lower X when isHead, toward higher Y otherwise. It then steps by
            // nowOffSet × exceptNum.
            Vector2 beginV2 = centerV2;
            if (isHead)
            {
                beginV2 = new Vector2(centerV2.x - maxLightWidth / 2 * ShareMethods.exceptNum, centerV2.y);
            }
            else
            {
                beginV2 = new Vector2(centerV2.x, centerV2.y + maxLightWidth / 2 * ShareMethods.exceptNum);
            }
            for (int i = 0; i < lightNum; i++)
            {
                Vector2 cV2 = beginV2;
                if (isHead)
                {
                    cV2 = new Vector2(beginV2.x + i * nowOffSet * ShareMethods.exceptNum, beginV2.y);
                }
                else
                {
                    cV2 = new Vector2(beginV2.x, beginV2.y - i * nowOffSet * ShareMethods.exceptNum);
                }

                LightDto lightDto = createCeilLightDto_CV(roomDto, cV2, lightWidth, minLightWidth, brightness, roomAreaNoSize, marginFloor, YY, orderDotsList,allRoomProDic, diaoDingGObjDic);
                if (lightDto != null)
                    lightDtoList.Add(lightDto);
            }
        }



        return lightDtoList;
    }

    /// <summary>
    /// Turns the factor E into a per-light brightness. Exposure is 0.6 + 0.3E, or 0.4 + 0.3E for
    /// the two Gamma22 packages. The room factor is 0.7 − 1/allarea and the rectangle area is
    /// length × width / 10000. The total E × area / (exposure × factor) is shared over at least 4
    /// lights of lightwidth × lightlength, then clamped to 0.3..10.
    /// </summary>
    private static float Setbrightness_CV(float allarea, float width, float length, float lightwidth, float lightlength, float lightNum, float E, RenderLightPackage lightpackage)
    {
        float cameraExposure = 0.6f + E * 0.3f;
        if (lightpackage == RenderLightPackage.CVRenderNormalGamma22 || lightpackage == RenderLightPackage.CVRenderHandleGamma22)
        {
            cameraExposure = 0.4f + E * 0.3f;
        }
        // With a positive E, an allarea below about 1.43 makes this factor negative, so the result
        // is clamped to 0.3.
        float roomfactor = 0.7f - 1 / allarea;
        float roomArea = length * width / 10000;
        // Example: E 0.6, allarea 20, a 300 × 300 rectangle and a 0.5 × 1.5 light. Then 0.6 × 9 /
        // (0.78 × 0.65) ≈ 10.65, divided by 4 × 0.75 = 3, gives about 3.55.
        float lightTotal = E * roomArea / (cameraExposure * roomfactor);
        float areaPerLight = lightwidth * lightlength;
        // Rows of fewer than 4 lights still divide as if there were 4.
        lightNum = lightNum < 4 ? 4 : lightNum;
        lightTotal = lightTotal / (lightNum * areaPerLight);
        lightTotal = lightTotal < 0.3 ? 0.3f : lightTotal;
        lightTotal = lightTotal > 10 ? 10 : lightTotal;
        return lightTotal;
    }

    #endregion
    #endregion
}
