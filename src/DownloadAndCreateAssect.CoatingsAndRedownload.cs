/*
 * Shows placeholder loading boxes for products whose model or texture assets are still
 * downloading, and builds the 3D objects for GuiZaoNi products placed on walls. The success
 * callback for a product-details request stores the returned products and calls
 * ReDownloadLoadingBox. ReDownloadProductByGUID clears any existing boxes for a GUID and draws new
 * ones in whichever 2D or 3D view is active. CreateProductGZNDataWithAllWall makes one
 * RoomProductDto per target object, CreateGuiZaoNiProLoadingBox shows a 3D box for each and starts
 * one asset download, and the CreateGuiZaoNiShangPin3DGobj coroutine replaces the pending
 * products' boxes with built objects. The GUID-keyed dictionaries and lists below carry state
 * between these steps, and the DownloadBoxExtensions helpers tint entries or remove them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Action = System.Action;

#region Switch_Area()
public partial class DownloadAndCreateAssect : MonoBehaviour
{

    //业务方法响应调用方法2 20200915
    private void GetProductModelsSuccessCallback(string str,string userInfoStr="")
    {
        // Handles a successful product-details response. The response needs IsOperationSuccess, a
        // non-null user info object and a non-null Models list on its first product. Only then are
        // the products written to PCDatabase and ReDownloadLoadingBox called with the GUID from
        // user info. Any failed check shows the localized failure toast instead, including an
        // empty or null Products list.
        Debug.Log("GetProductModelsSuccessCallback Success");
        var _userInfoStr = JsonConvert.DeserializeObject<CallModelAPIUserInfo>(userInfoStr);
        bool iSShowErrorMessage = false;
        GetProductDetailsResponseData getProductModelsDto = JsonConvert.DeserializeObject<GetProductDetailsResponseData>(str);
        string proGUID = "";
        // proGUID stays empty unless this branch runs, but it is only used on the non-error path,
        // which needs this branch to have run.
        if (getProductModelsDto.IsOperationSuccess && _userInfoStr != null)
        {
            proGUID = _userInfoStr.GUIDStr;
            var _models = getProductModelsDto.Result.Products != null && getProductModelsDto.Result.Products.Count > 0
                ? getProductModelsDto.Result.Products[0].Models
                : null;
            if (_models != null)
            {
                PCDatabase.pcDatabase.insertProductByServiceResponseDatas(getProductModelsDto.Result.Products);
            }
            else
            {
                iSShowErrorMessage = true;
            }
        }
        else
        {
            iSShowErrorMessage = true;
        }

        if (iSShowErrorMessage)
        {
            string noticeStr = MultilingualController.GetLocalizationStringByKey("模型数据获取失败");
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS(noticeStr);
        }
        else
        {
            Debug.Log($"GetProductModelsSuccessCallback Success proGUID = {proGUID}");
            ReDownloadLoadingBox(proGUID);
        }
    }

    /// <summary>
    /// Failure counterpart of the callback above; it ignores both arguments and shows the same
    /// localized failure toast.
    /// </summary>
    private void GetProductModelsFailCallback(string str,string userInfoStr = "")
    {
        Debug.Log("GetProductModelsFailCallback Fail");
        string noticeStr = MultilingualController.GetLocalizationStringByKey("模型数据获取失败");
        CSencesController.Instance.fnNewAlertCommonToast3DToIOS(noticeStr);
    }
    
    
    /// <summary>
    /// Maps the GUID of each product whose assets are still pending to its productID (see
    /// CreateGuiZaoNiProLoadingBox). Entries are removed when the product's 3D object is built or
    /// its boxes are re-created.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, string> waitingLoadDic = new Dictionary<string, string>();
    /// <summary>
    /// Loading-box GameObjects keyed by product GUID, one dictionary per view. Removing them
    /// through the Destroy extension also destroys the box.
    /// </summary>
    public Dictionary<string, GameObject> _2DLoadingBoxDic = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> _3DLoadingBoxDic = new Dictionary<string, GameObject>();
    public Dictionary<string, RoomWallDoorDto> _doorDtoDic = new Dictionary<string, RoomWallDoorDto>();
    public Dictionary<string, RoomWallWindowDto> _winDtoDic = new Dictionary<string, RoomWallWindowDto>();
    public Dictionary<string, RoomWallHoleDto> _holeDtoDic = new Dictionary<string, RoomWallHoleDto>();

    /// <summary>
    /// Private and not read or written by any method shown in this part of the class.
    /// </summary>
    Dictionary<string, List<string>> groupDownloadProIDs = new Dictionary<string, List<string>>();
    public Dictionary<string, List<GameObject>> downLoadWallTextureGObjs =
        new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Set of GUIDs that currently have a loading box, with "product" as the value.
    /// ReDownloadProductByGUID only clears and re-creates boxes for GUIDs listed here.
    /// </summary>
    public Dictionary<string, string> loadingBoxs = new Dictionary<string, string>();
    float doorWinBoxFixNum = 10f;
    public string boDaXianProID = "";

    bool isOne = true;
    
    #region 创建2D空间产品

    /// <summary>
    /// Wall GuiZaoNi products created by CreateProductGZNDataWithAllWall whose 3D objects have not
    /// been built yet. CreateGuiZaoNiShangPin3DGobj removes each entry once it builds the object.
    /// </summary>
    public List<YaoXianDto> allYaoXianDtoList = new List<YaoXianDto>();
    /// <summary>
    /// GUIDs of wall-placed products added during creation and removed after the 3D object is
    /// built, so an entry here marks a product still being set up.
    /// </summary>
    public List<string> checkPointWallProList = new List<string>();

    int Stencil = 2;
    int RenderQueen = 2000;
    
    /// <summary>
    /// Light grey at 60 percent alpha for a box, and opaque dark grey for its border.
    /// </summary>
    Color loadingboxErrorColor = new Color(216 / 255f, 216 / 255f, 216 / 255f, 0.6f);
    Color loadingboxBorderErrorColor = new Color(51 / 255f, 51 / 255f, 51 / 255f, 1);

    /// <summary>
    /// Re-creates the placeholder for one product. Any box already listed in loadingBoxs is
    /// destroyed first, with its showDeleteBtn setting kept. The product is then looked up and a
    /// new box is drawn in the current view. When a 2D box existed, the 3D box is built by the
    /// CreateProLoadingBox coroutine; otherwise it is built at once by CreateProLoadingBoxIn3D.
    /// Returns the looked-up product data, or null when the GUID is unknown; in that case nothing
    /// is drawn.
    /// </summary>
    public RoomProductDto ReDownloadProductByGUID(string guid,bool isCreateGroupPro=false)
    {
        bool isDrop = false;
        bool showDeleteBtn = true;
        //删掉原模型占位框
        if (loadingBoxs.ContainsKey(guid))
        {
            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("DeleteLoadingBox 2");
        
            // The part of the GUID before the first underscore; for "abc_2" this is "abc". A GUID
            // with no underscore gives back the whole GUID, so the prefix lookups below find
            // nothing after the full-GUID entry is gone.
            var isPeiJian = guid.Split('_')[0];

            if (_2DLoadingBoxDic.ContainsKey(guid))
            {
                // Records that a 2D box existed. This later selects the coroutine path for
                // building the 3D box.
                isDrop = true;
                var go = _2DLoadingBoxDic[guid];
                if (go != null)
                {
                    var info = go.GetComponent<LoadingBoxDto>();
                    if (info != null)
                    {
                        showDeleteBtn = info.showDeleteBtn;
                    }
                }
                // Removes the dictionary entry and destroys the box. Unity destroys the object at
                // the end of the frame, not right away.
                _2DLoadingBoxDic.Destroy(guid);
            }
            if (_2DLoadingBoxDic.ContainsKey(isPeiJian))
            {
                _2DLoadingBoxDic.Destroy(isPeiJian);
            }

            if (_3DLoadingBoxDic.ContainsKey(guid))
            {
                var go = _3DLoadingBoxDic[guid];
                if (go != null)
                {
                    var info = go.GetComponent<LoadingBoxDto>();
                    if (info != null)
                    {
                        showDeleteBtn = info.showDeleteBtn;
                    }
                }
                _3DLoadingBoxDic.Destroy(guid);
            }
            if (_3DLoadingBoxDic.ContainsKey(isPeiJian))
            {
                _3DLoadingBoxDic.Destroy(isPeiJian);
            }
            // Only the pending entries are cleared here; the loadingBoxs entry for the GUID stays
            // in place.
            if (waitingLoadDic.ContainsKey(isPeiJian))
            {
                waitingLoadDic.Destroy(isPeiJian);
            }
            if (waitingLoadDic.ContainsKey(guid))
            {
                waitingLoadDic.Destroy(guid);
            }
        }
        //重新下载对应模型展示占位框,并获取模型文件
        
        
        var proDto = ShareMethods.GetProductDataByGUID(guid);
       
        if (proDto != null)
        {
            var csproductDto = CSencesController.Instance.fnGetProducts(proDto.productID);
            if (csproductDto != null)
            {
                if (ShareMethods.is3D)
                {
                    GameObject parentGroupGObj = null;
                    if (isCreateGroupPro)
                    {
                        HouseGroupProduct groupProDto = null;
                        HouseGroupProduct parentGroupProDto = null;
                        GroupController.Instance.GetProductInGroupAndLevel1Group(proDto.gUID, out groupProDto, out parentGroupProDto);
                        if (groupProDto != null)
                        {
                            parentGroupGObj = GroupController.Instance.getGroupNodeObjIn3D(groupProDto.GUID);
                        }
                    }
                    

                    // When both views had a box, the 3D box's showDeleteBtn value overwrites the
                    // one read from the 2D box.
                    if (isDrop)
                    {
                        StartCoroutine(CreateProLoadingBox(proDto, csproductDto, showDeleteBtn, parentGroupGObj));
                    }
                    else
                    {
                        CreateProLoadingBoxIn3D(proDto, csproductDto, showDeleteBtn,parentGroupGObj, true);
                    }
                }
                else
                {
                    // In 2D the box is created first and only then re-parented. When the product
                    // belongs to a group, the box moves under the group's 2D node.
                    GameObject gobj = CreateProLoadingBoxIn2D(proDto, csproductDto, false, showDeleteBtn);
                    if (isCreateGroupPro)
                    {
                        HouseGroupProduct groupProDto = null;
                        HouseGroupProduct parentGroupProDto = null;
                        GroupController.Instance.GetProductInGroupAndLevel1Group(proDto.gUID, out groupProDto, out parentGroupProDto);
                        if (groupProDto != null)
                        {
                            GameObject parentGroupGObj = GroupController.Instance.getGroupNodeObjIn2D(groupProDto.GUID);
                            gobj.transform.parent = parentGroupGObj.transform;
                            // coordinate has the form "x_y". Its two parts become the local
                            // position under the group node, with a z depth chosen by the
                            // product's sort.
                            float x = float.Parse(proDto.coordinate.Split('_')[0]);
                            float y = float.Parse(proDto.coordinate.Split('_')[1]);
                            if (csproductDto.proSort == ProduceSortList.defaultDiTanID)
                            {
                                gobj.transform.localPosition = new Vector3(x, y, ShareMethods.defaultDiTan2DZNum);
                            }
                            else if (csproductDto.proSort == ProduceSortList.defaultShiPinID)
                            {
                                gobj.transform.localPosition = new Vector3(x, y, ShareMethods.defaultShiPin2DZNum);
                            }
                            else
                            {
                                gobj.transform.localPosition = new Vector3(x, y, ShareMethods.defaultJiaJu2DZNum);
                            }
                        }
                    }
                }
            }
        }
        // The return value is the same whether or not a box was drawn, so a non-null result does
        // not mean the catalog lookup succeeded.
        return proDto;
    }

    /// <summary>
    /// Populated only for products dropped on an object whose parent is tagged WallParent.
    /// </summary>
    [HideInInspector]
    public List<RoomProductDto> allWallGuiZaoNiChanPin = new List<RoomProductDto>();
    
    
    /// <summary>
    /// Creates the room data for a GuiZaoNi product dropped on one or more objects and returns one
    /// RoomProductDto per target. It then shows their loading boxes, starts the asset download when
    /// isDownloadTex is true, and records one undo operation covering all of them. Returns null
    /// without changes when there is no target or proDto is null; fnDragProDontAdd reports which
    /// case happened.
    /// </summary>
    public List<RoomProductDto> CreateProductGZNDataWithAllWall(Products proDto, bool is3D, GameObject curHitObj,
        Vector3 curHitPoint, bool isDownloadTex = true)
    {
        ShareMethods.shareMethods.AddLogStrMessage("CreateProductData begin");

        var curHitObjList = new List<GameObject>();
        // Targets come from the drag's last-over list when it has any entries; curHitObj is used
        // only when that list is empty. Objects tagged Wall count only when named WallMesh_A or
        // WallMesh_B. Other non-null objects are always taken.
        if (DragProductToU3D.dragProductToU3D.lastoverList.Count > 0)
        {
            foreach (var item in DragProductToU3D.dragProductToU3D.lastoverList)
            {
                if (item != null)
                {
                    if (item.CompareTag("Wall"))
                    {
                        if (item.name == "WallMesh_A" || item.name == "WallMesh_B")
                        {
                            curHitObjList.Add(item);
                        }
                    }
                    else
                    {
                        curHitObjList.Add(item);
                    }
                }
            }
        }
        else if (curHitObj != null)
        {
            curHitObjList.Add(curHitObj);
        }
        
        if (curHitObjList.Count == 0 || proDto == null)
        {
            CSencesController.Instance.fnDragProDontAdd(true);
            return null;
        }
        CSencesController.Instance.fnDragProDontAdd(false);
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProductGZNDataWithAllWall 11");
        var _proDatas = new List<RoomProductDto>();
        // Every target gets its own GUID, but they all share the same hit-point coordinate and
        // product fields.
        foreach (var wallObj in curHitObjList)
        {
            var _proDto = new RoomProductDto();
            _proDto.isMiniVersion = proDto.isMiniVersion;
            if (proDto.proSort == ProduceSortList.defaultGuiZaoNiSuCai)
            {
                _proDto.guiZaoNiSuCaiColor = "255_255_255";
            }
            _proDto.gUID = Guid.NewGuid().ToString();
            _proDto.productID = proDto.ID;
            _proDto.isUserCreate = proDto.CanUseIn3D;
            _proDto.productPriceID = proDto.DefaultPriceID.ToString() ?? "";
            _proDto.categoryID = proDto.CategoryID;
            _proDto.price = proDto.DefaultFinallyPrice;
            _proDto.RoomDtoGuid = ShareMethods.currentClickRoomGUID;
            // Converts the 3D hit point to the 2D plan system by scaling x and z by exceptNum; the
            // result is stored as "x_y".
            var hitPoint2D = new Vector2(curHitPoint.x * ShareMethods.exceptNum, curHitPoint.z * ShareMethods.exceptNum);
            _proDto.coordinate = hitPoint2D.x + "_" + hitPoint2D.y;
            _proDto.GuiZaoNiAngel = 0;
            _proDto.setProMarginFloor(0f);
            // Only targets under a WallParent object are tied to a wall. That wall's GUID is the
            // parent's name, and the product takes the wall's angle from its endpoints. It also
            // gets houseHeight / 10 as its floor margin. Other targets keep angle 0 and margin 0
            // and are not added to allWallGuiZaoNiChanPin.
            if (wallObj.transform.parent != null && wallObj.transform.parent.tag == "WallParent")
            {
                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProductGZNDataWithAllWall 2");
                checkPointWallProList.Add(_proDto.gUID);
                _proDto.wallGUID = wallObj.transform.parent.name;
                var roomWall = ShareMethods.GetWallDataByGUID(_proDto.wallGUID);
                RoomPointDto pointA, pointB;
                ShareMethods.GetWallBeginAndEndPoint(roomWall, out pointA, out pointB);
                _proDto.angle = 0;
                if (pointA != null && pointB != null)
                {
                    Vector2 wA = new Vector2((float) pointA.x, (float) pointA.y);
                    Vector2 wB = new Vector2((float) pointB.x, (float) pointB.y);
                    var angle = DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(wA, wB);
                    _proDto.angle = angle;
                    _proDto.setProMarginFloor(ShareMethods.currentProgramData.houseHeight / 10);
                }
                
                //位置点计算放在生成的时候
                ChangeProduct.Instance.BespreadGuiZaoNiWithAllWall(roomWall, _proDto);
                // Queues the product so CreateGuiZaoNiShangPin3DGobj will build its 3D object once
                // the assets are ready.
                allWallGuiZaoNiChanPin.Add(_proDto);
            }
            _proDto.DeleteStatus = 0;
            _proDto.FlipStatus = "00";

            // Size and model IDs come from the first model and its first makeup. They are filled
            // in only when textures are to be downloaded.
            if (proDto.ModelList != null && proDto.ModelList.Count > 0&&isDownloadTex)
            {
                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProductGZNDataWithAllWall 3");
                _proDto.originalSize = proDto.ModelList[0].Length + "_" + proDto.ModelList[0].Weight + "_" +
                                       proDto.ModelList[0].Height;
                if (proDto.ModelList[0].ID != null)
                {
                    _proDto.ModelID = proDto.ModelList[0].ID.ToString();
                }

                if (proDto.ModelList[0].ModelMakeUPList[0].ID != null)
                {
                    _proDto.MakeupID = proDto.ModelList[0].ModelMakeUPList[0].ID.ToString();
                }
            }

            // Adds the product to the program data before a room is assigned. If no room
            // qualifies, it keeps currentClickRoomGUID as its room.
            ShareMethods.currentProgramData.RoomProductDtoList.Add(_proDto);

            // The product joins the first non-deleted room for which TriangleInPolygonOuter
            // returns false. Its GUID is added to that room's list only once, and the search stops
            // there either way.
            foreach (var room in ShareMethods.currentProgramData.RoomList)
            {
                if (room != null && room.DeleteStatus != 1)
                {
                    var inPointVec2 = new Vector2(hitPoint2D.x, hitPoint2D.y);
                    if (!ShareMethods.TriangleInPolygonOuter(room.WallGUIDList, inPointVec2))
                    {
                        _proDto.RoomDtoGuid = room.gUID;
                        if (room.RoomProductDtoGUIDList.Contains(_proDto.gUID))
                        {
                            break;
                        }
                        else
                        {
                            room.RoomProductDtoGUIDList.Add(_proDto.gUID);
                            break;
                        }
                    }
                }
            }
            _proDatas.Add(_proDto);
        }

        // Boxes and the download are started for all created products together after the loop, so
        // a single download covers every target.
        CreateGuiZaoNiProLoadingBox(_proDatas, proDto,isDownloadTex);
        
        //插入操作
        CHous3D_UndoAndRedo.Instance.InsertOperation(ThreeDUndoOrRedoType.AddGuiZaoNi, null, null, null, null, _proDatas);
        
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProductGZNDataWithAllWall end");
        return _proDatas;
    }


    /// <summary>
    /// Shows a 3D loading box for each product and registers it in loadingBoxs, _3DLoadingBoxDic
    /// and waitingLoadDic. With isDownloadTex it then requests the asset download once. That
    /// request carries the first product's GUID and downloadAssetEnd as its callback. No 2D box is
    /// kept: the temporary 2D object only supplies the position and name for the 3D box, then it is
    /// destroyed.
    /// </summary>
    public void CreateGuiZaoNiProLoadingBox(List<RoomProductDto> _proDatas, Products proDto, bool isDownloadTex = true)
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateGuiZaoNiProLoadingBox start");
        foreach (var _proDto in _proDatas)
        {
            var x = float.Parse(_proDto.coordinate.Split('_')[0]);
            var y = float.Parse(_proDto.coordinate.Split('_')[1]);
            
            GameObject go2D = null;
            GameObject go3D = null;

            // The 2D object sits at the product's plan coordinate at furniture depth and is named
            // with the product GUID. Both values feed fnStartLoadBoxIn3D below.
            go2D = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D.ga2DBox); //出现占位框   
            var _loadingBoxDto = go2D.GetComponent<LoadingBoxDto>();
            if (_loadingBoxDto != null)
            {
                _loadingBoxDto.proID = _proDto.productID;
            }
            Model3DLayer.set2DGObjLayer(go2D.transform.GetChild(0).gameObject);
            go2D.transform.localPosition = new Vector3(x, y, ShareMethods.defaultJiaJu2DZNum);
            go2D.transform.eulerAngles = new Vector3(-90, -90f, -90);
            float w = 0, h = 0;
            if (ShareMethods.shareMethods.CheckRoomProductIsPinHua(_proDto))
            {
                // Products that CheckRoomProductIsPinHua accepts are sized from realSize. Others
                // use the first model's length and weight, truncated to int, or 100 by 100 when no
                // texture is downloaded or the product has no model.
                w = float.Parse(_proDto.realSize.Split('_')[0])  / ShareMethods.furnitureScale;
                h = float.Parse(_proDto.realSize.Split('_')[1]) / ShareMethods.furnitureScale;
            }
            else if(isDownloadTex && proDto.ModelList != null && proDto.ModelList.Count > 0)
            {
                w = (int) (proDto.ModelList[0].Length/ ShareMethods.furnitureScale);
                h = (int) (proDto.ModelList[0].Weight / ShareMethods.furnitureScale);
            }else
            {
                w = 100;
                h = 100;
            }
            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateGuiZaoNiProLoadingBox 1");
            // The y scale is fixed at 5; w and h give the footprint, for example w = 100, h = 100
            // when no model data is used.
            go2D.transform.localScale = new Vector3(w, 5, h);
            go2D.name = _proDto.gUID; 
            go2D.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
            if (!loadingBoxs.ContainsKey(_proDto.gUID))
            {
                loadingBoxs.Add(_proDto.gUID, "product");
            }
            // The 2D local x and y passed here place the 3D box; the box's size comes from the
            // product's ModelLength, ModelWidth and ModelHeight.
            var _2Dpos = new Vector2(go2D.transform.localPosition.x, go2D.transform.localPosition.y);
            CHouse2D.cHouse2D.fnStartLoadBoxIn3D(proDto, _2Dpos, null,
                out go3D, go2D.name, _proDto.marginFloor, proDto.ModelLength, proDto.ModelWidth,
                proDto.ModelHeight);
            var _3DloadingBoxDto = go3D.GetComponent<LoadingBoxDto>();
            if (_3DloadingBoxDto != null)
            {
                _3DloadingBoxDto.proID = _proDto.productID;
            }
            go3D.transform.localScale = new Vector3(1f, 1f, 1f);
            go3D.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
            // DestroyImmediate removes the 2D object now, within this call, and it is never added
            // to _2DLoadingBoxDic.
            GameObject.DestroyImmediate(go2D);
            if (!_3DLoadingBoxDic.ContainsKey(_proDto.gUID))
            {
                _3DLoadingBoxDic.Add(_proDto.gUID, go3D);
            }

            if (!waitingLoadDic.ContainsKey(_proDto.gUID))
            {
                waitingLoadDic.Add(_proDto.gUID, _proDto.productID);
            }
        }
        // Only the first product's GUID goes with the download request, even when several products
        // were created.
        if (isDownloadTex)
        {
            DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, 0,
                new DownloadManage.downLoadProductDtoAssetCallback(downloadAssetEnd), null, _proDatas[0].gUID);
        }
       
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateGuiZaoNiProLoadingBox end");
    }

    /// <summary>
    /// Coroutine that builds the 3D objects for every queued wall product of proDto's ID, using the
    /// downloaded texture's size. Each product's pending entry and boxes are handled, and deleted
    /// products just have their boxes removed. Yields one frame before positioning each object and
    /// one after each product, then updates the group button state at the end.
    /// </summary>
    public IEnumerator CreateGuiZaoNiShangPin3DGobj(Products proDto, string waitingGUID)
    {
        ShareMethods.shareMethods.AddLogStrMessage("CreateGuiZaoNiShangPin3DGobj begin");
        if (proDto != null)
        {
            double imgW = 1000;
            double imgH = 1000;
            // The texture's pixel width and height are read here and later converted to
            // millimetres to size the object.
            CSencesController.Instance.fnGetTextureWidthHeight(proDto.ID, out imgW, out imgH);
            if (ShareMethods.is3D && proDto != null)
            {
                CSencesController.Instance.fnSetModelLoadStatus(proDto.ID, SourcesLoadStatus.DownloadComplete);
            }

            // Loops over a copy, from the end, because matching products are removed from
            // allWallGuiZaoNiChanPin inside the loop.
            var allWallGuiZaoNiChanPinTemp = new List<RoomProductDto>(allWallGuiZaoNiChanPin);
            for (int i = allWallGuiZaoNiChanPinTemp.Count - 1; i >= 0; i--)
            {
                RoomProductDto _roomProDto = allWallGuiZaoNiChanPinTemp[i];
                if (_roomProDto.productID == proDto.ID)
                {
                    var key = _roomProDto.gUID;
                    ShareMethods.shareMethods.AddLogStrMessage("CreateGuiZaoNiShangPin3DGobj _roomProDto!=null");
                    // Each matching product is taken out of the pending map, and its boxes are
                    // tinted green before they are removed or replaced.
                    waitingLoadDic.Remove(key);
                    if (_2DLoadingBoxDic.ContainsKey(key))
                    {
                        _2DLoadingBoxDic[key].AfterDownloaded();
                    }

                    if (_3DLoadingBoxDic.ContainsKey(key))
                    {
                        _3DLoadingBoxDic[key].AfterDownloaded();
                    }

                    ShareMethods.shareMethods.AddDiagnosisLogStrMessage($"CreateGuiZaoNiShangPin3DGobj key = {key}");
                    // A product deleted while its assets downloaded gets no 3D object. Its boxes
                    // and its loadingBoxs entry are removed instead.
                    if (_roomProDto.DeleteStatus == 1)
                    {
                        ShareMethods.shareMethods.AddLogStrMessage(
                            "CreateGuiZaoNiShangPin3DGobj _roomProDto.DeleteStatus == 1");
                        ShareMethods.shareMethods.AddDiagnosisLogStrMessage(
                            $"CreateGuiZaoNiShangPin3DGobj Destroy 111 key = {key}");
                        _2DLoadingBoxDic.Destroy(key);
                        _3DLoadingBoxDic.Destroy(key);
                        loadingBoxs.Destroy(key);
                    }
                    else
                    {
                        ShareMethods.shareMethods.AddLogStrMessage("CreateProductGobj create ! isPinhua");

                        var room_wall = ShareMethods.GetWallDataByGUID(_roomProDto.wallGUID);

                        // The object is built from the GuiZaoNiSuCai prefab. The root, its first
                        // child and the Furniture_XNT sub-object are all put on the default model
                        // layer and tagged Furniture.
                        var _3DGObj = GameObject.Instantiate(GlobalObject.GuiZaoNiSuCai);

                        Model3DLayer.setModel3DDefaultLayer(_3DGObj, true);
                        var modelGObj = _3DGObj.transform.GetChild(0).gameObject;

                        var all3DGObj = ShareMethods.GetSubGameObjectBySubName(modelGObj, "Furniture_XNT");

                        #region 设置FurniturePanel下MeshTag

                        _3DGObj.tag = "Furniture";
                        Model3DLayer.setModel3DDefaultLayer(modelGObj, true);
                        modelGObj.tag = "Furniture";
                        Model3DLayer.setModel3DDefaultLayer(all3DGObj, true);
                        all3DGObj.tag = "Furniture";

                        #endregion

                        if (_3DGObj != null)
                        {
                            ShareMethods.ModificationObjCollider(modelGObj, proDto.isMiniVersion);
                            var _furnitureInfo3D = all3DGObj.GetComponentInChildren<FurnitureInfo3D>();

                            if (_furnitureInfo3D != null)
                            {
                                _furnitureInfo3D.myType = 0;
                                _furnitureInfo3D.myProGUID = _roomProDto.gUID;
                                _furnitureInfo3D.myProSort = proDto.proSort;
                                _furnitureInfo3D.furniture = _3DGObj;
                                _furnitureInfo3D.dtoParms = proDto;
                                _furnitureInfo3D.GetMyProductDto();

                                int _width = 1000;
                                int _height = 1000;
                                // Converts the texture's pixel size to millimetres with 2800 as
                                // the last argument. The result becomes originalSize, with 1000 as
                                // the middle value.
                                ShareMethods.shareMethods.getTextureWidthAndHeightToMillimeter(null, (int) imgW,
                                    (int) imgH, 2800, out _width, out _height);
                                _roomProDto.originalSize = _width + "_" + 1000 + "_" + _height;

                                // Removing the product here keeps a later run for the same product
                                // ID from building it again.
                                allWallGuiZaoNiChanPin.Remove(_roomProDto);

                                var _realSize = _roomProDto.realSize.Split('_');

                                float w = 0, l = 0, h = 0;

                                // realSize "w_l_h" in millimetres sets the scale when it has three
                                // parts; otherwise the texture-derived width and height are used
                                // with 1000 for l. For example "2400_1000_2800" gives a scale of
                                // (2.4, 1, 2.8) on both Furniture01 and Furniture_XNT.
                                if (_realSize.Length == 3)
                                {
                                    float.TryParse(_realSize[0], out w);
                                    float.TryParse(_realSize[1], out l);
                                    float.TryParse(_realSize[2], out h);
                                }
                                else
                                {
                                    w = _width;
                                    l = 1000;
                                    h = _height;
                                }

                                float _sx = (float) (w / 1000);
                                float _sy = (float) (l / 1000);
                                float _sz = (float) (h / 1000);
                                var _Furniture01 = ShareMethods.GetSubGameObjectBySubName(
                                    _3DGObj.transform.GetChild(0).gameObject, "Furniture01");
                                var _FurnitureXNT = ShareMethods.GetSubGameObjectBySubName(
                                    _3DGObj.transform.GetChild(0).gameObject, "Furniture_XNT");
                                _Furniture01.transform.localScale = new Vector3(_sx, _sy, _sz);
                                _FurnitureXNT.transform.localScale = new Vector3(_sx, _sy, _sz);

                                _3DGObj.transform.localScale = new Vector3(1f, 1f, 1f);

                                // parentWall is set only when the wall GUID is longer than 5
                                // characters and wall data is found.
                                if (_roomProDto.wallGUID != null && _roomProDto.wallGUID.Length > 5 &&
                                    room_wall != null)
                                {
                                    _furnitureInfo3D.parentWall = ShareMethods.GetWallGObj(room_wall);
                                }
                            }
                            
                            _3DGObj.name = _roomProDto.gUID + "_3D";
                            
                            // Waits one frame before positioning the new object.
                            yield return 0;
                            
                            float _px = 0, _pz = 0;
                            float.TryParse(_roomProDto.coordinate.Split('_')[0], out _px);
                            float.TryParse(_roomProDto.coordinate.Split('_')[1], out _pz);
                            // Plan coordinates are divided by exceptNum to get scene units; the
                            // reverse of the scaling done in CreateProductGZNDataWithAllWall.
                            // Height comes from marginFloor the same way.
                            var posX = _px / ShareMethods.exceptNum;
                            var posZ = _pz / ShareMethods.exceptNum;

                            _3DGObj.transform.localPosition = new Vector3(posX, 0, posZ);

                            _3DGObj.transform.localPosition =
                                new Vector3(_3DGObj.transform.localPosition.x,
                                    _roomProDto.marginFloor / ShareMethods.exceptNum,
                                    _3DGObj.transform.localPosition.z);

                            _3DGObj.transform.Translate(Vector3.forward * 0.005f); //下移5mm        
                            // The coordinate is rebuilt from the position after the translate, so
                            // the stored value includes that offset.
                            _roomProDto.coordinate = _3DGObj.transform.localPosition.x * ShareMethods.exceptNum + "_" +
                                                     _3DGObj.transform.localPosition.z * ShareMethods.exceptNum;

                            Set3DGObjPointAndRotation(proDto, _roomProDto, _3DGObj);

                            if (proDto.proSort == ProduceSortList.defaultGuiZaoNiSuCai)
                            {
                                _3DGObj.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
                            }

                            // Parenting comes after positioning; assigning transform.parent keeps
                            // the world position, so the object does not move.
                            _3DGObj.transform.parent = GlobalObject.furniturePanel.transform;


                            // The Furniture01 child is renamed FurnitureDefault before the wall
                            // mesh and sub-textures are built. This happens only for the
                            // GuiZaoNiChanPin sort.
                            if (proDto.proSort == ProduceSortList.defaultGuiZaoNiChanPin)
                            {
                                ShareMethods.GetSubGameObjectBySubName(_3DGObj.transform.GetChild(0).gameObject,
                                    "Furniture01").name = "FurnitureDefault";
                                room_wall = ShareMethods.GetWallDataByGUID(_roomProDto.wallGUID);
                                ShareMethods.shareMethods.createGuiZaoNiShangPinMesh(room_wall, _roomProDto, _3DGObj,
                                    false);
                                EditSculptureFurredCeiling.Instance.CreateGuiZaoNiShangPinSubTex(proDto, _roomProDto);
                                EditSculptureFurredCeiling.Instance.create3DGObjSubTex(_roomProDto, _3DGObj);
                            }

                            // Starts the texture download for the new object as a separate
                            // coroutine; this method does not wait for it.
                            StartCoroutine(CHouse3D_DragObject.current.DownLoadTexture(_3DGObj, proDto));

                            ShareMethods.shareMethods.AddLogStrMessage(
                                $"CreateGuiZaoNiShangPin3DGobj Destroy 222 key = {key}");
                            _3DLoadingBoxDic.Destroy(key);
                            // 不删除会有bug
                            // 放置一个桌子进去,桌子显示在楼层-1,有楼层下限的高度，桌子飞出去的位置，后面放置其他产品跟着，从-1开始
                            loadingBoxs.Destroy(key);
                        }

                        // Runs for every non-deleted product, even if the object's setup above was
                        // skipped.
                        ShareMethods.shareMethods.setGuiZaoNiLayerByWallGUID(_roomProDto.wallGUID);
                    }


                    yield return 0;
                    // The product leaves checkPointWallProList only after the frame yield,
                    // whichever branch ran.
                    if (checkPointWallProList.Contains(_roomProDto.gUID)) checkPointWallProList.Remove(_roomProDto.gUID);
                }
            }
        }
        yield return 0;
        ShareMethods.shareMethods.AddLogStrMessage("CreateProductGobj end");

        // Runs once after all matching products have been handled, or after one frame when proDto
        // is null.
        ShareMethods.CheckZuHeBtnShowOrHidden();
    }

    // 造型腔和吊顶
    void createGuiZaoNiZaoXingQiangOrDiaoDing(Products proDto, RoomProductDto _croomProDto, GameObject _3DGObj)
    {
        // Gives a built object's pieces plain materials: every child of its first child loses its
        // texture and gets the Diffuse shader. Furniture01 turns white and the others take
        // defGuiZaoNiColor. Then create3DGObjSubTex runs with false. Each child is assumed to have
        // a Renderer.
        CSencesController.Instance.fnSetModelLoadStatus(proDto.ID, SourcesLoadStatus.DownloadComplete);
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createGuiZaoNiZaoXingQiangOrDiaoDing start");
        if (_3DGObj.transform.childCount > 0)
        {
            GameObject firstChildGObj = _3DGObj.transform.GetChild(0).gameObject;
            if (firstChildGObj != null)
            {
                var count = firstChildGObj.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    if (firstChildGObj != null && firstChildGObj.transform.GetChild(i) != null)
                    {
                        GameObject _gObj = firstChildGObj.transform.GetChild(i).gameObject;
                        // Reading Renderer.material gives this renderer its own material instance,
                        // so these changes do not affect other objects using the shared material.
                        _gObj.GetComponent<Renderer>().material.mainTexture = null;
                        _gObj.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");
                        if (_gObj.name == "Furniture01")
                        {
                            _gObj.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                        }
                        else
                        {
                            _gObj.GetComponent<Renderer>().material.color = EditSculptureFurredCeiling.Instance.defGuiZaoNiColor;
                        }
                    }
                }
            }
        }

        EditSculptureFurredCeiling.Instance.create3DGObjSubTex(_croomProDto, _3DGObj, false);
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createGuiZaoNiZaoXingQiangOrDiaoDing end");
    }
    #endregion
}

/// <summary>
/// Helpers for the GUID-keyed box dictionaries above. Each one checks for the key first, so a
/// missing key does nothing and throws nothing.
/// </summary>
public static class DownloadBoxExtensions
{
    /// <summary>
    /// Tints the stored box green when the key exists and the box is not null.
    /// </summary>
    public static void AfterDownload(this Dictionary<string, GameObject> dict, string key)
    {
        if (dict.Keys.Contains(key))
        {
            if (dict[key] != null)
                dict[key].AfterDownloaded();
        }
    }

    /// <summary>
    /// Removes the key when present; used to clear pending entries and loadingBoxs by GUID.
    /// </summary>
    public static void Destroy(this Dictionary<string, string> dict, string key)
    {
        if (dict.Keys.Contains(key))
        {
            dict.Remove(key);
        }
    }

    /// <summary>
    /// Destroys the stored GameObject when it is not null, then always removes the key. Unity
    /// carries out the destruction at the end of the frame.
    /// </summary>
    public static void Destroy(this Dictionary<string, GameObject> dict, string key)
    {
        if (dict.Keys.Contains(key))
        {
            if (dict[key] != null)
                UnityEngine.Object.Destroy(dict[key]);
            dict.Remove(key);
        }
    }

    /// <summary>
    /// Marks a box as downloaded by turning its own Renderer's material green. Objects without a
    /// Renderer are left unchanged, and child objects are not tinted.
    /// </summary>
    public static void AfterDownloaded(this GameObject gameObject)
    {
        if (gameObject != null && gameObject.GetComponent<Renderer>() != null)
        {
           
            gameObject.GetComponent<Renderer>().material.color = Color.green;
        }
    }
}
#endregion
