/*
 * Sets up the design scene. Start switches to 2D, sets the factory hard-finish flags, and then
 * either draws an empty layout or loads the saved solution JSON. ReadHouseJson deserializes the
 * solution into ShareMethods.currentProgramData and gathers every product ID the plan refers to.
 * It stores their details in the local database before any 2D room or product is drawn. The static
 * SetSurfaceProductTexture and the floor, ceiling and wall texture coroutines put downloaded
 * product textures on 3D surfaces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DestMath;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class DrawRoomScript : MonoBehaviour
{
    public static DrawRoomScript drawRoomScript;

    /// <summary>
    /// 当前保存是否为另存为工厂硬装
    /// </summary>
    [HideInInspector]
    public bool isSaveAsFacHard = false;

    /// <summary>
    /// 是否显示工厂硬装提示
    /// </summary>
    [HideInInspector]
    public bool isDisplayFacHard = false;

    /// <summary>
    /// 2D 户型的父节点
    /// </summary>
    public GameObject houseParent;

    /// <summary>
    /// 几何计算
    /// </summary>
    public ShareMath shareMathD = new ShareMath();

    /// <summary>
    /// 读取方案文件的协程
    /// </summary>
    public Coroutine readJsonCoroutine;

    private void Awake()
    {
        drawRoomScript = this;
    }

    /// <summary>
    /// 进入设计场景（2D 视图）：工厂硬装方案显示其提示；新建设计画空户型，打开已有方案时读取方案文件
    /// </summary>
    private void Start()
    {
        ShareMethods.is3D = false;
        // The hint is shown only when an existing solution marked as factory hard finish is
        // opened; save-as-factory also requires openExistingStateID to be 1.
        isDisplayFacHard = !PCController.isNewBuildBtnClick && PCController.openExistingDisplayFactoryHard;
        isSaveAsFacHard = isDisplayFacHard && PCController.openExistingStateID == 1;
        UIBaseManger.GetWindow<TopOpratePanel>().facHardTip.SetActive(isDisplayFacHard);
        // A new build draws at once and never reads JSON.
        if (PCController.isNewBuildBtnClick)
            Draw2DHouse();
        else
            readJsonCoroutine = StartCoroutine(ReadHouseJson(PCController.openExistingSolution.JsonUrl));
    }

    /// <summary>
    /// 读取方案文件与其用到的产品，然后画 2D 户型
    /// </summary>
    IEnumerator ReadHouseJson(string jsonUrl)
    {
        UnityWebRequest request = UnityWebRequest.Get(jsonUrl);
        yield return request.SendWebRequest();
        // On a failed request a toast is shown and nothing is drawn.
        if (request.result != UnityWebRequest.Result.Success)
        {
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("没有正确加载到样板间");
            yield break;
        }
        ShareMethods.currentProgramData = JsonConvert.DeserializeObject<HouseLayoutSolutionDto>(request.downloadHandler.text);
        HouseLayoutSolutionDto house = ShareMethods.currentProgramData;
        // Collected IDs cover room products, floor and ceiling textures, border floor textures,
        // wall A-side textures and door, window and hole products. Nulls and empty strings are
        // dropped and duplicates merged, so two rooms with the same floor texture yield one ID.
        List<string> productIDs = house.RoomProductDtoList.Select(product => product.productID)
            .Concat(house.RoomList.SelectMany(room => new[] { room.floorTextureID, room.ceilingTextureID }.Concat(room.BoDaXianList.Select(boDaXian => boDaXian.FloorTex == null ? null : boDaXian.FloorTex.ProductID))))
            .Concat(house.WallList.Select(wall => wall.WallmeshATextureID))
            .Concat(house.WallList.SelectMany(wall => wall.WallDoorList.Select(door => door.doorProductID).Concat(wall.WallWindowList.Select(win => win.doorProductID)).Concat(wall.WallHoleList.Select(hole => hole.doorProductID))))
            .Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
        // Details are requested only when at least one ID exists. They are stored only when both
        // the request and the operation succeed; drawing goes ahead either way.
        if (productIDs.Count > 0)
            yield return PCController.pcController.GetProductDetailController(productIDs, false, (isSuccess, data) =>
            {
                if (isSuccess && data.IsOperationSuccess)
                    PCDatabase.pcDatabase.insertProductByServiceResponseDatas(data.Result.Products);
            });
        readJsonCoroutine = null;
        // Drawing starts only after the details request has finished, so product data is available
        // while drawing.
        Draw2DHouse();
    }

    /// <summary>
    /// 2D 户型：每个房间一个节点（以 GUID 命名），其轮廓（地面的三角形，平面图坐标，与顶视图同）为碰撞体，NGUI 点击选中
    /// </summary>
    void Draw2DHouse()
    {
        // Null rooms and rooms with DeleteStatus 1 are skipped.
        foreach (RoomDto room in ShareMethods.currentProgramData.RoomList.Where(room => room != null && room.DeleteStatus != 1))
        {
            GameObject roomObj = new GameObject(room.gUID);
            roomObj.transform.SetParent(houseParent.transform, false);
            Vector2[] outline = ShareMethods.ReturnRoomPointDto(room.PointGUIDList).ToArray();
            // Outline points become Vector3 with z = 0, so the collider lies in the XY plane, and
            // it is triangulated for the MeshCollider used for clicks.
            roomObj.AddComponent<MeshCollider>().sharedMesh = new Mesh { vertices = outline.Select(point => (Vector3)point).ToArray(), triangles = ShareMethods.TriangulateOutline(outline) };
            // Each listener captures its own room, because a C# foreach variable is fresh on every
            // iteration.
            UIEventListener.Get(roomObj).onClick = go => TapSelectRoom(room);
        }
        //产品：缓存中有顶视图的直接显示，否则显示占位框并下载顶视图
        foreach (RoomProductDto product in ShareMethods.currentProgramData.RoomProductDtoList.Where(product => product != null && product.DeleteStatus != 1))
            DownloadAndCreateAssect.downloadAndCreateAssect.createProductGObj2D(product);
    }

    /// <summary>
    /// 选中房间
    /// </summary>
    public void TapSelectRoom(RoomDto room)
    {
        // Only the GUID of the selected room is stored.
        ShareMethods.currentClickRoomGUID = room.gUID;
    }

    /// <summary>
    /// 3D 户型
    /// </summary>
    public CHouse3D cHouse3D => CHouse3D.cHouse3D;

    public SendLogController mySendLogController = new SendLogController();

    /// <summary>
    /// 进入 3D 的协程
    /// </summary>
    public Coroutine go3DCoroutine;

    public AppMode AppCurrentMode;

    /// <summary>
    /// 正在设置临摹底图 / 临摹底图是否显示 / 正在画房间 / 正在拖动点或墙
    /// </summary>
    public bool facsimileStart;
    public bool facsimileState;
    public bool isDrawRoom;
    public bool isMovePointOrWall;
    public bool isLoadHouseFromData;
    public bool load2DOrGo3DScene;

    /// <summary>
    /// 公司所属行业（"办公"、"民用"），决定默认地面
    /// </summary>
    public string UserCompanyRange = "民用";

    /// <summary>
    /// 当前房间的地台数
    /// </summary>
    public int CurRoomhasDiTai;

    /// <summary>
    /// 墙面产品、造型墙产品的类别
    /// </summary>
    public List<string> wallCategorys = new List<string> { "22120", "22140" };
    public List<string> modelingWallCategorys = new List<string>();

    /// <summary>
    /// 本次进入 3D 已创建的门窗洞
    /// </summary>
    public List<string> Go3DIsCreateDoorWin = new List<string>();

    /// <summary>
    /// 已作为相邻房间创建的房间
    /// </summary>
    public List<RoomDto> dontRenderRoom = new List<RoomDto>();

    /// <summary>
    /// 拖动时跟随鼠标的对象
    /// </summary>
    public GameObject followMouseGObj;

    /// <summary>
    /// 结束画房间
    /// </summary>
    public void EndDrawRoom()
    {
        isDrawRoom = false;
    }

    /// <summary>
    /// 地面、天花的贴图：地面按所选产品（贴图按其尺寸平铺），无产品时为默认地面；天花有所选产品时用其贴图
    /// </summary>
    IEnumerator SetChoose3DCeilingFloorTexture(RoomDto room)
    {
        GameObject ceil, floor;
        // Either object may come back null, and each is handled on its own.
        ShareMethods.GetRoom3DCeilAnd3DFloorByRoomGUID(room.gUID, out ceil, out floor);
        if (floor != null)
        {
            if (string.IsNullOrEmpty(room.floorTextureID))
                ChangeFloorMaterial.changeFloorMaterial(floor, room);
            else
                SetSurfaceProductTexture(floor, room.floorTextureID, () =>
                {
                    float width, height;
                    ChangeFloorMaterial.getFloorWidthAndHeight(room, out width, out height);
                    // After the texture arrives, the tile size comes from the room and the floor
                    // mesh is rebuilt for it; the ceiling gets no such tiling step.
                    ShareMethods.Refresh3DFloorMesh(floor, width, height, true);
                });
        }
        if (ceil != null && !string.IsNullOrEmpty(room.ceilingTextureID))
            SetSurfaceProductTexture(ceil, room.ceilingTextureID);
        yield break;
    }

    /// <summary>
    /// 面（地面、天花、波打线）的材质以产品 ID 命名，并下载该产品的贴图贴上（然后 tiled）；产品未知或下载失败时保持原材质
    /// </summary>
    public static void SetSurfaceProductTexture(GameObject surface, string productID, System.Action tiled = null)
    {
        // The material is renamed even when the product is unknown or the download fails, so the
        // name records the choice either way; the surface must have a Renderer.
        surface.GetComponent<Renderer>().material.name = productID;
        Products product = CSencesController.Instance.fnGetProducts(productID);
        // When the product is not found, nothing more happens and the current texture stays.
        if (product != null)
            CHouse3D_DragObject.current.DownLoadMakeup(product, surface, tex =>
            {
                surface.GetComponent<Renderer>().material.mainTexture = tex;
                if (tiled != null)
                    tiled();
            });
    }

    /// <summary>
    /// 墙面贴图：有墙面产品的墙，其各块的材质以该产品命名，带产品时（第二遍）贴其贴图；其余为默认墙面材质
    /// </summary>
    IEnumerator SetAllWallTexture(List<RoomWallDto> walls, Dictionary<string, Products> proDic = null)
    {
        // A null wall list is treated as empty; walls with no scene object or no texture ID are
        // skipped.
        foreach (RoomWallDto wall in walls ?? new List<RoomWallDto>())
        {
            GameObject wallObj = ShareMethods.getWallObjectByGUID(wall.gUID);
            if (wallObj == null || string.IsNullOrEmpty(wall.WallmeshATextureID))
                continue;
            // Piece material names are set on every pass, with or without a product dictionary.
            CHouse3D.GetWallPieces(wall).ForEach(piece => piece.material.name = wall.WallmeshATextureID);
            // The texture is fetched only when proDic is non-null; the dictionary's contents are
            // not read here. A pass with null only sets names, and a later pass with a dictionary
            // downloads.
            Products product = proDic == null ? null : CSencesController.Instance.fnGetProducts(wall.WallmeshATextureID);
            //贴到贴图下载完成时墙的各块上（墙可能已按门窗重建）
            if (product != null)
                CHouse3D_DragObject.current.DownLoadMakeup(product, wallObj, tex => CHouse3D.GetWallPieces(wall).ForEach(piece => piece.material.mainTexture = tex));
        }
        yield break;
    }

    /// <summary>
    /// 是否显示家具尺寸、墙长
    /// </summary>
    [HideInInspector]
    public bool IsFurnitureSizeShow = false;
    [HideInInspector]
    public bool IsLengthShow = false;

    /// <summary>
    /// 家具尺寸标注的显示
    /// </summary>
    public void SetSingleFurnitureSize(GameObject sizeObj, GameObject furniture, bool isShow)
    {
    }

    /// <summary>
    /// 可在四周摆椅子的桌子分类（餐桌）
    /// </summary>
    public List<string> aroundTableCategorys = new List<string> { "13" };

    /// <summary>
    /// 客户额外合作的公司（其产品在搭配页显示新标记）
    /// </summary>
    public List<int> CustomerExtraCompanyIDs = new List<int>();
}
