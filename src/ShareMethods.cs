/*
 * Shared state and helpers for the design scene. It holds the static currentProgramData solution
 * that most lookups search, plus a per-scene instance, registered in Awake, for caches, material
 * slots and logs. Lookups go from GUIDs into the solution's lists, or by object name into the 2D
 * and 3D trees under CHouse3D, GlobalObject and DrawRoomScript. Point-in-room tests count ray
 * crossings of walls, TriangulateOutline ear-clips room outlines, and the GuiZaoNi helpers build
 * wall-face quads. Static members assume currentProgramData is set, and instance members need this
 * component to have woken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// 设计场景的共享数据与方法
/// </summary>
public class ShareMethods : MonoBehaviour
{
    public static ShareMethods shareMethods;

    /// <summary>
    /// 当前设计的方案
    /// </summary>
    public static HouseLayoutSolutionDto currentProgramData;

    /// <summary>
    /// 设计场景日志
    /// </summary>
    public string logStr = "";

    private void Awake()
    {
        // Static handle used by searchDownLoadTexture. A later Awake replaces it, and the selected
        // room is reset each time this component wakes.
        shareMethods = this;
        currentClickRoomGUID = null;
    }

    /// <summary>
    /// 当前选中的房间
    /// </summary>
    public static string currentClickRoomGUID;

    public void AddLogStrMessage(string message, bool isSendLog = true)
    {
        // Each message is appended after a space and a CRLF, so the string grows for the life of
        // the component.
        logStr = logStr + " \r\n" + message;
    }

    public static RoomDto GetRoomDtoDataByGUID(string guid)
    {
        // Find returns the first match or null, and null entries are skipped. DeleteStatus is not
        // checked, so deleted rooms are returned too.
        return currentProgramData.RoomList.Find(room => room != null && room.gUID == guid);
    }

    public static RoomWallDto GetWallDataByGUID(string guid)
    {
        // Like the room lookup, this does not check DeleteStatus.
        return currentProgramData.WallList.Find(wall => wall != null && wall.gUID == guid);
    }

    public static RoomProductDto GetProductDataByGUID(string guid)
    {
        return currentProgramData.RoomProductDtoList.Find(product => product != null && product.gUID == guid);
    }

    /// <summary>
    /// 方案里同一产品的其他（未删除的）房间产品
    /// </summary>
    public static IEnumerable<RoomProductDto> GetSameProducts(RoomProductDto dto)
    {
        // Compares by reference, so the passed entry is left out. The result is lazy, so the
        // filter runs against the list as it stands each time the result is enumerated.
        return currentProgramData.RoomProductDtoList.Where(p => p != dto && p.productID == dto.productID && p.DeleteStatus != 1);
    }

    /// <summary>
    /// 默认方案名
    /// </summary>
    public static string GetHouseLayoutSolutionDefName()
    {
        // Uses local time to the minute, so two defaults made in the same minute are equal.
        return MultilingualController.GetLocalizationStringByKey("未命名方案") + DateTime.Now.ToString("yyyyMMddHHmm");
    }

    /// <summary>
    /// 产品（或方案）文件的本地缓存路径：缓存目录/ID/文件名
    /// </summary>
    public static string ReturnChoosePath(string url, string proID)
    {
        // Only the file-name part of the URL is kept. For example, ".../a/b.fbx" with proID "12"
        // gives persistentDataPath/Cache/12/b.fbx.
        return Path.Combine(Application.persistentDataPath, "Cache", proID, Path.GetFileName(url));
    }

    /// <summary>
    /// 共享图片（全景等）的本地缓存路径
    /// </summary>
    public static string ReturnPanoramaChoosePath(string url, string proID)
    {
        return Path.Combine(Application.persistentDataPath, "Panorama", proID, Path.GetFileName(url));
    }

    public static string ReturnChoosePath(string fileName)
    {
        // This single-argument form puts the file straight into Cache, with no ID folder.
        return Path.Combine(Application.persistentDataPath, "Cache", fileName);
    }

    public static string ReturnPanoramaChoosePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Panorama", fileName);
    }

    /// <summary>
    /// 渲染灯光包名称，0 为无
    /// </summary>
    public static string returnLightPackageStringByID(int lightPackageID)
    {
        // Any ID other than 1 or 2, including 0, gives an empty string.
        switch (lightPackageID)
        {
            case 1:
                return MultilingualController.GetLocalizationStringByKey("日景");
            case 2:
                return MultilingualController.GetLocalizationStringByKey("夜景");
            default:
                return "";
        }
    }

    public static void CreateU3dLogFile(string path, string text)
    {
        // Missing folders are created first, and WriteAllText overwrites an existing file.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// 平面单位（毫米）与 3D 单位（米）之比
    /// </summary>
    public static float exceptNum = 1000;

    /// <summary>
    /// 墙点 GUID 对应的平面坐标
    /// </summary>
    public static List<Vector2> ReturnRoomPointDto(List<string> pointGUIDs)
    {
        // Points missing from the dictionary are dropped, so the list can be shorter than
        // pointGUIDs. The order follows pointGUIDs, and duplicates stay.
        Dictionary<string, RoomPointDto> points = currentProgramData.getPointDic();
        return pointGUIDs.Where(points.ContainsKey).Select(guid => points[guid].MyV2()).ToList();
    }

    /// <summary>
    /// 房间高度（米）
    /// </summary>
    public static float returnRoomHeight(RoomDto room)
    {
        // Every room gets the solution-wide houseHeight in metres. For example, 2800 becomes 2.8.
        return currentProgramData.houseHeight / exceptNum;
    }

    /// <summary>
    /// 房间中存在的墙点与墙
    /// </summary>
    public void clearInRoomPointAndWall(RoomDto room, out List<string> points, out List<string> walls)
    {
        Dictionary<string, RoomPointDto> pointDic = currentProgramData.getPointDic();
        // Keeps only points present in the solution and walls that exist and are not deleted, each
        // GUID once.
        points = room.PointGUIDList.Where(pointDic.ContainsKey).Distinct().ToList();
        walls = room.WallGUIDList.Where(guid => GetWallDataByGUID(guid) != null && GetWallDataByGUID(guid).DeleteStatus != 1).Distinct().ToList();
    }

    /// <summary>
    /// 沿 +x 方向的射线穿过这些墙的次数为奇数时，点在墙围成的房间内
    /// </summary>
    public static bool GuidelinesRay_X(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic)
    {
        return GuidelinesRay(wallGUIDs, point, pointDic, wallDic, false);
    }

    /// <summary>
    /// 沿 +y 方向的射线穿过这些墙的次数为奇数时，点在墙围成的房间内
    /// </summary>
    public static bool GuidelinesRay_Y(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic)
    {
        return GuidelinesRay(wallGUIDs, point, pointDic, wallDic, true);
    }

    static bool GuidelinesRay(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic, bool alongY)
    {
        bool inside = false;
        foreach (string guid in wallGUIDs)
        {
            RoomWallDto wall;
            // Walls that are unknown, deleted, or missing an end point do not count as crossings.
            if (!wallDic.TryGetValue(guid, out wall) || wall.DeleteStatus == 1 || !pointDic.ContainsKey(wall.BeginPointGUID) || !pointDic.ContainsKey(wall.EndPointGUID))
                continue;
            Vector2 a = pointDic[wall.BeginPointGUID].MyV2(), b = pointDic[wall.EndPointGUID].MyV2();
            if (alongY)
            {
                // For the y test the coordinates are swapped, so the same +x ray code casts along
                // +y.
                a = new Vector2(a.y, a.x);
                b = new Vector2(b.y, b.x);
            }
            Vector2 p = alongY ? new Vector2(point.y, point.x) : point;
            // An edge counts when it straddles the point's y (one end above, the other not) and
            // the crossing x lies right of the point. For example, point (0,0) and wall
            // (1,-1)-(1,1) cross at x 1, which is greater than 0, so inside toggles. The straddle
            // test also keeps b.y - a.y non-zero in the division.
            if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// 窗户灯光的默认设置
    /// </summary>
    public static LightDto createDefaultWindowLight(int spotAngle)
    {
        // Only spotAngle is set, and every other LightDto value keeps its declared default.
        return new LightDto { spotAngle = spotAngle };
    }

    /// <summary>
    /// 当前账号的公司是否为 SolriTia（其报价单不放公司图标）
    /// </summary>
    public static bool curCompanyIsSolriTia_PC()
    {
        // Reads the stored login JSON on every call, and the company name comparison ignores case.
        // JSON null gives a null user and so false.
        MutilDeviceLoginReponseResultData user = Newtonsoft.Json.JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        return user != null && string.Equals(user.CompanyName, "SolriTia", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 默认地砖、地板纹理尺寸（毫米）
    /// </summary>
    public static int defFloorTileSIze = 800;
    public static int defFloorSize = 1000;

    public static int curIsYeZhuGuide = 0;
    public static bool isNewDrawHouseCode = true;
    public static bool isDragWallandPoint = false;
    public bool isAddProductGroup = false;
    public DragArrow3D my3DDragArrow;
    public Dictionary<string, Products> willDownloadedShiPin = new Dictionary<string, Products>();
    public Dictionary<string, Products> willDownloadedWallShiPin = new Dictionary<string, Products>();

    /// <summary>
    /// 当前方案用到的产品
    /// </summary>
    public List<string> usedProductIDs = new List<string>();

    public void addProToUsed(string productID)
    {
        // Keeps each product ID once, using a linear Contains scan.
        if (!usedProductIDs.Contains(productID))
            usedProductIDs.Add(productID);
    }

    public static RoomWallDto GetWallDataByGUIDContainDelete(string guid)
    {
        return currentProgramData.WallList.Find(wall => wall != null && wall.gUID == guid);
    }

    public static void GetWallBeginAndEndPoint(RoomWallDto wall, out RoomPointDto begin, out RoomPointDto end)
    {
        // Linear scans of PointList. Either output is null when its GUID is not found.
        begin = currentProgramData.PointList.Find(p => p.gUID == wall.BeginPointGUID);
        end = currentProgramData.PointList.Find(p => p.gUID == wall.EndPointGUID);
    }

    /// <summary>
    /// 点是否在墙围成的房间内（射线穿越墙段的次数为奇数）
    /// </summary>
    public static bool TriangleInPolygonOuterOther_lantavia(List<string> wallGUIDs, Vector2 point)
    {
        bool inside = false;
        foreach (string guid in wallGUIDs)
        {
            RoomWallDto wall = GetWallDataByGUID(guid);
            if (wall == null) continue;
            GetWallBeginAndEndPoint(wall, out RoomPointDto a, out RoomPointDto b);
            if (a == null || b == null) continue;
            // Same crossing rule as GuidelinesRay along +x, but walls and points come from
            // currentProgramData. Walls are taken as GetWallDataByGUID returns them, so
            // DeleteStatus is not checked.
            if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// 点是否在墙围成的房间外
    /// </summary>
    public static bool TriangleInPolygonOuterOther(List<string> wallGUIDs, Vector2 point)
    {
        // Negates the crossing test. An empty wall list therefore counts as outside, since no
        // crossings leave inside false.
        return !TriangleInPolygonOuterOther_lantavia(wallGUIDs, point);
    }

    /// <summary>
    /// 平面坐标所在的房间
    /// </summary>
    public static string GetLoactionInRoomInside(Vector2 point)
    {
        // The first non-deleted room whose walls enclose the point wins, so overlapping rooms
        // resolve by list order. No match gives an empty string.
        RoomDto room = currentProgramData.RoomList.Find(r => r != null && r.DeleteStatus != 1 && TriangleInPolygonOuterOther_lantavia(r.WallGUIDList, point));
        return room == null ? "" : room.gUID;
    }

    /// <summary>
    /// 墙两侧（A 面、B 面）的房间
    /// </summary>
    public static void Get2DWallMeshInRoom(RoomWallDto wall, out RoomDto left, out RoomDto right)
    {
        // The A and B sides come straight from the wall's stored room GUIDs. An empty GUID gives
        // null without a lookup.
        left = string.IsNullOrEmpty(wall.WallmeshARoomGuid) ? null : GetRoomDtoDataByGUID(wall.WallmeshARoomGuid);
        right = string.IsNullOrEmpty(wall.WallmeshBRoomGuid) ? null : GetRoomDtoDataByGUID(wall.WallmeshBRoomGuid);
    }

    /// <summary>
    /// 墙面所属房间由墙数据的 A/B 面房间给出，无需另行计算
    /// </summary>
    public static void SetWallMeshRoomVecDic()
    {
    }

    public static GameObject getWallObjectByGUID(string guid)
    {
        // 3D wall objects are matched by an exact name equal to the wall GUID.
        return CHouse3D.all3DWallParent.Find(w => w != null && w.name == guid);
    }

    public static GameObject GetSubGameObjectBySubName(GameObject parent, string subName)
    {
        List<GameObject> found = GetSubGameObjectsBySubName(parent, subName);
        // Returns the first match in GetComponentsInChildren order, or null.
        return found.Count > 0 ? found[0] : null;
    }

    public static List<GameObject> GetSubGameObjectsBySubName(GameObject parent, string subName)
    {
        List<GameObject> found = new List<GameObject>();
        if (parent != null)
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
                if (child != parent.transform && child.name.Contains(subName))
                    found.Add(child.gameObject);
        return found;
    }

    /// <summary>
    /// 产品在 3D 中的对象（家具节点下以 "产品GUID_3D" 或 GUID 命名）
    /// </summary>
    public static GameObject GetProduct3DGObj(string guid)
    {
        // Uses an exact name match, unlike the substring search, and returns the first hit,
        // inactive objects included.
        foreach (Transform child in GlobalObject.furniturePanel.GetComponentsInChildren<Transform>(true))
            if (child.name == guid || child.name == guid + "_3D")
                return child.gameObject;
        return null;
    }

    /// <summary>
    /// 门窗洞在 3D 中的对象（墙节点下以 "GUID_" 开头命名）
    /// </summary>
    public static GameObject GetWinAndDoor3DGObj(string guid)
    {
        foreach (GameObject wall in CHouse3D.all3DWallParent)
        {
            // The trailing underscore limits the substring match to names that continue past the
            // GUID.
            GameObject found = wall == null ? null : GetSubGameObjectBySubName(wall, guid + "_");
            if (found != null) return found;
        }
        return null;
    }

    public static void GetRoom3DCeilAnd3DFloorByRoomGUID(string roomGUID, out GameObject ceil, out GameObject floor)
    {
        // Parents are matched when their names contain the room GUID, taking the first match in
        // each list.
        GameObject ceilParent = CHouse3D.all3DCeilingParent.Find(c => c != null && c.name.Contains(roomGUID));
        GameObject floorParent = CHouse3D.all3DFloorParent.Find(f => f != null && f.name.Contains(roomGUID));
        // The surface object is taken as the matched parent's first child.
        ceil = ceilParent == null ? null : ceilParent.transform.GetChild(0).gameObject;
        floor = floorParent == null ? null : floorParent.transform.GetChild(0).gameObject;
    }

    /// <summary>
    /// 按纹理尺寸（毫米）重算表面网格的 UV：顶点的世界坐标（x、z，毫米）比纹理尺寸，纹理每 texWidth x texHeight 毫米重复一次
    /// </summary>
    public static void Refresh3DFloorMesh(GameObject floor, float texWidth, float texHeight, bool isFloor)
    {
        Mesh mesh = floor.GetComponent<MeshFilter>().mesh;
        // Reading .mesh gives this object its own mesh copy, so shared meshes stay untouched. For
        // example, a vertex at world x 1.6 with an 800 mm tile gives u = 1.6 x 1000 / 800 = 2,
        // which is two repeats.
        mesh.uv = mesh.vertices.Select(floor.transform.TransformPoint).Select(v => new Vector2(v.x * exceptNum / texWidth, v.z * exceptNum / texHeight)).ToArray();
    }

    /// <summary>
    /// 多边形（房间轮廓，凹的也可）分成三角形（耳切法）：每个三角形的顶点序号按顺时针（x 向右、y 向上看），三点共线的顶点不成三角形
    /// </summary>
    public static int[] TriangulateOutline(Vector2[] points)
    {
        List<int> left = Enumerable.Range(0, points.Length).ToList();
        // Shoelace sum, positive for counter-clockwise input. In that case the index order is
        // reversed, so the loop always walks the ring clockwise.
        float area = 0;
        for (int i = 0; i < points.Length; i++)
            area += Cross(points[i], points[(i + 1) % points.Length], Vector2.zero);
        if (area > 0)
            left.Reverse();
        List<int> triangles = new List<int>();
        // Each pass clips one vertex off the remaining ring until two or fewer are left. A square
        // gives two triangles.
        while (left.Count > 2)
        {
            int ear = -1;
            for (int i = 0; i < left.Count && ear < 0; i++)
            {
                int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
                float turn = Cross(points[a], points[b], points[c]);
                // A vertex is clipped when a-b-c turns clockwise and no other remaining vertex
                // lies strictly inside that triangle, or when the three points are collinear. A
                // collinear vertex is dropped without emitting a triangle.
                if (turn == 0 || turn < 0 && !left.Any(k => k != a && k != b && k != c && Cross(points[a], points[b], points[k]) < 0 && Cross(points[b], points[c], points[k]) < 0 && Cross(points[c], points[a], points[k]) < 0))
                {
                    ear = i;
                    if (turn < 0)
                        triangles.AddRange(new[] { a, b, c });
                }
            }
            // If no vertex qualifies, for example on a self-crossing outline, the loop ends and
            // the triangles found so far are returned.
            if (ear < 0)
                break;
            left.RemoveAt(ear);
        }
        return triangles.ToArray();
    }

    /// <summary>
    /// (b - a) x (c - a)：负为顺时针
    /// </summary>
    static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        // For example, a (0,0), b (1,0), c (0,1) gives 1, which is counter-clockwise. Swapping b
        // and c gives -1.
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    /// <summary>
    /// 墙 A/B 面的踢脚线、顶线（以墙 GUID、面与种类命名）
    /// </summary>
    public static void GetWallTiJiaoXianAndDingXian(string wallGUID, string face, out GameObject tijiao1, out GameObject tijiao2, out GameObject dingx1, out GameObject dingx2, out GameObject cTijiao1, out GameObject cTijiao2)
    {
        GameObject wall = getWallObjectByGUID(wallGUID);
        // Each of the six pieces comes from a substring search under the wall object. A missing
        // piece comes back null, and a missing wall object makes all six null.
        tijiao1 = GetSubGameObjectBySubName(wall, wallGUID + "_TiJiaoXian1" + face);
        tijiao2 = GetSubGameObjectBySubName(wall, wallGUID + "_TiJiaoXian2" + face);
        dingx1 = GetSubGameObjectBySubName(wall, wallGUID + "_DingXian1" + face);
        dingx2 = GetSubGameObjectBySubName(wall, wallGUID + "_DingXian2" + face);
        cTijiao1 = GetSubGameObjectBySubName(wall, wallGUID + "_CTiJiaoXian1" + face);
        cTijiao2 = GetSubGameObjectBySubName(wall, wallGUID + "_CTiJiaoXian2" + face);
    }

    public List<RoomWallDto> getCurrentRoomAllWallData(RoomDto room)
    {
        // Unknown GUIDs are skipped. Deleted walls are kept, because GetWallDataByGUID does not
        // filter them.
        return room.WallGUIDList.Select(GetWallDataByGUID).Where(wall => wall != null).ToList();
    }

    /// <summary>
    /// 清空 2D 中未使用的产品记录
    /// </summary>
    public void clearAll2DDontUsedPro()
    {
        // Clears the whole list, for every room.
        usedProductIDs.Clear();
    }

    /// <summary>
    /// 不在该房间使用的产品 ID
    /// </summary>
    public List<string> getRemoveProductIDsByRoom(RoomDto room)
    {
        // An ID is kept when no room product in this room uses it. Products in other rooms do not
        // count.
        return usedProductIDs.Where(id => !currentProgramData.RoomProductDtoList.Exists(p => p != null && p.productID == id && p.RoomDtoGuid == room.gUID)).ToList();
    }

    public void clearDontUsedProByIDs(List<string> productIDs, RoomDto room)
    {
        // Removes every listed ID from usedProductIDs.
        usedProductIDs.RemoveAll(productIDs.Contains);
    }

    public static Ray DiliScreenPointToRay(Vector3 screenPoint, Camera camera)
    {
        return camera.ScreenPointToRay(screenPoint);
    }

    /// <summary>
    /// 诊断日志
    /// </summary>
    public void AddDiagnosisLogStrMessage(string message, bool isSendLog = true)
    {
        AddLogStrMessage(message, isSendLog);
    }

    /// <summary>
    /// 当前是否为 3D 视图
    /// </summary>
    public static bool is3D = false;

    /// <summary>
    /// 2D 平面图：毫米与 2D 单位之比
    /// </summary>
    public static float furnitureScale = 10f;

    /// <summary>
    /// 2D 节点的 z（地毯、饰品、家具、组合）
    /// </summary>
    public static float defaultDiTan2DZNum = -1f;
    public static float defaultShiPin2DZNum = -3f;
    public static float defaultJiaJu2DZNum = -2f;
    public static float default2DZNum = -2f;

    /// <summary>
    /// 2D 已加载的产品数
    /// </summary>
    public static int my2DProductTheCurrentLoad = 0;

    /// <summary>
    /// 已加载的贴图（键为下载地址）与模型
    /// </summary>
    public Dictionary<string, Texture2D> textureAssetDic = new Dictionary<string, Texture2D>();
    public Dictionary<string, UnityEngine.Object> loaderObjectDic = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Static, so it outlives the per-scene instance caches above.
    /// </summary>
    public static Dictionary<string, Material> loadedMaterial = new Dictionary<string, Material>();

    /// <summary>
    /// 金属、不锈钢、玻璃与默认的家具材质
    /// </summary>
    public Material lvZhiMat_PC;
    public Material buXiuGangMat;
    public Material BoLiMat;
    public Material furnitureDefMat;

    /// <summary>
    /// 拼花产品
    /// </summary>
    public bool CheckRoomProductIsPinHua(RoomProductDto roomProDto)
    {
        Products product = CSencesController.Instance.fnGetProducts(roomProDto.productID);
        // An unknown product gives null and counts as not PinHua.
        return product != null && product.proSort == ProduceSortList.defaultPinHua;
    }

    /// <summary>
    /// 已加载的贴图
    /// </summary>
    public static Texture2D searchDownLoadTexture(string url)
    {
        Texture2D tex;
        // Reads from the instance registered in Awake. A null URL returns null rather than
        // reaching TryGetValue, which throws on a null key.
        return url != null && shareMethods.textureAssetDic.TryGetValue(url, out tex) ? tex : null;
    }

    /// <summary>
    /// 场景中带此标签、以 GUID 命名的产品对象
    /// </summary>
    public static GameObject GetProductGObj(string guid, string tag = "Furniture")
    {
        // Checks only the direct children of houseParent, not deeper descendants.
        foreach (Transform child in DrawRoomScript.drawRoomScript.houseParent.transform)
            if (child.name == guid && child.CompareTag(tag))
                return child.gameObject;
        return null;
    }

    /// <summary>
    /// 按文件大小（字节）给下载超时（秒）：至少 30 秒，每 1M 加 10 秒
    /// </summary>
    public static int GetTimeoutSeconds(int resourceSize)
    {
        // Integer division rounds down to whole megabytes. For example, 2621440 bytes (2.5 MB)
        // gives 30 + 2 x 10 = 50 seconds, and anything under 1 MB gets 30.
        return 30 + resourceSize / (1024 * 1024) * 10;
    }

    public static string GetCurTime(object arg = null)
    {
        // Local time of day to the millisecond.
        return DateTime.Now.ToString("HH:mm:ss.fff");
    }

    /// <summary>
    /// 写缓存文件
    /// </summary>
    public static void CreateAssetsFile(string path, byte[] data, int length)
    {
        // Folders are created first. File.Create replaces an existing file, and only the first
        // length bytes of data are written.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream file = File.Create(path))
            file.Write(data, 0, length);
    }

    /// <summary>
    /// 材质文件的本地缓存路径
    /// </summary>
    public static string materialsPath(string materialID, string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Materials", materialID, fileName);
    }

    /// <summary>
    /// 点是否在房间（墙围成的多边形）之外
    /// </summary>
    public static bool TriangleInPolygonOuter(List<string> wallGUIDList, Vector2 point)
    {
        // Same result as TriangleInPolygonOuterOther.
        return TriangleInPolygonOuterOther(wallGUIDList, point);
    }

    /// <summary>
    /// 组合按钮的显示（有组合时显示）
    /// </summary>
    public static void CheckZuHeBtnShowOrHidden()
    {
    }

    /// <summary>
    /// 按贴图设置产品的亮度等级
    /// </summary>
    public static void GetLightlevelByTexture(Texture2D tex, string productID)
    {
    }

    /// <summary>
    /// 模型的标签
    /// </summary>
    public static void setModeTag(GameObject obj)
    {
        // Sets the Furniture tag, which GetProductGObj looks for by default.
        obj.tag = "Furniture";
    }

    /// <summary>
    /// 给模型加碰撞盒：包住其各部件网格的包围盒（各角经部件与模型的变换，在模型自身的空间中）；还没有网格的（硅藻泥的面之后才生成）不加
    /// </summary>
    public static void ModificationObjCollider(GameObject obj, bool isMiniVersion)
    {
        // Only parts with both a mesh and a Renderer count, and each one contributes the eight
        // corners of its mesh bounds.
        Vector3[] points = obj.GetComponentsInChildren<MeshFilter>().Where(part => part.sharedMesh != null && part.GetComponent<Renderer>() != null)
            .SelectMany(part =>
            {
                Bounds b = part.sharedMesh.bounds;
                // Bits of i choose min or max per axis (bit 0 for x, bit 1 for y, bit 2 for z), so
                // i = 5 gives (max.x, min.y, max.z). Each corner goes from part space to world
                // space to obj space, so rotated parts are still enclosed.
                return Enumerable.Range(0, 8).Select(i => obj.transform.InverseTransformPoint(part.transform.TransformPoint(
                    new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z))));
            }).ToArray();
        // When no part qualifies, any existing collider is left unchanged.
        if (points.Length == 0)
            return;
        Vector3 min = new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z)), max = new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
        BoxCollider box = obj.GetComponent<BoxCollider>();
        // An existing BoxCollider is reused and only resized.
        if (box == null)
            box = obj.AddComponent<BoxCollider>();
        box.center = (min + max) / 2;
        box.size = max - min;
    }

    /// <summary>
    /// 场景中的墙、2D 门窗对象（以 GUID 命名）
    /// </summary>
    public static GameObject GetWallGObj(RoomWallDto wall)
    {
        // GameObject.Find searches active objects by name, so an inactive object is not found.
        return wall == null ? null : GameObject.Find(wall.gUID);
    }

    public static GameObject GetWinAndDoor2DGObj(string guid, bool is3D)
    {
        return GameObject.Find(guid);
    }

    /// <summary>
    /// 方案中的门、窗、洞
    /// </summary>
    public static RoomWallDoorDto searchDoorFromData(string guid, bool includeDeleted)
    {
        // Searches doors across all walls and takes the first GUID match. With includeDeleted
        // false, entries whose DeleteStatus is 1 are skipped.
        return currentProgramData.WallList.SelectMany(wall => wall.WallDoorList).FirstOrDefault(door => door.gUID == guid && (includeDeleted || door.DeleteStatus != 1));
    }

    public static RoomWallWindowDto searchWindowFromData(string guid, bool includeDeleted)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.WallWindowList).FirstOrDefault(win => win.gUID == guid && (includeDeleted || win.DeleteStatus != 1));
    }

    public static RoomWallHoleDto searchHoleFromData(string guid, bool includeDeleted)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.WallHoleList).FirstOrDefault(hole => hole.gUID == guid && (includeDeleted || hole.DeleteStatus != 1));
    }

    /// <summary>
    /// 分区 GUID 的波打线、腰线
    /// </summary>
    public BoDaXianDto getBoDaXianDtoByFenquGUID(string guid)
    {
        return null;
    }

    public YaoXianDto getYaoXianDtoByFenquGUID(string guid)
    {
        // Compares each YaoXian's own GUID with guid, across all walls.
        return currentProgramData.WallList.SelectMany(wall => wall.YaoXianList).FirstOrDefault(yaoXian => yaoXian.GUID == guid);
    }

    /// <summary>
    /// 贴图像素尺寸换算为毫米（较长边为 referenceMM）
    /// </summary>
    public void getTextureWidthAndHeightToMillimeter(object arg, int width, int height, int referenceMM, out int widthMM, out int heightMM)
    {
        // Scales so the longer side equals referenceMM. For example, 400 x 200 px with 1000 gives
        // 1000 x 500. Max(1, ...) keeps a 0 x 0 texture from dividing by zero, so it gives 0 x 0.
        float scale = (float)referenceMM / System.Math.Max(1, System.Math.Max(width, height));
        widthMM = (int)(width * scale);
        heightMM = (int)(height * scale);
    }

    /// <summary>
    /// 硅藻泥面在其墙面之前（朝房间）、每个图案在前一个（第一个在硅藻泥面）之前的距离（毫米），不与后面的面同一深度
    /// </summary>
    public const float guiZaoNiFaceGap = 2, guiZaoNiPatternGap = 1;

    /// <summary>
    /// 硅藻泥产品的网格在 FurnitureDefault 上；产品信息所在的 Furniture_XNT（尺寸缩放同其）带同一面的碰撞体，点选打开产品弹框
    /// </summary>
    public void createGuiZaoNiShangPinMesh(RoomWallDto wall, RoomProductDto roomProDto, GameObject obj, bool arg)
    {
        // Both child nodes must exist under obj. Each one gets a mesh built in its own local
        // space, so the collider lines up with the visible face even when the two nodes are scaled
        // differently.
        Transform node = GetSubGameObjectBySubName(obj, "FurnitureDefault").transform, xnt = GetSubGameObjectBySubName(obj, "Furniture_XNT").transform;
        node.gameObject.AddComponent<MeshFilter>().mesh = GuiZaoNiFaceMesh(wall, roomProDto, node, guiZaoNiFaceGap);
        xnt.gameObject.AddComponent<MeshCollider>().sharedMesh = GuiZaoNiFaceMesh(wall, roomProDto, xnt, guiZaoNiFaceGap);
    }

    /// <summary>
    /// 铺满墙在房间一侧的墙面（墙起点到终点、地面到层高），在墙面之前 gap 毫米的网格。顶点为世界坐标换算到 node 之内（其尺寸缩放、对象的位置与朝向已含在内）
    /// </summary>
    public Mesh GuiZaoNiFaceMesh(RoomWallDto wall, RoomProductDto roomProDto, Transform node, float gap)
    {
        RoomPointDto a, b;
        GetWallBeginAndEndPoint(wall, out a, out b);
        // A room product whose room is the A side uses the A face. Any other room, including one
        // on neither side, uses B.
        bool sideA = wall.WallmeshARoomGuid == roomProDto.RoomDtoGuid;
        // Plan x maps to world x and plan y to world z, divided down to metres, so (3000, 1500)
        // becomes (3, 0, 1.5). The side offset that follows has a length of half the wall
        // thickness plus gap. For example, wallThickness 240 with gap 2 gives 122 mm, which is
        // 0.122.
        Vector3 begin = new Vector3((float)a.x, 0, (float)a.y) / exceptNum, end = new Vector3((float)b.x, 0, (float)b.y) / exceptNum, up = new Vector3(0, currentProgramData.houseHeight / exceptNum, 0);
        // 墙的 A 面在墙方向的左侧，离墙中线半个墙厚
        Vector3 side = new Vector3(begin.z - end.z, 0, end.x - begin.x) * ((sideA ? 1 : -1) * (Go3DScript.wallThickness / 2 + gap) / exceptNum / (end - begin).magnitude);
        // 两个三角形朝向房间（A 面时 begin、end、end+up 从房间一侧看为顺时针），贴图铺满一次：从房间看 u 向右、v 向上（A 面时起点在右侧）
        Mesh mesh = new Mesh
        {
            vertices = new[] { begin, end, end + up, begin + up }.Select(v => node.InverseTransformPoint(v + side)).ToArray(),
            triangles = sideA ? new[] { 0, 1, 2, 0, 2, 3 } : new[] { 0, 2, 1, 0, 3, 2 },
            uv = sideA ? new[] { new Vector2(1, 0), new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) } : new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
        };
        // Normals come from the winding chosen for the side, so they face the room on either side
        // of the wall.
        mesh.RecalculateNormals();
        return mesh;
    }

    public void setGuiZaoNiLayerByWallGUID(string wallGUID)
    {
    }

    /// <summary>
    /// 迷你模型换材质
    /// </summary>
    public MiniModelChangMaterial miniModelChangMaterial = new MiniModelChangMaterial();

    /// <summary>
    /// 运行设备：按平台取得
    /// </summary>
    public static MyDeviceType curDeviceType = Application.platform == RuntimePlatform.IPhonePlayer ? MyDeviceType.iPad
        : Application.platform == RuntimePlatform.Android ? MyDeviceType.Android
        : Application.platform == RuntimePlatform.WebGLPlayer ? MyDeviceType.WebGL : MyDeviceType.Windows;
}
