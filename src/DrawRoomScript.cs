/*
 * Builds the 3D view of one room as a Unity coroutine, yielding between the heavier steps so the
 * frame keeps running instead of blocking. It first creates the room's walls, floor, ceiling and
 * textures. It then collects product IDs from the whole program and fetches products, models and
 * textures in three batch calls. Each product that resolves to this room is then placed: existing
 * 3D objects are moved, and missing ones get loading boxes. Doors, windows, holes and custom
 * images are created per wall. On the top-level pass, the method calls itself once for each
 * neighbouring room that shares a wall, using dontRenderRoom and Go3DIsCreateDoorWin so nothing is
 * loaded twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DestMath;
using UnityEngine.SceneManagement;
using System.Linq;

public partial class DrawRoomScript : MonoBehaviour
{
    /// <summary>
    /// 异步进入3D场景，进度条增加的方式，而不是当前的卡住整个进程。  12.18
    /// </summary>
    /// <param name="isUseMemoryJudge">是否计算袋鼠真内存数值</param>
    /// <param name="currentRoom"></param>
    /// <param name="currentProgram"></param>
    public IEnumerator Go3DByAsynchronous(bool isUseMemoryJudge, RoomDto currentRoom, List<RoomWallDto> cAllWalls, bool isRelationRoom, bool addTotalProduct = true)
    {
        // When curIsYeZhuGuide is 1, the orbit camera's target distance, yaw and pitch are preset
        // before anything is built, and the same flag triggers a full wall refresh at the end.
        if (ShareMethods.curIsYeZhuGuide == 1)
        {
            GlobalObject.camera3D.GetComponent<TBOrbit>().idealDistance = 4.9f;
            GlobalObject.camera3D.GetComponent<TBOrbit>().idealYaw = -77.78749f;
            GlobalObject.camera3D.GetComponent<TBOrbit>().idealPitch = -1.190622f;
        }

        // The 3D drag arrow is closed before the scene is rebuilt; the null check covers the case
        // where it has not been created.
        if (ShareMethods.shareMethods.my3DDragArrow != null)
        {
            ShareMethods.shareMethods.my3DDragArrow.openOrCloseDragArrow(false);
        }

        DownloadManage.downloadManage.addDownloadTimerStr("begin go3D timer = " + ShareMethods.GetCurTime());

        // Check one of the timing log; checks two, three and the end time follow at later stages
        // of this method, so moving steps changes what each interval measures.
        mySendLogController.createU3DSingleRoomGo3DTimeLog(sendLogCheckNum.CheckOne, "isRelationRoom = " + isRelationRoom.ToString());

        CSencesController.Instance.IsLock3D = false;
        ShareMethods.shareMethods.AddLogStrMessage("Go3DByAsynchronous begin");

        // Resets the 3D state first, passing isRelationRoom so the reset can tell a
        // neighbouring-room pass from the main one.
        Go3DScript.Go3DSetDefault(isRelationRoom);

        // Both dictionaries are fetched once and reused for GUID lookups: the room dictionary for
        // removing a product from its previous room, the point dictionary for wall end points.
        Dictionary<string, RoomDto> _roomDic = ShareMethods.currentProgramData.getRoomDic();
        Dictionary<string, RoomPointDto> _pointDic = ShareMethods.currentProgramData.getPointDic();
        
        // Starts empty, so when the new draw path is off or currentRoom is null, every later loop
        // over walls does nothing and the texture passes get an empty list.
        List<RoomWallDto> _createWalls = new List<RoomWallDto>();

        if (ShareMethods.isNewDrawHouseCode && currentRoom != null)
        {
            // Only walls belonging to currentRoom are taken, and SetWallMeshRoomVecDic runs before
            // Go3DCreateWall builds their meshes.
            _createWalls = DrawHouseImage.current.GetInRoomWall(currentRoom,false);

            ShareMethods.SetWallMeshRoomVecDic();

            Go3DScript.Go3DCreateWall(_createWalls);

            //因为3D只有 地面， 地毯， 瓷砖 类型的产品，  地面是间接产品 不需要下载 ，所以将只有地毯能提前创建
            //地面比较特殊  做判断  地面类型只能是默认的情况
            bool isCreateDefaultFloor = true;
            // The default floor is created unless floorTextureID resolves to a product whose
            // proSort is defaultDiZhuanID or defaultDiJiaoID; an empty ID or an ID with no product
            // both keep the default floor.
            if (!string.IsNullOrEmpty(currentRoom.floorTextureID))
            {
                Products floorProduct = CSencesController.Instance.fnGetProducts(currentRoom.floorTextureID);

                if (floorProduct != null)
                {
                    if (floorProduct.proSort == ProduceSortList.defaultDiZhuanID || floorProduct.proSort == ProduceSortList.defaultDiJiaoID)
                    {
                        isCreateDefaultFloor = false;
                    }
                }
            }

            // Ceiling and floor meshes must exist before the texture coroutine below applies
            // materials to them, and that coroutine is awaited before continuing.
            cHouse3D.Create3DCeilAndFloor(currentRoom, isCreateDefaultFloor, _pointDic);
            
            yield return SetChoose3DCeilingFloorTexture(currentRoom);

            // Each ceiling partition mesh is rebuilt, and when the room has at least one partition
            // the ceiling draw state is switched with (false, true).
            foreach (CeilingPartitionDto ceilingDto in currentRoom.CeilingPartitionList)
            {
                DrawCeilingPartition.current.RefreshCeilingPartitionMesh(ceilingDto);
            }

            if (currentRoom.CeilingPartitionList.Count > 0)
            {
                DrawCeilingPartition.current.setCeilingOpenDrawState(false, true);
            }
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D setTexWall");
        // First wall texture pass on the freshly created walls, without product data; a second
        // pass with the fetched products runs after doors and windows are built.
        yield return SetAllWallTexture(_createWalls);


        ShareMethods.shareMethods.AddLogStrMessage("Go3D  如果选中一个房间 则只加载当前房间的产品");
        // The group level is set for 3D before GetProductInGroupAndLevel1Group is used further
        // down.
        GroupController.Instance.setGroupLevel3D();
        // Three duplicate-free ID lists feed the batch queries below; each ID is added only once
        // through a Contains check.
        List<string> proIDs = new List<string>();
        List<string> modelIDs = new List<string>();
        List<string> makeupIDs = new List<string>();

        // IDs are gathered from every product in the program, not only this room's; null or
        // deleted entries (DeleteStatus 1) are skipped.
        foreach (RoomProductDto oneRP in ShareMethods.currentProgramData.RoomProductDtoList)
        {
            if (oneRP == null || oneRP.DeleteStatus == 1)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(oneRP.productID) && !proIDs.Contains(oneRP.productID))
            {
                proIDs.Add(oneRP.productID);
            }

            if (!string.IsNullOrEmpty(oneRP.ModelID) && !modelIDs.Contains(oneRP.ModelID))
            {
                modelIDs.Add(oneRP.ModelID);
            }

            if (!string.IsNullOrEmpty(oneRP.MakeupID) && !makeupIDs.Contains(oneRP.MakeupID))
            {
                makeupIDs.Add(oneRP.MakeupID);
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("Go3D  fur proIDs");

        // Door, window and hole products on this room's walls are added to proIDs; isGaiaDefault
        // items are skipped because they are built later without a product.
        if (_createWalls != null)
        {
            for (int i = 0; i < _createWalls.Count;i++)
            {
                RoomWallDto oneWall = _createWalls[i];
                if (oneWall == null || oneWall.DeleteStatus == 1)
                {
                    continue;
                }

                if (oneWall.WallDoorList != null && oneWall.WallDoorList.Count > 0)
                {
                    for (int j = 0; j < oneWall.WallDoorList.Count;j++)
                    {
                        RoomWallDoorDto wallDoor = oneWall.WallDoorList[j];

                        if (wallDoor == null || wallDoor.DeleteStatus == 1)
                        {
                            continue;
                        }

                        if (wallDoor.isGaiaDefault)
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(wallDoor.doorProductID) && !proIDs.Contains(wallDoor.doorProductID))
                        {
                            proIDs.Add(wallDoor.doorProductID);
                        }
                    }
                }

                if (oneWall.WallWindowList != null && oneWall.WallWindowList.Count > 0)
                {
                    for (int k = 0; k < oneWall.WallWindowList.Count; k++)
                    {
                        RoomWallWindowDto wallWindow = oneWall.WallWindowList[k];

                        if (wallWindow == null || wallWindow.DeleteStatus == 1)
                        {
                            continue;
                        }

                        if (wallWindow.isGaiaDefault)
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(wallWindow.doorProductID) && !proIDs.Contains(wallWindow.doorProductID))
                        {
                            proIDs.Add(wallWindow.doorProductID);
                        }
                    }
                }

                if (oneWall.WallHoleList != null && oneWall.WallHoleList.Count > 0)
                {
                    for (int l = 0; l < oneWall.WallHoleList.Count; l++)
                    {
                        RoomWallHoleDto wallHole = oneWall.WallHoleList[l];

                        if (wallHole == null || wallHole.DeleteStatus == 1)
                        {
                            continue;
                        }

                        if (wallHole.isGaiaDefault)
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(wallHole.doorProductID) && !proIDs.Contains(wallHole.doorProductID))
                        {
                            proIDs.Add(wallHole.doorProductID);
                        }
                    }
                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("Go3D  _createWalls proIDs");
        // One batch lookup for all collected product IDs; any product whose ID is missing from
        // proDic is skipped by every later step.
        Dictionary<string, Products> proDic = CSencesController.Instance.fnGetProductsByIDs(proIDs);

        Dictionary<string, ProductModels> proModels = CSencesController.Instance.fnGetProductModelsByIDs(modelIDs);

        // Makeup IDs are sent as one comma-joined string, e.g. ["12","15"] becomes "12,15".
        Dictionary<string, ProductModelTextures> proModelTextures = CSencesController.Instance.fnGetProductModelTexturesListProductIDs(string.Join(",", makeupIDs.ToArray()));

        // TotalProduct is cleared on every pass and replaced by li_totalProduct only when
        // addTotalProduct is true; otherwise it stays empty until door and window IDs are appended
        // further down.
        DownloadManage.downloadManage.TotalProduct.Clear();

        List<string> li_totalProduct = new List<string>();

        // li_totalProduct holds each product ID still needing a 3D object: products that already
        // have an object, have no ID, or are not in proDic are left out.
        foreach (RoomProductDto oneRpDto in ShareMethods.currentProgramData.RoomProductDtoList)
        {
            if (oneRpDto == null || oneRpDto.DeleteStatus == 1)
            {
                continue;
            }

            if (ShareMethods.GetProduct3DGObj(oneRpDto.gUID) != null || string.IsNullOrEmpty(oneRpDto.productID) || !proDic.ContainsKey(oneRpDto.productID))
            {
                continue;
            }

            if (!li_totalProduct.Contains(oneRpDto.productID))
            {
                li_totalProduct.Add(oneRpDto.productID);
            }
        }

        if (addTotalProduct)
        {
            DownloadManage.downloadManage.TotalProduct = li_totalProduct;
        }

        // The loading panel with a cancel option is shown only when more than one product is
        // pending, e.g. with exactly one pending product no panel appears.
        if (DownloadManage.downloadManage.TotalProduct != null && DownloadManage.downloadManage.TotalProduct.Count > 1)
        {
            ShareMethods.currentProgramData.DisplayType = -1;
            LoadingPanel.loadingPanel.cancelType = LoadingCancelType.ShowCancle;
            CUserInterface.fnSetLoading("1");
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D  _createWalls proIDs 22");

        mySendLogController.createU3DSingleRoomGo3DTimeLog(sendLogCheckNum.CheckTwo);

        // guizaoni products are grouped by product ID here so their loading boxes are created once
        // per product after the loop instead of once per room product.
        Dictionary<string, List<RoomProductDto>> guizaoniGroupDic = new Dictionary<string, List<RoomProductDto>>();
        Dictionary<string, Products> guizaoniProDic = new Dictionary<string, Products>();
        // Reset on each pass and incremented below for every product of category 22180 that
        // resolves to this room.
        CurRoomhasDiTai = 0;

        foreach (RoomProductDto oneRP in ShareMethods.currentProgramData.RoomProductDtoList)
        {
            if (oneRP == null || oneRP.DeleteStatus == 1)
            {
                continue;
            }
            // coordinate is an "x_z" string; position[0] is x and position[1] is z, both parsed
            // with float.Parse.
            string[] position = oneRP.coordinate.Split('_');

            //产品所在的房间
            string curProductRoomGuid = "";

            //判断当前产品属于哪个组合对象，如果属于组合对象，则获取组合对象的位置,如果当前产品不属于任何组合对象，则获取该产品的位置
            HouseGroupProduct curHouseGroupProduct = null;
            HouseGroupProduct rootHouseGroupProduct = null;

            // Returns the group the product directly belongs to and its level-1 group, or nulls
            // when the product is ungrouped.
            GroupController.Instance.GetProductInGroupAndLevel1Group(oneRP.gUID, out curHouseGroupProduct, out rootHouseGroupProduct);

            // Room resolution: a grouped product uses the root group's position so all members
            // land in the same room, and both group records get that room GUID; an ungrouped
            // product already tagged with currentRoom keeps it; any other product is located by a
            // point-in-room test on its own coordinate.
            if (curHouseGroupProduct != null && rootHouseGroupProduct != null)
            {
                string[] groupPosition = rootHouseGroupProduct.coordinate.Split('_');
                curProductRoomGuid = ShareMethods.GetLoactionInRoomInside(new Vector2(float.Parse(groupPosition[0]), float.Parse(groupPosition[1])));
                rootHouseGroupProduct.RoomDtoGUID = curProductRoomGuid;
                curHouseGroupProduct.RoomDtoGUID = curProductRoomGuid;
            }
            else if (oneRP.RoomDtoGuid == currentRoom.gUID)
            {
                curProductRoomGuid = oneRP.RoomDtoGuid;
            }
            else
            {
                curProductRoomGuid = ShareMethods.GetLoactionInRoomInside(new Vector2(float.Parse(position[0]), float.Parse(position[1])));
            }

            // Only products resolved to currentRoom are handled; products in other rooms are left
            // untouched on this pass.
            if (curProductRoomGuid == currentRoom.gUID)
            {
                //判断是否之前保存的关联房间是否发生改变
                bool isUpdateDto = true;
                // The previous room GUID is kept so that when the room changed, the product's GUID
                // can be removed from the old room's list after being added to currentRoom's.
                string hisRoomDtoGuid = oneRP.RoomDtoGuid;

                if (oneRP.RoomDtoGuid == curProductRoomGuid)
                {
                    isUpdateDto = false;
                }

                oneRP.RoomDtoGuid = curProductRoomGuid;

                if (!currentRoom.RoomProductDtoGUIDList.Contains(oneRP.gUID))
                {
                    currentRoom.RoomProductDtoGUIDList.Add(oneRP.gUID);
                }

                //需要修正的对象，将之前房间的产品guid删除
                if (isUpdateDto && !string.IsNullOrEmpty(hisRoomDtoGuid) && _roomDic.ContainsKey(hisRoomDtoGuid) && hisRoomDtoGuid != currentRoom.gUID)
                {
                    RoomDto roomHisDto = _roomDic[hisRoomDtoGuid];

                    if (roomHisDto.RoomProductDtoGUIDList != null && roomHisDto.RoomProductDtoGUIDList.Contains(oneRP.gUID))
                    {
                        roomHisDto.RoomProductDtoGUIDList.Remove(oneRP.gUID);
                    }
                }

                //申请过一次的飘花贴图  都不再重新进行 申请
                if (!ShareMethods.shareMethods.CheckRoomProductIsPinHua(oneRP))
                {
                    // The product is marked used only when CheckRoomProductIsPinHua returns false
                    // for it.
                    ShareMethods.shareMethods.addProToUsed(oneRP.productID);
                }

                bool productIsDelete = false;

                // A wall-category product whose wall, looked up including deleted walls, has
                // DeleteStatus 1 is marked deleted too; that keeps it out of
                // willDownloadedWallShiPin and destroys its existing 3D object below.
                if (wallCategorys.Contains(oneRP.categoryID.ToString()) || modelingWallCategorys.Contains(oneRP.categoryID.ToString()))
                {
                    if (!string.IsNullOrEmpty(oneRP.wallGUID))
                    {
                        RoomWallDto _wallDto = ShareMethods.GetWallDataByGUIDContainDelete(oneRP.wallGUID);

                        if (_wallDto != null && _wallDto.DeleteStatus == 1)
                        {
                            productIsDelete = true;
                        }
                    }
                }
                if (productIsDelete)
                {
                    oneRP.DeleteStatus = 1;
                }


                if (wallCategorys.Contains(oneRP.categoryID.ToString()) || modelingWallCategorys.Contains(oneRP.categoryID.ToString()))
                {
                    // Wall-category products still alive are registered once per GUID with a null
                    // value.
                    if (!ShareMethods.shareMethods.willDownloadedWallShiPin.ContainsKey(oneRP.gUID) && oneRP.DeleteStatus == 0)
                    {
                        ShareMethods.shareMethods.willDownloadedWallShiPin.Add(oneRP.gUID, null);
                    }
                }


                if(oneRP.categoryID == 22180)
                {
                    CurRoomhasDiTai++;
                }


                //如果该产品属于组合对象 则需要首先添加组合对象  非常重要！
                GameObject parentGroupGobj = null;

                // The group's parent node is fetched or created before the product is placed, so
                // the product can be parented under it.
                if (curHouseGroupProduct != null)
                {
                    parentGroupGobj = GroupController.Instance.getGroupNodeObjIn3D(curHouseGroupProduct.GUID);

                    if (parentGroupGobj == null)
                    {
                        parentGroupGobj = GroupController.Instance.addGroupParentNodeIn3D(curHouseGroupProduct);
                    }
                }

                // A product that already has a 3D object is only repositioned and re-registered,
                // never reloaded; the loop continues after this block.
                if (ShareMethods.GetProduct3DGObj(oneRP.gUID) != null)
                {
                    GameObject oneProduct = ShareMethods.GetProduct3DGObj(oneRP.gUID);

                    if (curHouseGroupProduct != null)
                    {
                        // Local scale and rotation are saved before reparenting and restored
                        // after, so the product keeps its own values relative to the group node;
                        // position is set in the group's local space as coordinate divided by
                        // exceptNum, e.g. "1200_800" with marginFloor m gives (1200/exceptNum,
                        // m/exceptNum, 800/exceptNum).
                        Vector3 obj_LocalScale = oneProduct.transform.localScale;
                        Quaternion obj_LocalRotation = oneProduct.transform.localRotation;

                        oneProduct.transform.parent = parentGroupGobj.transform;
                        oneProduct.transform.localPosition = new Vector3(float.Parse(position[0]) / ShareMethods.exceptNum, oneRP.marginFloor / ShareMethods.exceptNum, float.Parse(position[1]) / ShareMethods.exceptNum);
                        oneProduct.transform.localScale = obj_LocalScale;
                        oneProduct.transform.localRotation = obj_LocalRotation;
                        //已经创建  端子只在顶部层级对应渲染层级 ，其他的都为 反射渲染层级（非常重要，不然会出现很多问题）
                        Model3DLayer.setModel3DDefaultLayer(oneProduct, oneRP.isMiniVersion);

                        //调整模型的镜像状态
                        ChangeProduct.Instance.MirrorOverturn(oneRP.FlipStatus, oneProduct);
                    }
                    else
                    {
                        // Ungrouped products keep their parent and rotation; only the local
                        // position is recomputed from the coordinate.
                        float positionX = float.Parse(oneRP.coordinate.Split('_')[0]);
                        float positionZ = float.Parse(oneRP.coordinate.Split('_')[1]);

                        oneProduct.transform.localPosition = new Vector3(positionX / ShareMethods.exceptNum, oneRP.marginFloor / ShareMethods.exceptNum, positionZ / ShareMethods.exceptNum);

                        //只更新提交线的状态
                        if (oneProduct != null && oneRP.categoryID == 22160 && oneProduct.transform.GetChild(0) != null)
                        {
                            GameObject tijiaoxianGObj = oneProduct.transform.GetChild(0).gameObject;
                            DownloadAndCreateAssect.downloadAndCreateAssect.CreateTiJiaoXianAndDingXianByRoomProDto(oneRP, tijiaoxianGObj);
                            DownloadAndCreateAssect.downloadAndCreateAssect.CreateYaoXianGObjToZhuZi(oneRP);
                        }
                    }

                    // Existing objects whose product sort is defaultShiPinID are added to
                    // willDownloadedShiPin once per GUID, unless the product was just marked
                    // deleted.
                    if (!ShareMethods.shareMethods.willDownloadedShiPin.ContainsKey(oneRP.gUID) && !string.IsNullOrEmpty(oneRP.productID) && proDic.ContainsKey(oneRP.productID) && !productIsDelete)
                    {
                        Products tempProDto = proDic[oneRP.productID];

                        if (tempProDto.proSort == ProduceSortList.defaultShiPinID)
                        {
                            ShareMethods.shareMethods.willDownloadedShiPin.Add(oneRP.gUID, tempProDto);
                        }
                    }

                    if (productIsDelete)
                    {
                        if (oneProduct != null)
                        {
                            // DestroyImmediate removes the object within this frame, so later
                            // steps of this coroutine no longer find it.
                            DestroyImmediate(oneProduct);
                        }
                    }

                    continue;
                }

                // From here on, a product needs a proDic entry and must not be deleted to get a
                // new 3D object.
                if (string.IsNullOrEmpty(oneRP.productID) || !proDic.ContainsKey(oneRP.productID) || productIsDelete)
                {
                    continue;
                }

                //判断当前的产品规格和贴图是否发生改变
                Products oneProDto = proDic[oneRP.productID];

                // Syncs the product's first model with the room product: when ModelID differs and
                // is not "0", ModelList[0] is replaced by the fetched model; when the makeup is
                // null or "0" the model's first makeup is taken and its list kept as fetched,
                // otherwise the list is reduced to the single fetched makeup texture.
                if (oneProDto.ModelList.Count > 0)
                {
                    //规格发生了变化
                    if (oneProDto.ModelList[0].ID != oneRP.ModelID && oneRP.ModelID != "0")
                    {
                        if (!string.IsNullOrEmpty(oneRP.ModelID) && proModels.ContainsKey(oneRP.ModelID))
                        {
                            ProductModels tempProModel = proModels[oneRP.ModelID];

                            // Becomes false only when a default makeup was just filled in, which
                            // leaves the fetched makeup list unchanged.
                            bool isHaveMakeUpID = true;

                            if (oneRP.MakeupID == null || oneRP.MakeupID == "0")
                            {
                                if (tempProModel.ModelMakeUPList.Count > 0)
                                {
                                    isHaveMakeUpID = false;
                                    oneRP.MakeupID = tempProModel.ModelMakeUPList[0].ID;
                                }
                            }

                            //规格发生变化的时候 如果贴图同时发生了变化 最后保证贴图的正常
                            if (isHaveMakeUpID && !string.IsNullOrEmpty(oneRP.MakeupID) && proModelTextures.ContainsKey(oneRP.MakeupID))
                            {
                                tempProModel.ModelMakeUPList = new List<ProductModelTextures>();
                                tempProModel.ModelMakeUPList.Add(proModelTextures[oneRP.MakeupID]);
                            }

                            oneProDto.ModelList[0] = tempProModel;
                        }
                    }
                    else
                    {
                        //规格代码保持一致   需要判断 贴图代码是否发生了改变
                        if (oneProDto.ModelList[0].ModelMakeUPList.Count > 0 && oneProDto.ModelList[0].ModelMakeUPList[0].ID != oneRP.MakeupID && !string.IsNullOrEmpty(oneRP.MakeupID) && oneRP.MakeupID != "0" && proModelTextures.ContainsKey(oneRP.MakeupID))
                        {
                            oneProDto.ModelList[0].ModelMakeUPList.Clear();
                            oneProDto.ModelList[0].ModelMakeUPList.Add(proModelTextures[oneRP.MakeupID]);
                        }
                    }
                }

                //需要应用到随机贴图下载
                if (oneProDto.proSort == ProduceSortList.defaultShiPinID)
                {
                    if (!string.IsNullOrEmpty(oneRP.gUID) && !ShareMethods.shareMethods.willDownloadedShiPin.ContainsKey(oneRP.gUID))
                    {
                        ShareMethods.shareMethods.willDownloadedShiPin.Add(oneRP.gUID, oneProDto);
                    }
                }

                //暂时  用于统一的子类创建
                if (oneProDto.proSort == ProduceSortList.defaultGuiZaoNiChanPin)
                {
                    if (!string.IsNullOrEmpty(oneProDto.ID) && guizaoniGroupDic.ContainsKey(oneProDto.ID))
                    {
                        guizaoniGroupDic[oneProDto.ID].Add(oneRP);
                    }
                    else
                    {
                        List<RoomProductDto> tempRpDtoList = new List<RoomProductDto>();
                        tempRpDtoList.Add(oneRP);
                        guizaoniGroupDic.Add(oneProDto.ID,tempRpDtoList);
                    }

                    if (!string.IsNullOrEmpty(oneProDto.ID) && !guizaoniProDic.ContainsKey(oneProDto.ID))
                    {
                        guizaoniProDic.Add(oneProDto.ID, oneProDto);
                    }

                    DownloadAndCreateAssect.downloadAndCreateAssect.allWallGuiZaoNiChanPin.Add(oneRP);

                }
                else if (DownloadAndCreateAssect.downloadAndCreateAssect._2DLoadingBoxDic != null && DownloadAndCreateAssect.downloadAndCreateAssect._2DLoadingBoxDic.ContainsKey(oneRP.gUID))
                {
                    GameObject loadingGobj = DownloadAndCreateAssect.downloadAndCreateAssect._2DLoadingBoxDic[oneRP.gUID];

                    if (loadingGobj != null)
                    {
                        LoadingBoxDto loadingBoxDto = loadingGobj.GetComponent<LoadingBoxDto>();

                        if (loadingBoxDto != null)
                        {
                            loadingBoxDto.isDownloadError = true;
                        }
                    }


                    if (oneProDto.ModelList.Count > 0)
                    {
                        DownloadAndCreateAssect.downloadAndCreateAssect.ReDownloadProductByGUID(oneRP.gUID, false);
                    }
                    else
                    {
                        DownloadAndCreateAssect.downloadAndCreateAssect.CreateProLoadingBoxIn3D(oneRP, oneProDto, false, parentGroupGobj, false);
                        DownloadAndCreateAssect.downloadAndCreateAssect.redownloadCallAPI(oneRP.gUID, oneRP.productID);
                    }
                }
                else
                {
                    // Normal path: a 3D loading box is created under parentGroupGobj (null when
                    // ungrouped), with true as the last argument where the redownload path above
                    // passes false.
                    DownloadAndCreateAssect.downloadAndCreateAssect.CreateProLoadingBoxIn3D(oneRP, oneProDto, false, parentGroupGobj, true);
                }
            }
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D  _createWalls proIDs 333");

        // One CreateGuiZaoNiProLoadingBox call per product ID with all its room products;
        // guizaoniProDic was filled for every key of guizaoniGroupDic.
        foreach (string oneProId in guizaoniGroupDic.Keys)
        {
            List<RoomProductDto> tempRpDtoList = guizaoniGroupDic[oneProId];
            Products proDto= guizaoniProDic[oneProId];
            DownloadAndCreateAssect.downloadAndCreateAssect.CreateGuiZaoNiProLoadingBox(tempRpDtoList, proDto, true);
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D  create 3D door win");

        //门 窗无法关联到 current的RoomDto  所以直接关联墙体
        cAllWalls = _createWalls;

        if (cAllWalls != null)
        {
            for (int i = 0; i < cAllWalls.Count; i ++)
            {
                RoomWallDto oneWall = cAllWalls[i];

                if (oneWall == null || oneWall.DeleteStatus == 1)
                {
                    continue;
                }

                // End points are looked up by GUID and stay null when missing; they are reset
                // after each wall.
                RoomPointDto tempBeginPoint = null;
                RoomPointDto tempEndpoint = null;

                if (!string.IsNullOrEmpty(oneWall.BeginPointGUID) && _pointDic.ContainsKey(oneWall.BeginPointGUID))
                {
                    tempBeginPoint = _pointDic[oneWall.BeginPointGUID];
                }

                if (!string.IsNullOrEmpty(oneWall.EndPointGUID) && _pointDic.ContainsKey(oneWall.EndPointGUID))
                {
                    tempEndpoint = _pointDic[oneWall.EndPointGUID];
                }

                if (cAllWalls[i].WallDoorList != null && cAllWalls[i].WallDoorList.Count > 0)
                {
                    for (int j = 0; j < cAllWalls[i].WallDoorList.Count; ++j)
                    {
                        RoomWallDoorDto wallDoorDto = cAllWalls[i].WallDoorList[j];

                        // Go3DIsCreateDoorWin keeps each door, window or hole GUID from being
                        // handled more than once, including in the recursive neighbour passes that
                        // share this set.
                        if (wallDoorDto == null || wallDoorDto.DeleteStatus == 1 || Go3DIsCreateDoorWin.Contains(wallDoorDto.gUID))
                        {
                            continue;
                        }

                        Go3DIsCreateDoorWin.Add(wallDoorDto.gUID);

                        //如果是盖亚   则 不执行下载
                        if (wallDoorDto.isGaiaDefault)
                        {
                            // isGaiaDefault doors are built directly as double-faced attachments
                            // with no product download; the GUID is already marked as handled.
                            AccurateDrawCreateGObj.current.create3DDoubleFaceAttachment(wallDoorDto,null,null);
                            continue;
                        }

                        if (string.IsNullOrEmpty(wallDoorDto.doorProductID) || !proDic.ContainsKey(wallDoorDto.doorProductID))
                        {
                            continue;
                        }

                        ShareMethods.shareMethods.addProToUsed(wallDoorDto.doorProductID);
                        Products tempProDto = proDic[wallDoorDto.doorProductID];
                        // Door and window product IDs are appended to TotalProduct after the
                        // earlier reset or replacement, so the download total includes them.
                        DownloadManage.downloadManage.TotalProduct.Add(tempProDto.ID);


                        // An existing door object is repositioned with type code 1 (windows use 2,
                        // holes 3); otherwise the coroutine waits until the loading box has been
                        // created.
                        GameObject doorWinGameObj = ShareMethods.GetWinAndDoor3DGObj(wallDoorDto.gUID);

                        if (doorWinGameObj != null)
                        {
                            Create3DDoorWinHoleGobj.Set3DDoorWinHoleTransform(doorWinGameObj, wallDoorDto, 1, tempBeginPoint, tempEndpoint, tempProDto);
                        }
                        else
                        {
                            yield return DownloadAndCreateAssect.downloadAndCreateAssect.CreateDoorWinBoxIn3D(wallDoorDto,null,tempProDto,_pointDic);
                        }
                    }
                }

                if (cAllWalls[i].WallWindowList != null && cAllWalls[i].WallWindowList.Count > 0)
                {
                    for (int j = 0; j < cAllWalls[i].WallWindowList.Count; ++j)
                    {
                        RoomWallWindowDto wallWindowDto = cAllWalls[i].WallWindowList[j];

                        if (wallWindowDto == null || wallWindowDto.DeleteStatus == 1 || Go3DIsCreateDoorWin.Contains(wallWindowDto.gUID))
                        {
                            continue;
                        }
                        Go3DIsCreateDoorWin.Add(wallWindowDto.gUID);

                        //如果是盖亚   则 不执行下载
                        if (wallWindowDto.isGaiaDefault)
                        {
                            AccurateDrawCreateGObj.current.create3DDoubleFaceAttachment(null, wallWindowDto, null);
                            continue;
                        }

                        if (string.IsNullOrEmpty(wallWindowDto.doorProductID) || !proDic.ContainsKey(wallWindowDto.doorProductID))
                        {
                            continue;
                        }

                        ShareMethods.shareMethods.addProToUsed(wallWindowDto.doorProductID);
                        Products tempProDto = proDic[wallWindowDto.doorProductID];
                        DownloadManage.downloadManage.TotalProduct.Add(tempProDto.ID);


                        GameObject doorWinGameObj = ShareMethods.GetWinAndDoor3DGObj(wallWindowDto.gUID);

                        if (doorWinGameObj != null)
                        {
                            Create3DDoorWinHoleGobj.Set3DDoorWinHoleTransform(doorWinGameObj, wallWindowDto, 2, tempBeginPoint, tempEndpoint, tempProDto);
                        }
                        else
                        {
                            yield return DownloadAndCreateAssect.downloadAndCreateAssect.CreateDoorWinBoxIn3D(null, wallWindowDto, tempProDto, _pointDic);
                        }
                    }
                }

                if (cAllWalls[i].WallHoleList != null && cAllWalls[i].WallHoleList.Count > 0)
                {
                    for (int j = 0; j < cAllWalls[i].WallHoleList.Count; ++j)
                    {
                        RoomWallHoleDto wallHoleDto = cAllWalls[i].WallHoleList[j];

                        if (wallHoleDto == null || wallHoleDto.DeleteStatus == 1 || Go3DIsCreateDoorWin.Contains(wallHoleDto.gUID))
                        {
                            continue;
                        }
                        Go3DIsCreateDoorWin.Add(wallHoleDto.gUID);

                        //如果是盖亚   则 不执行下载
                        if (wallHoleDto.isGaiaDefault)
                        {
                            AccurateDrawCreateGObj.current.create3DDoubleFaceAttachment(null, null, wallHoleDto);
                            continue;
                        }

                        if (string.IsNullOrEmpty(wallHoleDto.doorProductID) || !proDic.ContainsKey(wallHoleDto.doorProductID))
                        {
                            continue;
                        }

                        ShareMethods.shareMethods.addProToUsed(wallHoleDto.doorProductID);
                        Products tempProDto = proDic[wallHoleDto.doorProductID];

                        GameObject doorWinGameObj = ShareMethods.GetWinAndDoor3DGObj(wallHoleDto.gUID);

                        if (doorWinGameObj != null)
                        {
                            Create3DDoorWinHoleGobj.Set3DDoorWinHoleTransform(doorWinGameObj, wallHoleDto, 3, tempBeginPoint, tempEndpoint, tempProDto);
                        }
                        else
                        {
                            yield return DownloadAndCreateAssect.downloadAndCreateAssect.CreateHoleLoadingBoxIn3D(wallHoleDto, tempProDto, _pointDic);
                        }
                    }
                }

                // Custom images attached to this wall are created here, skipping State 1 and any
                // whose gUID is null or at most 5 characters long.
                foreach (HouseUsedCustomImage oneCus in ShareMethods.currentProgramData.HouseUsedCustomImage)
                {
                    if (oneCus == null || oneCus.State == 1)
                    {
                        continue;
                    }

                    if (oneCus.WallGUID != cAllWalls[i].gUID || oneCus.gUID == null || oneCus.gUID.Length <= 5)
                    {
                        continue;
                    }

                    yield return CHouse3D_DragObject.current.CreateCustomImageTo3D(oneCus, true);
                }

                // The RefreshYaoXian step runs for each live wall after its openings and images.
                DownloadAndCreateAssect.downloadAndCreateAssect.RefreshYaoXian(cAllWalls[i],true); ;

                tempBeginPoint = null;
                tempEndpoint = null;
            }

            // Second wall texture pass, now with proDic, after all doors, windows and holes on the
            // walls exist.
            yield return SetAllWallTexture(cAllWalls, proDic);
        }

        mySendLogController.createU3DSingleRoomGo3DTimeLog(sendLogCheckNum.CheckThree);

        ShareMethods.shareMethods.AddLogStrMessage("Go3D HouseUsedCustomImage");
        // A second custom-image pass takes images whose WallGUID contains the current room's GUID
        // as a substring.
        foreach (HouseUsedCustomImage oneCus in ShareMethods.currentProgramData.HouseUsedCustomImage)
        {
            if (oneCus == null || oneCus.State == 1)
            {
                continue;
            }

            if (!oneCus.WallGUID.Contains(currentRoom.gUID))
            {
                continue;
            }

            yield return  CHouse3D_DragObject.current.CreateCustomImageTo3D(oneCus, true);
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D createCurrentRoomBoDaXian");
        List<RoomDto> li_oneRoom = new List<RoomDto>();
        li_oneRoom.Add(currentRoom);
        // Go3DCreateBoDaXian is called with a list holding only currentRoom.
        Go3DScript.Go3DCreateBoDaXian(li_oneRoom);

        isLoadHouseFromData = false;

        Go3DScript.Go3DSetShiPinHeight();

        // Only the top-level pass spreads to neighbours; the recursive calls pass isRelationRoom
        // true, so recursion goes one level deep and each call is awaited before the next wall is
        // examined.
        if (!isRelationRoom)
        {
            foreach (RoomWallDto oneWall in ShareMethods.currentProgramData.WallList)
            {
                if (oneWall == null || oneWall.DeleteStatus == 1)
                {
                    continue;
                }

                // Walls for which createRelationRoom returns false are skipped.
                if (!oneWall.createRelationRoom())
                {
                    continue;
                }

                // A wall whose A and B sides both belong to currentRoom leads to no neighbour and
                // is skipped.
                if (!string.IsNullOrEmpty(oneWall.WallmeshARoomGuid) && oneWall.WallmeshARoomGuid == currentRoom.gUID && !string.IsNullOrEmpty(oneWall.WallmeshBRoomGuid) && oneWall.WallmeshBRoomGuid == currentRoom.gUID)
                {
                    continue;
                }

                // The room on the opposite side of the wall is loaded, and dontRenderRoom is
                // updated before the call so the same neighbour is never loaded twice.
                if (!string.IsNullOrEmpty(oneWall.WallmeshARoomGuid) && oneWall.WallmeshARoomGuid == currentRoom.gUID)
                {
                    if (!string.IsNullOrEmpty(oneWall.WallmeshBRoomGuid))
                    {
                        RoomDto wallmeshBRoom = ShareMethods.GetRoomDtoDataByGUID(oneWall.WallmeshBRoomGuid);

                        if (wallmeshBRoom != null && !dontRenderRoom.Contains(wallmeshBRoom))
                        {
                            dontRenderRoom.Add(wallmeshBRoom);
                            yield return Go3DByAsynchronous(false, wallmeshBRoom, null,true,true);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(oneWall.WallmeshBRoomGuid) && oneWall.WallmeshBRoomGuid == currentRoom.gUID && !string.IsNullOrEmpty(oneWall.WallmeshARoomGuid))
                {
                    RoomDto wallmeshARoom = ShareMethods.GetRoomDtoDataByGUID(oneWall.WallmeshARoomGuid);

                    if (wallmeshARoom != null && !dontRenderRoom.Contains(wallmeshARoom))
                    {
                        dontRenderRoom.Add(wallmeshARoom);
                        yield return Go3DByAsynchronous(false, wallmeshARoom, null, true, true);
                    }
                }
            }

            // Set only after the top-level pass and all its neighbour passes have finished.
            load2DOrGo3DScene = true;
        }

        //增加墙体的连接处理  7.1
        CHouse3D.cHouse3D.RefreshWallDragStart();

        // With curIsYeZhuGuide equal to 1, the walls are refreshed once more after everything is
        // built, matching the camera preset at the start.
        if (ShareMethods.curIsYeZhuGuide == 1)
        {
            CHouse3D.cHouse3D.RefreshWall();
        }

        // Final timing log entry, written after every neighbour pass has finished.
        mySendLogController.createU3DSingleRoomGo3DTimeLog(sendLogCheckNum.EndTime);

        ShareMethods.shareMethods.AddLogStrMessage("进入3D完成");
    }
}
