/*
 * Manages the placeholder boxes shown in the 2D and 3D views while product models download.
 * downloadAssetEnd is where a download ends. On failure it shows a toast and then either removes
 * the box with its queue and opening entries, or keeps the box and marks it failed through
 * changeLoadingBoxDownloadError. On success it sends the product to a builder chosen by sort.
 * DeleteLoadingBox removes the chosen box and soft-deletes the data behind it.
 * ReDownloadLoadingBox retries a failed box by fetching the group details again, fetching the
 * product model info again, or restarting the downloads directly. The shared state is
 * _2DLoadingBoxDic and _3DLoadingBoxDic for the box objects, waitingLoadDic, which maps a box key
 * to the ID or GUID queued for it, and loadingBoxs, which maps a GUID to the kind of item it
 * stands for.
 */
using DestMath;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class DownloadAndCreateAssect : MonoBehaviour
{
    /// <summary>
    /// Marks the 2D and 3D placeholder boxes for this key as failed and recolours them, so a later
    /// tap can offer a retry. An empty or unknown key does nothing.
    /// </summary>
    public void changeLoadingBoxDownloadError(string key)
    {
        Debug.Log("changeLoadingBoxDownloadError key =" + key);
        // The 2D and 3D boxes for the key are handled separately, and either one may be missing.
        if (!string.IsNullOrEmpty(key) && _2DLoadingBoxDic.ContainsKey(key))
        {
            Debug.Log("_2DLoadingBoxDic key =" + key);
            // A key can still map to an object that has been destroyed or is null, so the object
            // is checked before use.
            GameObject t = _2DLoadingBoxDic[key];
            if (t != null)
            {
                LoadingBoxDto l = t.GetComponent<LoadingBoxDto>();
                if (l != null)
                {
                    // This flag is what ReDownloadLoadingBox checks before it retries a box.
                    l.isDownloadError = true;
                    // The fill and its cover are each recoloured only when they have a renderer
                    // with a material. A missing part is skipped without affecting the other.
                    if (l.loadingfillGObj != null && l.loadingfillGObj.GetComponent<Renderer>() != null && l.loadingfillGObj.GetComponent<Renderer>().material != null)
                    {
                        l.loadingfillGObj.GetComponent<Renderer>().material.color = loadingboxErrorColor;
                    }
                    if (l.loadingfillCoverGObj != null && l.loadingfillCoverGObj.GetComponent<Renderer>() != null && l.loadingfillCoverGObj.GetComponent<Renderer>().material != null)
                    {
                        l.loadingfillCoverGObj.GetComponent<Renderer>().material.color = loadingboxErrorColor;
                    }
                }
            }
        }

        // The 3D box also has its edge colours changed, but only when its shader exposes both
        // _EdgeColor and _EdgeColor2. Setting only one would leave a mixed border.
        if (!string.IsNullOrEmpty(key) && _3DLoadingBoxDic.ContainsKey(key) && _3DLoadingBoxDic[key] != null)
        {
            // The same flag and fill colours as in the 2D branch. The null entry is already
            // filtered in the condition above, and the border is also recoloured below.
            LoadingBoxDto l = _3DLoadingBoxDic[key].GetComponent<LoadingBoxDto>();
            if (l != null)
            {
                l.isDownloadError = true;
                if (l.loadingfillGObj != null && l.loadingfillGObj.GetComponent<Renderer>() != null && l.loadingfillGObj.GetComponent<Renderer>().material != null)
                {
                    l.loadingfillGObj.GetComponent<Renderer>().material.color = loadingboxErrorColor;
                }
                if (l.loadingfillCoverGObj != null && l.loadingfillCoverGObj.GetComponent<Renderer>() != null && l.loadingfillCoverGObj.GetComponent<Renderer>().material != null)
                {
                    l.loadingfillCoverGObj.GetComponent<Renderer>().material.color = loadingboxErrorColor;
                }
                // Reading .material gives this renderer its own material instance, so the colour
                // change stays on this box and does not affect others sharing the asset.
                if (l.gameObject.GetComponent<Renderer>() != null && l.gameObject.GetComponent<Renderer>().material != null 
                    && l.gameObject.GetComponent<Renderer>().material.HasColor("_EdgeColor") 
                    && l.gameObject.GetComponent<Renderer>().material.HasColor("_EdgeColor2"))
                {
                    l.gameObject.GetComponent<Renderer>().material.SetColor("_EdgeColor", loadingboxBorderErrorColor);
                    l.gameObject.GetComponent<Renderer>().material.SetColor("_EdgeColor2", loadingboxBorderErrorColor);
                }
            }
        }
    }

    //创建模型
    public void downloadAssetEnd(Products proDto, RoomProductDto roomProDto, bool isError, string waitingGUID)
    {
        Debug.Log("downloadAssetEnd 11111 isError = " + isError);
        ShareMethods.shareMethods.AddLogStrMessage("downloadAssetEnd", false);
        // isError decides between cleaning up after a failed placeholder and building the
        // downloaded model.
        if (isError)
        {
            // Four toasts are possible: wording for hard decoration or for a product, chosen by
            // isDisplayFacHard, with the product ID appended when proDto is known.
            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("downloadAssetEnd 1", false);
            //模型下载网络异常Toast
            if (DrawRoomScript.drawRoomScript.isDisplayFacHard)
            {
                if (proDto != null)
                {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("网络链接不佳,硬装下载失败") + proDto.ID);
                }
                else
                {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("网络链接不佳,硬装下载失败"));
                }

            }
            else
            {
                if (proDto != null)
                {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("网络链接不佳,产品下载失败") + proDto.ID);
                }
                else
                {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("网络链接不佳,产品下载失败"));
                }
            }
            // On iPad, Auto and Android a failed placeholder is always removed. Elsewhere only
            // hard-decoration sorts are removed, and furniture keeps a red box that can be
            // retried.
            bool isDelMySelf = false;
            //一定删除
            if (ShareMethods.curDeviceType == MyDeviceType.iPad || ShareMethods.curDeviceType == MyDeviceType.Auto || ShareMethods.curDeviceType == MyDeviceType.Android)
            {
                isDelMySelf = true;
            }
            else if (proDto != null)
            {
                // On other devices with proDto null, isDelMySelf stays false, so the box is kept
                // and marked failed.
                switch (proDto.proSort)
                {
                    case ProduceSortList.defaultQiangZhiID:
                    case ProduceSortList.defaultZhengQiang:
                    case ProduceSortList.defaultQiangZhuanID:
                    case ProduceSortList.defaultTiJiaoXian:
                    case ProduceSortList.defaultDingXian:
                    case ProduceSortList.defaultDiBanID:
                    case ProduceSortList.defaultDiZhuanID:
                    case ProduceSortList.defaultDiJiaoID:
                    case ProduceSortList.defaultTianHuaBanID:
                    case ProduceSortList.defaultDingQi:
                    case ProduceSortList.defaultKouBan:
                    case ProduceSortList.defaultYaoXian:
                    case ProduceSortList.defaultGuiZaoNiChanPin:
                        isDelMySelf = true;
                        break;
                }
            }
            string waitingGUIDTemp = waitingGUID;
            if (isDelMySelf)
            {
                //字典表先备份
                Dictionary<string, string> tempDic = new Dictionary<string, string>(waitingLoadDic);
                // The queue entry is removed only when it holds this product's ID, checked first
                // under the GUID and then under GUID + "_3D". Example: waitingLoadDic["g1_3D"] =
                // "p7", with proDto.ID "p7" and waitingGUID "g1", removes "g1_3D".
                if (!string.IsNullOrEmpty(waitingGUIDTemp) && tempDic.ContainsKey(waitingGUIDTemp) && proDto != null && tempDic[waitingGUIDTemp] == proDto.ID)
                {
                    waitingLoadDic.Remove(waitingGUIDTemp);
                }
                else if (!string.IsNullOrEmpty(waitingGUIDTemp) && tempDic.ContainsKey(waitingGUIDTemp + "_3D") && proDto != null && tempDic[waitingGUIDTemp + "_3D"] == proDto.ID)
                {
                    waitingLoadDic.Remove(waitingGUIDTemp + "_3D");
                }

                // Both box objects and the loadingBoxs kind entry for the GUID are removed, so no
                // failed box stays on screen.
                if (!string.IsNullOrEmpty(waitingGUIDTemp) && _2DLoadingBoxDic.ContainsKey(waitingGUIDTemp))
                {
                    _2DLoadingBoxDic.Destroy(waitingGUIDTemp);
                }
                if (!string.IsNullOrEmpty(waitingGUIDTemp) && _3DLoadingBoxDic.ContainsKey(waitingGUIDTemp))
                {
                    _3DLoadingBoxDic.Destroy(waitingGUIDTemp);
                }
                if (!string.IsNullOrEmpty(waitingGUIDTemp) && loadingBoxs.ContainsKey(waitingGUIDTemp))
                {
                    loadingBoxs.Remove(waitingGUIDTemp);
                }
            }
            else
            {
                // When the box is kept, it is flagged so that ReDownloadLoadingBox will accept it,
                // and the pending queue entry is cleared.
                changeLoadingBoxDownloadError(waitingGUIDTemp);
                // Here the queue entry is cleared without comparing IDs: under the GUID when
                // present, or else under GUID + "_3D".
                if (!string.IsNullOrEmpty(waitingGUIDTemp) && waitingLoadDic.ContainsKey(waitingGUIDTemp))
                {
                    waitingLoadDic.Destroy(waitingGUIDTemp);
                }
                else if (!string.IsNullOrEmpty(waitingGUIDTemp) && waitingLoadDic.ContainsKey(waitingGUIDTemp + "_3D"))
                {
                    waitingLoadDic.Remove(waitingGUIDTemp + "_3D");
                }
            }
            // On those devices the pending door, window or hole record is also removed, so a
            // failed opening does not remain without a model.
            if (proDto != null && (ShareMethods.curDeviceType == MyDeviceType.iPad || ShareMethods.curDeviceType == MyDeviceType.Auto || ShareMethods.curDeviceType == MyDeviceType.Android))
            {
                switch (proDto.proSort)
                {
                    case ProduceSortList.defaultMenID:
                        // Each opening record is removed only if the GUID is in the matching
                        // dictionary: doors, the three window sorts, or wall holes.
                        if (!string.IsNullOrEmpty(waitingGUIDTemp) && _doorDtoDic.ContainsKey(waitingGUIDTemp))
                        {
                            _doorDtoDic.Remove(waitingGUIDTemp);
                        }
                        break;
                    case ProduceSortList.defaultChuangID:
                    case ProduceSortList.defaultLuoDiChuangID:
                    case ProduceSortList.defultYangTai:
                        if (!string.IsNullOrEmpty(waitingGUIDTemp) && _winDtoDic.ContainsKey(waitingGUIDTemp))
                        {
                            _winDtoDic.Remove(waitingGUIDTemp);
                        }
                        break;
                    case ProduceSortList.defaultWallHole:
                        if (!string.IsNullOrEmpty(waitingGUIDTemp) && _holeDtoDic.ContainsKey(waitingGUIDTemp))
                        {
                            _holeDtoDic.Remove(waitingGUIDTemp);
                        }
                        break;
                }
            }
        }
        else
        {
            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("downloadAssetEnd 2", false);
            //设置本组GUID的模型下载信息下载成功（本组的相同模型也需要设置）
            ChangeGroupDownloadProIDs(proDto.ID);

            // Sends the product to its builder by sort. Most builders are coroutines because they
            // load meshes or textures over several frames.
            switch (proDto.proSort)
            {
                case ProduceSortList.defaultMenID:
                    // Builders receive waitingGUID, the same key under which the boxes above are
                    // stored.
                    StartCoroutine(CreateDoorGobj(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultChuangID:
                case ProduceSortList.defaultLuoDiChuangID:
                case ProduceSortList.defultYangTai:
                    StartCoroutine(CreateWinGobj(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultWallHole:
                    StartCoroutine(CreateHoleGobj(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultQiangZhiID:
                case ProduceSortList.defaultZhengQiang:
                case ProduceSortList.defaultQiangZhuanID:
                    // Wall textures are applied without a coroutine, and this is the only builder
                    // here that also receives roomProDto.
                    ModificationWallPaper(proDto, roomProDto, waitingGUID);
                    break;
                case ProduceSortList.defaultDiBanID:
                case ProduceSortList.defaultDiZhuanID:
                case ProduceSortList.defaultDiJiaoID:
                    StartCoroutine(ModificationFloorTexture(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultBedID:
                case ProduceSortList.defaultShiPinID:
                case ProduceSortList.defaultDiTanID:
                case ProduceSortList.defaultPinHua:
                case ProduceSortList.defaultHuanRaoZhuo:
                case ProduceSortList.defaultHuanRaoYi:
                case ProduceSortList.defaultCommon:
                    StartCoroutine(CreateProductGobj(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultDingQi:
                case ProduceSortList.defaultKouBan:
                    StartCoroutine(ModificationCellingTexture(proDto, waitingGUID));
                    break;
                case ProduceSortList.defaultGuiZaoNiChanPin:
                    StartCoroutine(CreateGuiZaoNiShangPin3DGobj(proDto, waitingGUID));
                    break;
                // These sorts have no builder here, so a successful download creates nothing.
                case ProduceSortList.defaultTianHuaBanID:
                case ProduceSortList.defaultTiJiaoXian:
                case ProduceSortList.defaultDingXian:
                    break;
                // Any sort not listed above is built as a general product.
                default:
                    StartCoroutine(CreateProductGobj(proDto, waitingGUID));
                    break;
            }
        }
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("downloadAssetEnd end", false);
    }
    /// <summary>
    /// 删除当前click的物体
    /// </summary>
    public void DeleteLoadingBox()
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("DeleteLoadingBox start", false);

        // Nothing happens when no box is chosen.
        if (currentChooseBox != null && currentChooseBox.Length > 0)
        {
            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("DeleteLoadingBox 1", false);

            string currentGuid = currentChooseBox;
            // In 3D, box keys carry suffixes. "A_B_3D_Floor" becomes "A_B" and "A_3D" becomes "A",
            // which gives the data GUID. In 2D the key is used as it is.
            if (currentGuid.Contains("_3D"))
            {
                // Outside 3D, a key that contains "_3D" is used as it is.
                if (ShareMethods.is3D)
                {
                    string[] temp = currentGuid.Split('_');
                    if (currentGuid.Contains("_Floor"))
                    {
                        currentGuid = temp[0] + "_" + temp[1];
                    }
                    else
                    {
                        currentGuid = temp[0];
                    }
                }
            }
            //当前LoadingBox移除则循环下载中一定没掉
            if (!loadingBoxs.ContainsKey(currentGuid) && waitingLoadDic.ContainsKey(currentGuid))
            {
                // This branch covers a box that is still queued but has no kind in loadingBoxs.
                // The queued value replaces currentGuid, and the original key is kept in
                // loadingBoxGUID so the boxes can still be removed. Example: waitingLoadDic["b1"]
                // = "g9" makes currentGuid "g9" while loadingBoxGUID stays "b1".
                string loadingBoxGUID = currentGuid;

                currentGuid = waitingLoadDic[currentGuid];
                HouseGroupProduct cHouseGroupLeve1 = null;
                HouseGroupProduct cHouseGroupLeve2 = null;
                // When the queued value belongs to a group, cHouseGroupLeve2 is the group whose
                // whole tree is soft-deleted below.
                GroupController.Instance.GetProductInGroupAndLevel1Group(currentGuid, out cHouseGroupLeve1, out cHouseGroupLeve2);

                //组合数据有
                if (cHouseGroupLeve2 != null)
                {
                    // Setting DeleteStatus to 1 hides the item but keeps its data, which is what
                    // allows undo.
                    cHouseGroupLeve2.DeleteStatus = 1;

                    //组合的子组合
                    List<HouseGroupProduct> subGroups = GroupController.Instance.GetGroupSubGroups(cHouseGroupLeve2);
                    // Every nested group and every product under the group gets DeleteStatus 1,
                    // and each product's boxes in both views are destroyed.
                    foreach (HouseGroupProduct subHouseGroupProduct in subGroups)
                    {
                        if (subHouseGroupProduct != null)
                        {
                            subHouseGroupProduct.DeleteStatus = 1;
                        }
                    }

                    //组合下所有的物体需要删除（屏蔽删除）做撤销
                    List<string> subProductGUIDs = GroupController.Instance.GetGroupAllSubProduct(cHouseGroupLeve2);
                    for (int i = 0; i < subProductGUIDs.Count; i++)
                    {
                        RoomProductDto t = ShareMethods.GetProductDataByGUID(subProductGUIDs[i]);
                        if (t != null)
                        {
                            t.DeleteStatus = 1;
                            _2DLoadingBoxDic.Destroy(t.gUID);
                            _3DLoadingBoxDic.Destroy(t.gUID);
                            // For products of category 3175, the linked record's back-reference is
                            // cleared so it does not point at a deleted item.
                            if (t.categoryID == 3175 && t.BeddingGUID != null && t.BeddingGUID.Length > 5)
                            {
                                RoomProductDto beddingProduct = ShareMethods.GetProductDataByGUID(t.BeddingGUID);
                                if (beddingProduct != null)
                                {
                                    beddingProduct.BeddingGUID = null;
                                }
                            }
                        }
                    }
                }


                // Boxes are removed under the original key. In 3D they are also removed under the
                // queued value.
                if (_2DLoadingBoxDic.ContainsKey(loadingBoxGUID))
                {
                    _2DLoadingBoxDic.Destroy(loadingBoxGUID);
                }

                if (_2DLoadingBoxDic.ContainsKey(loadingBoxGUID))
                {
                    _2DLoadingBoxDic.Destroy(loadingBoxGUID);
                }

                if (_3DLoadingBoxDic.ContainsKey(currentGuid))
                {
                    _3DLoadingBoxDic.Destroy(currentGuid);
                }
                if (_3DLoadingBoxDic.ContainsKey(loadingBoxGUID))
                {
                    _3DLoadingBoxDic.Destroy(loadingBoxGUID);
                }
                if (waitingLoadDic.ContainsKey(loadingBoxGUID))
                {
                    waitingLoadDic.Destroy(loadingBoxGUID);
                }

                if (waitingLoadDic.ContainsKey(loadingBoxGUID))
                {
                    waitingLoadDic.Destroy(loadingBoxGUID);
                }
                //空间证明3D
                if (ShareMethods.is3D)
                {
                    // In 3D, the objects that GetWinAndDoor2DGObj and GetProductGObj find for the
                    // original key are destroyed as well.
                    GameObject current = ShareMethods.GetWinAndDoor2DGObj(loadingBoxGUID, false);
                    if (current != null)
                    {
                        Destroy(current);
                    }
                    GameObject currentHD = ShareMethods.GetProductGObj(loadingBoxGUID);
                    if (currentHD != null)
                    {
                        Destroy(currentHD);
                    }
                }
            }
            else if (loadingBoxs.ContainsKey(currentGuid))
            {
                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("DeleteLoadingBox 2", false);
                string loadingBoxProDto = loadingBoxs[currentGuid];
                // loadingBoxs holds the kind of item behind each box. Each kind clears its own
                // data: textures are reset to empty IDs, and objects get DeleteStatus 1.
                switch (loadingBoxProDto)
                {
                    // The "zuhe" kind applies the same group soft-delete as the queued branch
                    // above, here to the group of currentGuid.
                    case "zuhe":
                        {
                            HouseGroupProduct cHouseGroupLeve1 = null;
                            HouseGroupProduct cHouseGroupLeve2 = null;
                            GroupController.Instance.GetProductInGroupAndLevel1Group(currentGuid, out cHouseGroupLeve1, out cHouseGroupLeve2);
                            if (cHouseGroupLeve2 != null)
                            {
                                cHouseGroupLeve2.DeleteStatus = 1;

                                //组合的子组合
                                List<HouseGroupProduct> subGroups = GroupController.Instance.GetGroupSubGroups(cHouseGroupLeve2);
                                foreach (HouseGroupProduct subHouseGroupProduct in subGroups)
                                {
                                    if (subHouseGroupProduct != null)
                                    {
                                        subHouseGroupProduct.DeleteStatus = 1;
                                    }
                                }

                                //组合下所有的物体需要删除（屏蔽删除）做撤销
                                List<string> subProductGUIDs = GroupController.Instance.GetGroupAllSubProduct(cHouseGroupLeve2);
                                for (int i = 0; i < subProductGUIDs.Count; i++)
                                {
                                    RoomProductDto t = ShareMethods.GetProductDataByGUID(subProductGUIDs[i]);
                                    if (t != null)
                                    {
                                        t.DeleteStatus = 1;
                                        _2DLoadingBoxDic.Destroy(t.gUID);
                                        _3DLoadingBoxDic.Destroy(t.gUID);
                                        if (t.categoryID == 3175 && t.BeddingGUID != null && t.BeddingGUID.Length > 5)
                                        {
                                            RoomProductDto beddingProduct = ShareMethods.GetProductDataByGUID(t.BeddingGUID);
                                            if (beddingProduct != null)
                                            {
                                                beddingProduct.BeddingGUID = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "floor":

                        {
                            // The floor kind clears the room's floor texture ID and the ProductID
                            // of its FloorTex record, setting both to empty strings. No object is
                            // deleted.
                            RoomDto roomData = ShareMethods.GetRoomDtoDataByGUID(currentGuid);
                            if (roomData != null)
                            {
                                roomData.floorTextureID = "";
                                roomData.FloorTex.ProductID = "";
                            }
                        }
                        break;
                    case "bodaxianfenqu":
                        {
                            BoDaXianDto boDaXianDto = ShareMethods.shareMethods.getBoDaXianDtoByFenquGUID(currentGuid);
                            if (boDaXianDto != null)
                            {
                                boDaXianDto.DeleteStatus = 1;
                            }
                        }
                        break;
                    case "ceiling":
                        {
                            RoomDto roomData = ShareMethods.GetRoomDtoDataByGUID(currentGuid);
                            if (roomData != null)
                            {
                                roomData.ceilingTextureID = "";
                            }
                        }

                        break;
                    case "wall_a":
                        {
                            RoomWallDto wallData = ShareMethods.GetWallDataByGUID(currentGuid);
                            if (wallData != null)
                            {
                                wallData.WallmeshATextureID = "";
                            }

                        }
                        break;
                    case "wall_b":
                        {
                            RoomWallDto wallData = ShareMethods.GetWallDataByGUID(currentGuid);
                            if (wallData != null)
                            {
                                wallData.WallmeshATextureID = "";
                            }
                        }
                        break;
                    case "yaoxian":
                        {
                            YaoXianDto yaoXianDto = ShareMethods.shareMethods.getYaoXianDtoByFenquGUID(currentGuid);
                            if (yaoXianDto != null)
                            {
                                yaoXianDto.DeleteStatus = 1;
                            }
                        }
                        break;
                    case "product":
                        {
                            RoomProductDto proDto = ShareMethods.GetProductDataByGUID(currentGuid);
                            if (proDto != null)
                            {
                                HouseGroupProduct cHouseGroupLeve1 = null;
                                HouseGroupProduct cHouseGroupLeve2 = null;
                                GroupController.Instance.GetProductInGroupAndLevel1Group(proDto.gUID, out cHouseGroupLeve1, out cHouseGroupLeve2);
                                //单个物体
                                if (cHouseGroupLeve2 == null)
                                {
                                    // The undo entry is written before DeleteStatus changes, on
                                    // the 3D or 2D undo stack to match the current view.
                                    if (ShareMethods.is3D)
                                    {
                                        CHous3D_UndoAndRedo.Instance.InsertOperation(ThreeDUndoOrRedoType.ChangeFurniture, null, null, proDto);

                                    }
                                    else
                                    {
                                        CHouse2D_UndoAndRedo.cHouse2D_UndoAndRedo.InsertUndoAndRedo(UndoOrRedoType.DeleteFurniture, null, null, null, proDto);

                                    }
                                    proDto.DeleteStatus = 1;

                                    DownloadManage.downloadManage.deleteLoadingBoxRemoveLoadList(proDto.gUID);//downloadManage.loadList里面有包含的话，删除掉
                                }
                                else
                                {
                                    //后加自己产品，不删除
                                    GroupController.Instance.delGroup(cHouseGroupLeve1, cHouseGroupLeve2, ShareMethods.is3D, true);
                                    // After the whole group that contains the product has been
                                    // deleted, the 2D arrows are closed with no target.
                                    DragFurnitureOrDoorWin.current.openOrCloseArrow2D(false, null, null);
                                }
                            }
                        }
                        break;
                    case "door":
                        {
                            RoomWallDoorDto dto = ShareMethods.searchDoorFromData(currentGuid, false);
                            if (dto != null)
                            {
                                dto.DeleteStatus = 1;
                                // After an opening is deleted, the wall mesh is rebuilt so the
                                // cut-out disappears.
                                RoomWallDto wall = ShareMethods.GetWallDataByGUID(dto.wallGUID);
                                if (wall != null)
                                {
                                    CHouse3D.cHouse3D.CreateWinAndDoorWallMesh(wall);
                                }
                            }
                        }
                        break;
                    case "window":
                        {
                            // Windows and holes follow the door case: soft-delete the record, then
                            // rebuild its wall's mesh.
                            RoomWallWindowDto dto = ShareMethods.searchWindowFromData(currentGuid, false);
                            if (dto != null)
                            {
                                dto.DeleteStatus = 1;
                                RoomWallDto wall = ShareMethods.GetWallDataByGUID(dto.wallGUID);
                                if (wall != null)
                                {
                                    CHouse3D.cHouse3D.CreateWinAndDoorWallMesh(wall);
                                }
                            }
                        }
                        break;
                    case "hole":
                        {
                            RoomWallHoleDto dto = ShareMethods.searchHoleFromData(currentGuid, false);
                            if (dto != null)
                            {
                                dto.DeleteStatus = 1;
                                RoomWallDto wall = ShareMethods.GetWallDataByGUID(dto.wallGUID);
                                if (wall != null)
                                {
                                    CHouse3D.cHouse3D.CreateWinAndDoorWallMesh(wall);
                                }
                            }
                        }
                        break;
                }
                // Boxes can be keyed by the full GUID or by its part before the first "_", so both
                // forms are removed from every dictionary.
                string currentGUID = currentGuid.Split('_')[0];
                // Example: for "A_B", both "A_B" and "A" are removed. For a plain "A", both checks
                // test the same key.
                if (_2DLoadingBoxDic.ContainsKey(currentGuid))
                {
                    _2DLoadingBoxDic.Destroy(currentGuid);
                }
                if (_2DLoadingBoxDic.ContainsKey(currentGUID))
                {
                    _2DLoadingBoxDic.Destroy(currentGUID);
                }

                if (_3DLoadingBoxDic.ContainsKey(currentGuid))
                {
                    _3DLoadingBoxDic.Destroy(currentGuid);
                }
                if (_3DLoadingBoxDic.ContainsKey(currentGUID))
                {
                    _3DLoadingBoxDic.Destroy(currentGUID);
                }
                if (waitingLoadDic.ContainsKey(currentGUID))
                {
                    waitingLoadDic.Destroy(currentGUID);
                }

                if (waitingLoadDic.ContainsKey(currentGuid))
                {
                    waitingLoadDic.Destroy(currentGuid);
                }

                //空间证明3D
                if (ShareMethods.is3D)
                {
                    GameObject current = ShareMethods.GetWinAndDoor2DGObj(currentGuid, false);
                    if (current != null)
                    {
                        Destroy(current);
                    }
                    GameObject currentHD = ShareMethods.GetProductGObj(currentGuid);
                    if (currentHD != null)
                    {
                        Destroy(currentHD);
                    }
                }
            }
        }
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("DeleteLoadingBox end", false);

    }

    /// <summary>
    /// 重下当前click的物体
    /// </summary>
    public void ReDownloadLoadingBox(string chooseBoxGUID)
    {
        //当前点中loadingbox不为空；处于下载中的物体
        if (chooseBoxGUID != null && chooseBoxGUID.Length > 0 )
        {
            // The box key is reduced to the data GUID in the same way as in DeleteLoadingBox.
            string currentGuid = chooseBoxGUID;
            if (currentGuid.Contains("_3D"))
            {
                if (ShareMethods.is3D)
                {
                    string[] temp = currentGuid.Split('_');
                    if (currentGuid.Contains("_Floor"))
                    {
                        currentGuid = temp[0] + "_" + temp[1];
                    }
                    else
                    {
                        currentGuid = temp[0];
                    }
                }

            }
            // A retry happens only for a box in the current view's dictionary that is flagged
            // isDownloadError. Any other box, including one still downloading, only gets the toast
            // at the end.
            bool isNeedReDownload = false;
            // Keeps "0" unless a failed box supplies its proID.
            string firstProID = "0";
            if (ShareMethods.is3D)
            {
                if (!string.IsNullOrEmpty(currentGuid) && _3DLoadingBoxDic.ContainsKey(currentGuid))
                {
                    GameObject t = _3DLoadingBoxDic[currentGuid];
                    if (t != null)
                    {
                        LoadingBoxDto l = t.GetComponent<LoadingBoxDto>();
                        if (l != null)
                        {
                            // Only a box flagged by changeLoadingBoxDownloadError passes this
                            // check.
                            if (l.isDownloadError)
                            {
                                isNeedReDownload = true;
                                firstProID = l.proID;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(currentGuid) && _2DLoadingBoxDic.ContainsKey(currentGuid))
                {
                    GameObject t = _2DLoadingBoxDic[currentGuid];
                    if (t != null)
                    {
                        LoadingBoxDto l = t.GetComponent<LoadingBoxDto>();
                        if (l != null)
                        {
                            if (l.isDownloadError)
                            {
                                isNeedReDownload = true;
                                firstProID = l.proID;
                            }
                        }
                    }
                }
            }
            if (isNeedReDownload)
            {
                bool isNeedDownloadLoadMoudelInfo = false;
                bool isFromGroup = false;
                List<string> needDownloadProIDList = new List<string>();
                // The box's own product ID is always the first entry in the list.
                needDownloadProIDList.Add(firstProID);
                // A product ID longer than ten characters is treated as a group ID, so the whole
                // group's details are fetched again instead of one product's models.
                if (!string.IsNullOrEmpty(firstProID) && firstProID.Length > 10)
                {
                    isFromGroup = true;
                    isNeedDownloadLoadMoudelInfo = true;
                }
                else
                {
                    HouseGroupProduct cHouseGroupLeve1 = null;
                    HouseGroupProduct cHouseGroupLeve2 = null;
                    GroupController.Instance.GetProductInGroupAndLevel1Group(currentGuid, out cHouseGroupLeve1, out cHouseGroupLeve2);
                    if (cHouseGroupLeve2 != null)
                    {
                        // For a product inside a group, every live sibling whose first model entry
                        // is missing or has no ID is collected, so the model info can be fetched
                        // again.
                        List<string> allSubGUID = GroupController.Instance.GetGroupAllSubProduct(cHouseGroupLeve2);
                        foreach (string guid in allSubGUID)
                        {
                            RoomProductDto proDto = ShareMethods.GetProductDataByGUID(guid);
                            // Deleted siblings, those whose DeleteStatus is not 0, are skipped.
                            if (proDto != null && proDto.DeleteStatus == 0)
                            {
                                Products tempProDto = CSencesController.Instance.fnGetProducts(proDto.productID, null, null);
                                // Three cases count as missing model info: no Products entry or an
                                // empty ModelList, a null first model, or a first model with an
                                // empty ID.
                                if (tempProDto != null && tempProDto.ModelList != null && tempProDto.ModelList.Count > 0)
                                {
                                    ProductModels firstModel = tempProDto.ModelList[0];
                                    if (firstModel != null && string.IsNullOrEmpty(firstModel.ID))
                                    {
                                        isNeedDownloadLoadMoudelInfo = true;
                                        if (!needDownloadProIDList.Contains(proDto.productID))
                                        {
                                            needDownloadProIDList.Add(proDto.productID);
                                        }
                                    }
                                    else if (firstModel == null)
                                    {
                                        isNeedDownloadLoadMoudelInfo = true;
                                        if (!needDownloadProIDList.Contains(proDto.productID))
                                        {
                                            needDownloadProIDList.Add(proDto.productID);
                                        }
                                    }
                                }
                                else
                                {
                                    isNeedDownloadLoadMoudelInfo = true;
                                    if (!needDownloadProIDList.Contains(proDto.productID))
                                    {
                                        needDownloadProIDList.Add(proDto.productID);
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // A standalone product only needs fresh model info when its cached
                        // Products entry has no usable first model.
                        Products tempProDto = CSencesController.Instance.fnGetProducts(firstProID, null, null);
                        if (tempProDto != null && tempProDto.ModelList != null && tempProDto.ModelList.Count > 0)
                        {
                            ProductModels firstModel = tempProDto.ModelList[0];
                            if (firstModel != null && string.IsNullOrEmpty(firstModel.ID))
                            {
                                isNeedDownloadLoadMoudelInfo = true;
                            }
                            else if (firstModel == null)
                            {
                                isNeedDownloadLoadMoudelInfo = true;
                            }
                        }
                        else
                        {
                            isNeedDownloadLoadMoudelInfo = true;
                        }
                    }
                }
                // The three retry paths are exclusive and tested in this order: group ID, missing
                // model info, then a direct restart of the download.
                if (isFromGroup)
                {
                    string groupGUID = firstProID;
                    //字典表先备份
                    Dictionary<string, string> tempDic = new Dictionary<string, string>(downloadAndCreateAssect.waitingLoadDic);
                    // Finds the group GUID that was queued under this placeholder key. If the key
                    // is not present (the download error cleared it), groupGUID stays the box's
                    // group ID.
                    foreach (string key in tempDic.Keys)
                    {
                        if (key == currentGuid)
                        {
                            groupGUID = tempDic[key];
                            break;
                        }
                    }
                    // The reload is asynchronous. The group is only inserted and marked as
                    // downloaded when both the request and the server operation succeed; otherwise
                    // the user sees a toast.
                    PCController.pcController.personGroupsDetailOnline(groupGUID, delegate (bool isSuccess, FavrioutGroupsDetailReponseData tempData)
                    {
                        // tempData.IsOperationSuccess is read only when isSuccess is true.
                        if (isSuccess && tempData.IsOperationSuccess)
                        {
                            PCDatabase.pcDatabase.InsertFavrioutGroup(tempData.Result);
                            CUserInterface.userInterface.GroupDownloaded(groupGUID);
                        }
                        else
                        {
                            CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("组合数据获取失败"));
                        }
                    });

                }
                else if (isNeedDownloadLoadMoudelInfo)
                {
                    //调用service
                    redownloadCallAPI(currentGuid, firstProID);
                }
                else
                {
                    // Takes a snapshot of the active view's box dictionary, because the retries
                    // below can add or remove boxes while it is being read.
                    Dictionary<string, GameObject> tempDic = null;
                    // The snapshot comes from the current view, so a retry in 3D only considers 3D
                    // boxes.
                    if (ShareMethods.is3D)
                    {
                        tempDic = new Dictionary<string, GameObject>(_3DLoadingBoxDic);
                    }
                    else
                    {
                        tempDic = new Dictionary<string, GameObject>(_2DLoadingBoxDic);
                    }
                    HouseGroupProduct cHouseGroupLeve1 = null;
                    HouseGroupProduct cHouseGroupLeve2 = null;
                    GroupController.Instance.GetProductInGroupAndLevel1Group(currentGuid, out cHouseGroupLeve1, out cHouseGroupLeve2);
                    //组合数据
                    if (cHouseGroupLeve2 != null)
                    {
                        // For a product inside a group, the coroutine below retries every
                        // sub-product that still has a box.
                        StartCoroutine(redownloadGroupProLoadingbox(cHouseGroupLeve2, tempDic));
                    }
                    else
                    {
                        // Other boxes showing the same product ID are retried as well.
                        // redownloadedGUID ensures that no key is retried twice in one pass.
                        RoomProductDto tempData = ReDownloadProductByGUID(currentGuid, false);
                        if (tempData != null)
                        {
                            List<string> redownloadedGUID = new List<string>();
                            redownloadedGUID.Add(currentGuid);
                            foreach (string key in tempDic.Keys)
                            {
                                // Keys containing the current GUID, such as its "_3D" or "_Floor"
                                // variants, are skipped because the first retry already covered
                                // them.
                                if (!key.Contains(currentGuid))
                                {
                                    GameObject tempGobj = tempDic[key];
                                    if (tempGobj != null)
                                    {
                                        LoadingBoxDto tempLDto = tempGobj.GetComponent<LoadingBoxDto>();
                                        if (tempLDto != null)
                                        {
                                            // A box is retried when its proID matches the product
                                            // that was just retried. Example: with currentGuid
                                            // "g1", keys "g1_3D" are skipped, while "g2" showing
                                            // the same product is retried once.
                                            if (tempLDto.proID == tempData.productID && !redownloadedGUID.Contains(key))
                                            {
                                                string redownloadGUID = key;
                                                redownloadedGUID.Add(key);
                                                ReDownloadProductByGUID(redownloadGUID, false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This toast is shown right after the retries are started, before any of them
                // finishes.
                CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("已经重新开始下载模型"));
            }
            else
            {
                CSencesController.Instance.fnNewAlertCommonToast3DToIOS(MultilingualController.GetLocalizationStringByKey("模型正在下载"));
            }
        }
    }

    /// <summary>
    /// 重新开始下载模型
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="proID"></param>
    public void redownloadCallAPI(string guid, string proID)
    {

        // Asks for details of one product ID. The GUID, the product ID and a Wall drag end type
        // are serialised into userInfo and passed along with the request to the success and fail
        // callbacks.
        List<string> proIDs = new List<string>();
        proIDs.Add(proID);



        //表格跟踪
        CallModelAPIUserInfo callModelAPIUserInfo = new CallModelAPIUserInfo();
        callModelAPIUserInfo.GUIDStr = guid;
        callModelAPIUserInfo.proIDStr = proID;
        callModelAPIUserInfo.wallPaperDragEndType = WallPaperDragEndType.Wall;
        string userInfo = Newtonsoft.Json.JsonConvert.SerializeObject(callModelAPIUserInfo);

        UnityToService.unityToService.GetProductDetailsService(proIDs, ZFTools.GetCustomerID(), false, GetProductModelsSuccessCallback, GetProductModelsFailCallback, userInfo);

    }

    /// <summary>
    /// 重下组合的数据
    /// proguid有物体guid也有组合的guid
    /// </summary>
    /// <param name="cHouseGroupLeve1"></param>
    /// <param name="temp"></param>
    private IEnumerator redownloadGroupProLoadingbox(HouseGroupProduct cHouseGroupLeve1, Dictionary<string, GameObject> temp)
    {
        List<string> redownloadedGUID = new List<string>();
        //判断组合是否存在
        if (GroupController.Instance.getGroupNodeObjIn2D(cHouseGroupLeve1.GUID) == null)
        {
            // When the group has no 2D node, it is created first, and this is yielded before any
            // product is retried.
            yield return GroupController.Instance.create2DGroupByData(cHouseGroupLeve1, false, false);
        }

        //所有子物体从新加载一遍loadingbox
        List<string> subProductGUIDs = GroupController.Instance.GetGroupAllSubProduct(cHouseGroupLeve1);
        // Only sub-products that still have a box with a LoadingBoxDto in the snapshot are
        // retried, each one only once.
        foreach (string key in subProductGUIDs)
        {
            if (temp.ContainsKey(key))
            {
                GameObject tempGobj = temp[key];
                if (tempGobj != null && tempGobj.GetComponent<LoadingBoxDto>() != null && !redownloadedGUID.Contains(key))
                {
                    string redownloadGUID = key;
                    redownloadedGUID.Add(key);
                    // The second argument is true here, while single products in
                    // ReDownloadLoadingBox pass false.
                    ReDownloadProductByGUID(redownloadGUID, true);
                }

            }
        }
       
    }
}
