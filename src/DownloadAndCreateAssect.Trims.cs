/*
 * Builds the scene objects for floor borders (BoDaXian), waistlines, skirting lines and door,
 * window and hole placeholder boxes. For a border, CreateBoDaXianObj can first lay 3D cube
 * segments under the room's 3D floor node. It then makes sure a 2D group exists under
 * GlobalObject.lines, with one segment object per wall entry, and calls RefreshBoDaXian to place
 * and scale each segment from its two points. Segments are named by wall GUID, so refresh finds
 * their data again by name. Opening boxes are registered in loadingBoxs, _3DLoadingBoxDic and
 * waitingLoadDic before the model download is started with downloadAssetEnd as its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 3D 中的波打线、腰线、踢脚线与门窗洞加载框
/// </summary>
public partial class DownloadAndCreateAssect : MonoBehaviour
{
    /// <summary>
    /// 波打线宽度（毫米）
    /// </summary>
    const float boDaXianWidth = 100;

    /// <summary>
    /// 创建波打线：每段一个对象（以段 GUID 命名，可拖动），在平面层 GlobalObject.lines 下；3D 中也铺在房间的 3D 地面上
    /// </summary>
    public void CreateBoDaXianObj(BoDaXianDto dto, bool is3D, bool isGo3D)
    {
        // The 3D pass runs on its own terms: it returns without doing anything when the room has
        // no 3D floor or a group for this GUID already sits under the floor's parent.
        if (is3D)
            CreateBoDaXian3D(dto);
        // Segments are created only when no 2D group for this border exists, so calling this again
        // adds no duplicates; isGo3D is not read here.
        if (getBoDaXianGroupObjs(dto).Count == 0)
        {
            GameObject group = new GameObject("BoDaXian_" + dto.GUID);
            group.transform.SetParent(GlobalObject.lines.transform, false);
            foreach (BoDaXianWallDto wallDto in dto.BoDaXianWallList)
            {
                GameObject segment = new GameObject(wallDto.GUID);
                segment.transform.SetParent(group.transform, false);
                // The material name carries the border's floor product ID, or an empty string when
                // FloorTex is null.
                segment.AddComponent<MeshRenderer>().material.name = dto.FloorTex == null ? "" : dto.FloorTex.ProductID;
                segment.AddComponent<BoxCollider>();
                segment.AddComponent<FurnitureInfo3D>().boDaXianDto = dto;
                segment.AddComponent<DragBodaxian>();
            }
        }
        // Refresh runs for both new and existing groups, so calling this again after points move
        // lays the existing segments out again.
        RefreshBoDaXian(dto, true);
    }

    /// <summary>
    /// 按波打线数据摆放各段：两点之间、宽度 boDaXianWidth
    /// </summary>
    public void RefreshBoDaXian(BoDaXianDto dto, bool isEnd)
    {
        // Every group with a matching name is laid out the same way, because getBoDaXianGroupObjs
        // returns a list.
        foreach (GameObject group in getBoDaXianGroupObjs(dto))
        {
            foreach (Transform segment in group.transform)
            {
                // The segment's name was set to its wall GUID at creation, and that name is the
                // only link back to its wall and point data.
                BoDaXianWallDto wallDto = getBoDaXianWallDto(segment.name, dto);
                BoDaXianPointDto from = getBoDaXianPointDto(wallDto.BeginPointGUID, dto);
                BoDaXianPointDto to = getBoDaXianPointDto(wallDto.EndPointGUID, dto);
                // The segment is centred on the midpoint and the width is added on both axes. For
                // example, points (0,0) and (2000,0) give position (1000,0,0) and scale
                // (2100,100,1): the strip is boDaXianWidth thick and overruns each end by half
                // that width.
                segment.localPosition = new Vector3((float)(from.X + to.X) / 2, (float)(from.Y + to.Y) / 2, 0);
                segment.localScale = new Vector3(Mathf.Abs((float)(to.X - from.X)) + boDaXianWidth, Mathf.Abs((float)(to.Y - from.Y)) + boDaXianWidth, 1);
            }
        }
    }

    /// <summary>
    /// 3D 波打线：房间 3D 地面的节点下（与地面一起清除），每段一块（以段 GUID 命名）：两点之间、宽 boDaXianWidth、厚 1 毫米（米），贴其产品的贴图
    /// </summary>
    void CreateBoDaXian3D(BoDaXianDto dto)
    {
        GameObject ceil, floor;
        ShareMethods.GetRoom3DCeilAnd3DFloorByRoomGUID(dto.RoomGUID, out ceil, out floor);
        // Checking for a group under the floor's parent keeps a second 3D set from being built for
        // the same border.
        if (floor == null || ShareMethods.GetSubGameObjectBySubName(floor.transform.parent.gameObject, "BoDaXian_" + dto.GUID) != null)
            return;
        GameObject group = new GameObject("BoDaXian_" + dto.GUID);
        group.transform.SetParent(floor.transform.parent, false);
        foreach (BoDaXianWallDto wallDto in dto.BoDaXianWallList)
        {
            BoDaXianPointDto from = getBoDaXianPointDto(wallDto.BeginPointGUID, dto), to = getBoDaXianPointDto(wallDto.EndPointGUID, dto);
            GameObject segment = GameObject.CreatePrimitive(PrimitiveType.Cube);
            segment.name = wallDto.GUID;
            segment.transform.SetParent(group.transform, false);
            // Plan X and Y map to scene X and Z, and both are divided by ShareMethods.exceptNum.
            // The same points (0,0) to (2000,0) give localPosition (1000,0,0)/exceptNum and scale
            // (2100,1,100)/exceptNum, so the cube is 1 unit thick before the division.
            segment.transform.localPosition = new Vector3((float)(from.X + to.X) / 2, 0, (float)(from.Y + to.Y) / 2) / ShareMethods.exceptNum;
            segment.transform.localScale = new Vector3(Mathf.Abs((float)(to.X - from.X)) + boDaXianWidth, 1, Mathf.Abs((float)(to.Y - from.Y)) + boDaXianWidth) / ShareMethods.exceptNum;
            //贴图已下载时回调即刻执行，按段的世界尺寸算 UV，故先摆好
            if (dto.FloorTex != null && !string.IsNullOrEmpty(dto.FloorTex.ProductID))
                DrawRoomScript.SetSurfaceProductTexture(segment, dto.FloorTex.ProductID, () =>
                {
                    // This runs after the texture is assigned. The tile size comes from the border
                    // data, and this segment's mesh is rebuilt to match it.
                    float width, height;
                    ChangeFloorMaterial.getFloorWidthAndHeight(dto, out width, out height);
                    ShareMethods.Refresh3DFloorMesh(segment, width, height, true);
                });
        }
    }

    /// <summary>
    /// Linear search by GUID; List.Find returns null when no wall matches.
    /// </summary>
    public BoDaXianWallDto getBoDaXianWallDto(string guid, BoDaXianDto dto)
    {
        return dto.BoDaXianWallList.Find(wall => wall.GUID == guid);
    }

    /// <summary>
    /// Linear search by GUID; List.Find returns null when no point matches.
    /// </summary>
    public BoDaXianPointDto getBoDaXianPointDto(string guid, BoDaXianDto dto)
    {
        return dto.BoDaXianPointList.Find(point => point.GUID == guid);
    }

    /// <summary>
    /// Only direct children of GlobalObject.lines with the exact name "BoDaXian_" + GUID are
    /// returned, so the 3D group of the same name under the floor's parent is never included.
    /// </summary>
    public List<GameObject> getBoDaXianGroupObjs(BoDaXianDto dto)
    {
        List<GameObject> groups = new List<GameObject>();
        foreach (Transform child in GlobalObject.lines.transform)
            if (child.name == "BoDaXian_" + dto.GUID)
                groups.Add(child.gameObject);
        return groups;
    }

    /// <summary>
    /// 门或窗的加载框：在其墙上的位置与尺寸，以 "GUID_3D" 命名（占位框预制体 ga2DBox：可点选、删除）；下载其模型，下载完成后由模型替换（CreateOpeningGobj）
    /// </summary>
    public IEnumerator CreateDoorWinBoxIn3D(RoomWallDoorDto door, RoomWallWindowDto window, Products proDto, Dictionary<string, RoomPointDto> pointDic)
    {
        // A non-null door takes precedence; otherwise the window is used. The kind values 1 and 2
        // index openingKinds.
        if (door != null)
            CreateOpeningBox(door.gUID, door.wallGUID, door, 1, proDto, pointDic);
        else
            CreateOpeningBox(window.gUID, window.wallGUID, window, 2, proDto, pointDic);
        // All the work happens synchronously before the first yield; yield break only lets callers
        // start this with StartCoroutine.
        yield break;
    }

    public IEnumerator CreateHoleLoadingBoxIn3D(RoomWallHoleDto hole, Products proDto, Dictionary<string, RoomPointDto> pointDic)
    {
        // Kind 3 selects "hole" in openingKinds.
        CreateOpeningBox(hole.gUID, hole.wallGUID, hole, 3, proDto, pointDic);
        yield break;
    }

    /// <summary>
    /// 门（1）、窗（2）、洞（3）的占位框在 loadingBoxs 中的种类，也是其模型名的后缀
    /// </summary>
    static readonly string[] openingKinds = { "", "door", "window", "hole" };

    /// <summary>
    /// Returns without registering anything or starting a download when either the wall object or
    /// the wall data is missing. The box is instantiated as a child of the wall object.
    /// </summary>
    void CreateOpeningBox(string gUID, string wallGUID, object dto, int kind, Products proDto, Dictionary<string, RoomPointDto> pointDic)
    {
        GameObject wallObj = ShareMethods.getWallObjectByGUID(wallGUID);
        RoomWallDto wall = ShareMethods.GetWallDataByGUID(wallGUID);
        if (wallObj == null || wall == null)
            return;
        GameObject box = Instantiate(CHouse2D.cHouse2D.ga2DBox, wallObj.transform);
        box.name = gUID + "_3D";
        box.GetComponent<Renderer>().material.name = proDto.ID;
        box.GetComponent<LoadingBoxDto>().proID = proDto.ID;
        // pointDic must contain both wall endpoint GUIDs; otherwise the dictionary indexer throws
        // KeyNotFoundException.
        Create3DDoorWinHoleGobj.Set3DDoorWinHoleTransform(box, dto, kind, pointDic[wall.BeginPointGUID], pointDic[wall.EndPointGUID], proDto);
        // Index assignment replaces any earlier entry for the same opening GUID instead of
        // throwing.
        loadingBoxs[gUID] = openingKinds[kind];
        _3DLoadingBoxDic[gUID] = box;
        waitingLoadDic[gUID] = proDto.ID;
        // Model index 0 is requested, and the opening GUID goes along as waitingGUID, so
        // downloadAssetEnd receives it back.
        DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, 0, downloadAssetEnd, null, gUID);
    }

    /// <summary>
    /// 墙上的腰线：每条未删除的腰线一个对象（以腰线 GUID 命名）
    /// </summary>
    public void RefreshYaoXian(RoomWallDto wall, bool isRefresh)
    {
        // The GUID lookup under yaoXianParent makes repeated refreshes idempotent, and entries
        // with DeleteStatus 1 are skipped.
        foreach (YaoXianDto yaoXian in wall.YaoXianList)
            if (yaoXian.DeleteStatus != 1 && ShareMethods.GetSubGameObjectBySubName(GlobalObject.yaoXianParent, yaoXian.GUID) == null)
                new GameObject(yaoXian.GUID).transform.SetParent(GlobalObject.yaoXianParent.transform, false);
    }

    /// <summary>
    /// 柱子上的腰线
    /// </summary>
    public void CreateYaoXianGObjToZhuZi(RoomProductDto product)
    {
        // A null column waistline list is treated as empty.
        foreach (YaoXianDto yaoXian in product.zhuZiYaoXianList ?? new List<YaoXianDto>())
            if (yaoXian.DeleteStatus != 1 && ShareMethods.GetSubGameObjectBySubName(GlobalObject.yaoXianParent, yaoXian.GUID) == null)
                new GameObject(yaoXian.GUID).transform.SetParent(GlobalObject.yaoXianParent.transform, false);
    }

    public void DeleteYaoxianByRoomProDto(RoomProductDto product)
    {
        // Every object under yaoXianParent whose name matches each GUID is removed;
        // DestroyImmediate removes it within this call rather than at the end of the frame.
        foreach (YaoXianDto yaoXian in product.zhuZiYaoXianList)
            foreach (GameObject obj in ShareMethods.GetSubGameObjectsBySubName(GlobalObject.yaoXianParent, yaoXian.GUID))
                DestroyImmediate(obj);
    }

    /// <summary>
    /// 踢脚线产品在其墙 A 面生成踢脚线（以 "墙GUID_TiJiaoXian1a" 命名）
    /// </summary>
    public void CreateTiJiaoXianAndDingXianByRoomProDto(RoomProductDto product, GameObject holder)
    {
        // There is one object per wall per holder, so a second call for the same wall and holder
        // adds nothing.
        if (ShareMethods.GetSubGameObjectBySubName(holder, product.wallGUID + "_TiJiaoXian1a") == null)
            new GameObject(product.wallGUID + "_TiJiaoXian1a").transform.SetParent(holder.transform, false);
    }

    public void DeleteTiJiaoXianAndDingXianByRoomProDto(RoomProductDto product)
    {
        GameObject holder = ShareMethods.GetProduct3DGObj(product.gUID);
        // The name fragment "_TiJiaoXian" also matches the "_TiJiaoXian1a" objects created above,
        // under the product's own 3D object.
        foreach (GameObject obj in ShareMethods.GetSubGameObjectsBySubName(holder, "_TiJiaoXian"))
            DestroyImmediate(obj);
    }
}
