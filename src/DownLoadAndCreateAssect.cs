/*
 * Creates placeholder loading boxes for room products and replaces them with textured 2D furniture
 * once a top-view texture is ready. CreateProLoadingBox is a coroutine that makes a 2D box and a
 * 3D box and starts the product asset download. CreateProLoadingBoxIn2D makes only the 2D box and
 * requests the top-view texture. Boxes are tracked in shared dictionaries keyed by the room
 * product's gUID, with waitingLoadDic mapping each gUID to its productID. When the texture
 * arrives, createProductGobjIn2D builds the furniture for every waiting gUID of that product,
 * places it in its group and room, and destroys the box. createProductGObj2D builds the furniture
 * at once when the texture is already cached, and otherwise falls back to a loading box.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;


public partial class DownloadAndCreateAssect : MonoBehaviour
{
    /// <summary>
    /// creata 2DLoadingBox  GAMEObiect
    /// </summary>
    /// <param name="_proData">RoomProductDto</param>
    /// <param name="proDto">Products</param>
    /// <param name="parent3DNode">the node of group</param>
    public IEnumerator CreateProLoadingBox(RoomProductDto _proData, Products proDto, bool showLoadingBoxDeleteBtn = false, GameObject parent3DNode = null)
    {
		// Logs start and end for diagnosis. The body runs only when the product has a non-empty ID
		// other than "0"; for any other ID, nothing is created and nothing is downloaded.
		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBox start");
		// When no Products is passed, it is looked up through CSencesController by the room
		// product's productID.
		if (proDto == null)
        {
            proDto = CSencesController.Instance.fnGetProducts(_proData.productID, null, null);
        }
        if (proDto.ID != "0" && proDto.ID != null && proDto.ID.Length > 0)

        {
            // coordinate is an underscore-separated string whose first two parts are the plan x
            // and y. For example, "120_-45" gives x = 120 and y = -45. float.Parse throws if
            // either part is not a number.
            float xValue = float.Parse(_proData.coordinate.Split('_')[0]);
            float yValue = float.Parse(_proData.coordinate.Split('_')[1]);

            GameObject _3DBox = null;


            // The 2D box is a copy of CHouse2D's ga2DBox prefab, added by NGUITools.AddChild under
            // the house parent. It stays there unless the group logic below moves it.
            GameObject gaBox2D = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D.ga2DBox);

			// The LoadingBoxDto on the box carries the product ID and whether the box shows a
			// delete button.
			LoadingBoxDto _2DLoadingBoxDto = gaBox2D.GetComponent<LoadingBoxDto>();
			if (_2DLoadingBoxDto != null && proDto != null)
			{
				_2DLoadingBoxDto.proID = proDto.ID;
				_2DLoadingBoxDto.showDeleteBtn = showLoadingBoxDeleteBtn;
			}


			// Only the prefab's first child is put on the 2D layer, so the prefab must have at
			// least one child.
			Model3DLayer.set2DGObjLayer(gaBox2D.transform.GetChild(0).gameObject);

            // With a 3D parent node, the 2D box goes under the 2D group node that has the same
            // name. If that node is missing, the product's level-1 group is looked up. When the
            // product is grouped and the level-1 group has no 2D node yet, that node is built and
            // the lookup by parent3DNode.name is repeated. In every other case the box stays under
            // the house parent.
            if (parent3DNode != null)
            {
                GameObject groupNodeObj = GroupController.Instance.getGroupNodeObjIn2D(parent3DNode.name);
                if (groupNodeObj != null)
                {
                    gaBox2D.transform.parent = groupNodeObj.transform;
                }
                else
                {
                    HouseGroupProduct hgProParent = null;
                    HouseGroupProduct level1Group = null;
                    GroupController.Instance.GetProductInGroupAndLevel1Group(_proData.gUID, out hgProParent, out level1Group);
                    if (hgProParent != null)
                    {
                        if (GroupController.Instance.getGroupNodeObjIn2D(level1Group.GUID) == null)
                        {
                            // This coroutine yields the result of create2DGroupByData to Unity's
                            // scheduler, so the group nodes can be built before the second lookup.
                            yield return GroupController.Instance.create2DGroupByData(level1Group, false, false);
                            groupNodeObj = GroupController.Instance.getGroupNodeObjIn2D(parent3DNode.name);
                            if (groupNodeObj != null)
                            {
                                gaBox2D.transform.parent = groupNodeObj.transform;
                            }
                        }
                    }
                }

            }


            // The z value depends on the product sort: DiTan, ShiPin, and everything else (JiaJu).
            // This keeps the kinds of product on separate z planes in the plan view.
            if (proDto.proSort == ProduceSortList.defaultDiTanID)
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultDiTan2DZNum);
            }
            else if (proDto.proSort == ProduceSortList.defaultShiPinID)
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultShiPin2DZNum);
            }
            else
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultJiaJu2DZNum);
            }

            // A fixed rotation of (-90, -90, -90) turns the box prefab to face the plan camera.
            // The same angles are used in CreateProLoadingBoxIn2D.
            gaBox2D.transform.eulerAngles = new Vector3(-90, -90, -90);


            float width_realSize = 0;
            float high_realSize = 0;

            // PinHua room products, and products without models, take their size from the room
            // product's realSize ("width_height"). All other products take it from the first
            // model's Length and Weight, truncated to whole numbers. For example, with a
            // furnitureScale of 10, a Length of 1805 gives 180.
            if (ShareMethods.shareMethods.CheckRoomProductIsPinHua(_proData) || proDto.ModelList == null || proDto.ModelList.Count == 0)
            {
                width_realSize = float.Parse(_proData.realSize.Split('_')[0]) / ShareMethods.furnitureScale;
                high_realSize = float.Parse(_proData.realSize.Split('_')[1]) / ShareMethods.furnitureScale;

            }
            else
            {

                width_realSize = (int)(proDto.ModelList[0].Length / ShareMethods.furnitureScale);
                high_realSize = (int)(proDto.ModelList[0].Weight / ShareMethods.furnitureScale);


            }


            // Width goes on x and the second size value goes on z, while y stays a fixed 5. The
            // BoxCollider of size one then scales with the box.
            gaBox2D.transform.localScale = new Vector3(width_realSize, 5, high_realSize);

            // The box is named after the gUID. That name is also passed to fnStartLoadBoxIn3D, so
            // the 3D box is tied to the same key.
            gaBox2D.name = _proData.gUID;
            gaBox2D.AddComponent<BoxCollider>().size = Vector3.one;


            // Each registration below is skipped when the gUID is already present. A second call
            // for the same gUID still creates new boxes, but the dictionaries keep the first ones.
            if (!loadingBoxs.ContainsKey(_proData.gUID))
            {
                loadingBoxs.Add(_proData.gUID, "product");
            }


            // localPosition was set after any reparenting, so these x and y are the parsed
            // coordinate values.
            Vector2 currentLoadPosition = new Vector2(gaBox2D.transform.localPosition.x, gaBox2D.transform.localPosition.y);


            // fnStartLoadBoxIn3D returns the 3D placeholder through its out parameter. The code
            // below uses _3DBox without a check, so this call must always produce one.
            CHouse2D.cHouse2D.fnStartLoadBoxIn3D(proDto, currentLoadPosition, null, out _3DBox, gaBox2D.name, _proData.marginFloor, 0, 0, 0, _proData);
            // Under a 3D parent, the plan x becomes local x, marginFloor becomes local y and the
            // plan y becomes local z. Each value is divided by exceptNum to convert plan units
            // into scene units.
            if (parent3DNode != null)
            {
                _3DBox.transform.parent = parent3DNode.transform;
                _3DBox.transform.localPosition = new Vector3(currentLoadPosition.x / ShareMethods.exceptNum, _proData.marginFloor / ShareMethods.exceptNum, currentLoadPosition.y / ShareMethods.exceptNum);
            }

            LoadingBoxDto _3DLoadingBoxDto = _3DBox.GetComponent<LoadingBoxDto>();
            if (_3DLoadingBoxDto != null && proDto != null)
            {
                _3DLoadingBoxDto.proID = proDto.ID;
                _3DLoadingBoxDto.showDeleteBtn = showLoadingBoxDeleteBtn;
            }



            _3DBox.AddComponent<BoxCollider>().size = Vector3.one;

            // The 2D and 3D boxes are registered by gUID, so the download callbacks can find and
            // remove them later.
            if (!_2DLoadingBoxDic.ContainsKey(_proData.gUID))
            {
                _2DLoadingBoxDic.Add(_proData.gUID, gaBox2D);
            }

            if (!_3DLoadingBoxDic.ContainsKey(_proData.gUID))
            {
                _3DLoadingBoxDic.Add(_proData.gUID, _3DBox);
            }

            // waitingLoadDic maps gUID to productID. The callbacks search it by product ID to find
            // every placement that is waiting on one download.
            if (!waitingLoadDic.ContainsKey(_proData.gUID))
            {
                waitingLoadDic.Add(_proData.gUID, _proData.productID);
            }

            // For a product outside any group, marginFloor is written back from the 3D box height,
            // multiplied by exceptNum to undo the division above. Grouped products keep the
            // marginFloor they already had.
            HouseGroupProduct hgPro = null;
            HouseGroupProduct level1Group2 = null;
            GroupController.Instance.GetProductInGroupAndLevel1Group(_proData.gUID, out hgPro, out level1Group2);
            if (hgPro == null)
            {
                _proData.setProMarginFloor(_3DBox.transform.localPosition.y * ShareMethods.exceptNum);
            }


            // Waits one frame before starting the download.
            yield return 0;
			// Only PinHua room products are passed to the asset download, so their callback
			// receives the room data. Other products pass null. Both paths report to
			// downloadAssetEnd with the gUID.
			if (_proData != null && ShareMethods.shareMethods.CheckRoomProductIsPinHua(_proData))
			{
				DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, 0, new DownloadManage.downLoadProductDtoAssetCallback(downloadAssetEnd), _proData, _proData.gUID);
			}
			else
			{
				DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, 0, new DownloadManage.downLoadProductDtoAssetCallback(downloadAssetEnd), null, _proData.gUID);

			}

		}

		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBox end");

	}

    /// <summary>
    /// Returns the new 2D loading box, or null when a product that is not PinHua has no models. The
    /// PinHua path sizes the box from realSize and requests ProductDtoTextureURL. The other path
    /// uses the first model's size and PlanformUrl. Both send the texture to createProductGobjIn2D.
    /// Only the model path copies showLoadingBoxDelBtn onto the box.
    /// </summary>
    public GameObject CreateProLoadingBoxIn2D(RoomProductDto _proData, Products proDto, bool isCreateGroup, bool showLoadingBoxDelBtn = true)
    {

		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn2D start");

        if (proDto == null)
        {
            proDto = CSencesController.Instance.fnGetProducts(_proData.productID, null, null);
        }

        // Same "x_y" parsing as in the coroutine. It runs before either branch, so a malformed
        // coordinate throws even when no box would be made.
        float xValue = float.Parse(_proData.coordinate.Split('_')[0]);
        float yValue = float.Parse(_proData.coordinate.Split('_')[1]);

        GameObject gaBox2D = null;

        // Unlike the coroutine, this method creates no 3D box and does no group parenting. The box
        // always stays under the house parent.
        if (ShareMethods.shareMethods.CheckRoomProductIsPinHua(_proData))
        {
			ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn2D 1");

			gaBox2D = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D.ga2DBox);

			LoadingBoxDto _2DLoadingBoxDto = gaBox2D.GetComponent<LoadingBoxDto>();
			if (_2DLoadingBoxDto != null && proDto != null)
			{
				_2DLoadingBoxDto.proID = proDto.ID;
			}


			Model3DLayer.set2DGObjLayer(gaBox2D.transform.GetChild(0).gameObject);

            if (proDto.proSort == ProduceSortList.defaultDiTanID)
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultDiTan2DZNum);
            }
            else if (proDto.proSort == ProduceSortList.defaultShiPinID)
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultShiPin2DZNum);

            }
            else
            {
                gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultJiaJu2DZNum);
            }

            gaBox2D.transform.eulerAngles = new Vector3(-90, -90, -90);
            float width_realSize = 0;
            float high_realSize = 0;

            width_realSize = float.Parse(_proData.realSize.Split('_')[0]) / ShareMethods.furnitureScale;
            high_realSize = float.Parse(_proData.realSize.Split('_')[1]) / ShareMethods.furnitureScale;

            // The scale is (width, height, height), so y and z both take the second size value.
            // The coroutine uses a fixed 5 on y instead.
            gaBox2D.transform.localScale = new Vector3(width_realSize, high_realSize, high_realSize);

            gaBox2D.name = _proData.gUID;
            gaBox2D.AddComponent<BoxCollider>().size = Vector3.one;

            if (!loadingBoxs.ContainsKey(_proData.gUID))
            {
                loadingBoxs.Add(_proData.gUID, "product");
            }




            // The gUID is added to waitingLoadDic only when this box is newly registered. A box
            // made for a gUID that already has one stays out of both dictionaries, so
            // createProductGobjIn2D will never destroy it.
            if (!_2DLoadingBoxDic.ContainsKey(_proData.gUID))
            {
                _2DLoadingBoxDic.Add(_proData.gUID, gaBox2D);

                if (!waitingLoadDic.ContainsKey(_proData.gUID))
                {
                    waitingLoadDic.Add(_proData.gUID, _proData.productID);
                }
            }
            // The texture download receives the box and the product, and createProductGobjIn2D
            // receives them back with the texture.
            DownloadManage.downloadManage.downloadTextureAsset(_proData.ProductDtoTextureURL, 0, null, 0, null, 0, createProductGobjIn2D, gaBox2D, proDto);
        }
        else
        {
			ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn2D 2");
			if (proDto.ModelList != null && proDto.ModelList.Count > 0)
            {
                
                gaBox2D = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D.ga2DBox);

                LoadingBoxDto _2DLoadingBoxDto = gaBox2D.GetComponent<LoadingBoxDto>();
                if (_2DLoadingBoxDto != null && proDto != null)
                {
                    _2DLoadingBoxDto.proID = proDto.ID;
                    _2DLoadingBoxDto.showDeleteBtn = showLoadingBoxDelBtn;
                }

                Model3DLayer.set2DGObjLayer(gaBox2D.transform.GetChild(0).gameObject);

                if (proDto.proSort == ProduceSortList.defaultDiTanID)
                {
                    gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultDiTan2DZNum);
                }
                else if (proDto.proSort == ProduceSortList.defaultShiPinID)
                {
                    gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultShiPin2DZNum);

                }
                else
                {
                    gaBox2D.transform.localPosition = new Vector3(xValue, yValue, ShareMethods.defaultJiaJu2DZNum);
                }

                gaBox2D.transform.eulerAngles = new Vector3(-90, -90, -90);
             
				// Dividing by furnitureScale and casting to int drops any fraction. For example, a
				// Weight of 605 with a furnitureScale of 10 gives 60.
				int  width_realSize = (int)(proDto.ModelList[0].Length / ShareMethods.furnitureScale);
				int high_realSize = (int)(proDto.ModelList[0].Weight / ShareMethods.furnitureScale);
			

                gaBox2D.transform.localScale = new Vector3(width_realSize, high_realSize, high_realSize);

                gaBox2D.name = _proData.gUID;
                gaBox2D.AddComponent<BoxCollider>().size = Vector3.one;


                if (!loadingBoxs.ContainsKey(_proData.gUID))
                {
                    loadingBoxs.Add(_proData.gUID, "product");
                }



                if (!_2DLoadingBoxDic.ContainsKey(_proData.gUID))
                {
                    _2DLoadingBoxDic.Add(_proData.gUID, gaBox2D);

                    if (!waitingLoadDic.ContainsKey(_proData.gUID))
                    {
                        waitingLoadDic.Add(_proData.gUID, _proData.productID);

                    }
                }

                // For products that are not PinHua, the first model's top-view URL is the texture
                // that is requested.
                DownloadManage.downloadManage.downloadTextureAsset(proDto.ModelList[0].PlanformUrl, 0, null, 0, null, 0, createProductGobjIn2D, gaBox2D, proDto);
            }
        }
		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn2D end");


		return gaBox2D;

    }

    /// <summary>
    /// Sets the downloaded texture on obj's UITexture, when obj exists and has one. Otherwise it
    /// does nothing.
    /// </summary>
    public void createGroupGobjIn2DCallBack(Texture2D tex, GameObject obj, Products proDto)
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createGroupGobjIn2DCallBack");
        if (obj != null && obj.GetComponent<UITexture>() != null)
        {
            obj.GetComponent<UITexture>().mainTexture = tex;
        }
    }

    /// <summary>
    /// Texture callback for CreateProLoadingBoxIn2D. A null texture means the download failed, and
    /// each waiting gUID for this product is passed to downloadAssetEnd with true. Otherwise, each
    /// waiting gUID that has a 2D box gets a textured 2D furniture object, and its box is destroyed
    /// and unregistered.
    /// </summary>
    public void createProductGobjIn2D(Texture2D tex, GameObject obj, Products proDto, string downloadURL)
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D staer");


        if (tex == null)
        {
            if (proDto != null)
            {
                // The loop runs over a copy, so it stays valid even if downloadAssetEnd changes
                // waitingLoadDic.
                Dictionary<string, string> tempWaitDic = new Dictionary<string, string>(waitingLoadDic);
                foreach (string key in tempWaitDic.Keys)
                {
                    if (tempWaitDic[key] == proDto.ID)
                    {
                        downloadAssetEnd(proDto, null, true, key);
                    }
                }

                tempWaitDic = null;
                proDto = null;
            }

            return;
        }

        ShareMethods.shareMethods.AddLogStrMessage("createProductGobjIn2D begin");

        // The loop runs over a copy because entries are removed from waitingLoadDic inside it.
        Dictionary<string, string> waitingLoadCopy = new Dictionary<string, string>(waitingLoadDic);
		bool hasCreatedFurniture = false;
        foreach (string key in waitingLoadCopy.Keys)
        {
            // Every gUID waiting on this product ID is handled, so one texture download serves all
            // placements of the same product.
            if (waitingLoadCopy[key] == proDto.ID)
            {
                // gUIDs without a 2D box are left in waitingLoadDic untouched.
                if (_2DLoadingBoxDic.ContainsKey(key))
                {
                    // The gUID stops waiting before the null checks. If its box or room data is
                    // null, it leaves waitingLoadDic but stays in _2DLoadingBoxDic and
                    // loadingBoxs.
                    waitingLoadDic.Remove(key);

                    GameObject gaBox2D = _2DLoadingBoxDic[key];
                    RoomProductDto _roomProDto = ShareMethods.GetProductDataByGUID(key);
                    if (gaBox2D != null && _roomProDto != null)
                    {

                        GameObject product2DObj = null;

                        // Only room products without a wallGUID get a 2D image. A product on a
                        // wall still has its box destroyed and counted below, but nothing replaces
                        // it.
                        if (_roomProDto.wallGUID == null || _roomProDto.wallGUID.Length == 0)
                        {

							// Set for any floor product, including the sorts excluded just below.
							// It decides whether CheckZuHeBtnShowOrHidden runs at the end.
							hasCreatedFurniture = true;

							ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D  1 _roomProDto  =" + _roomProDto.gUID);

                            // The DiaoDeng, DiaoDing, XiDingDeng and Liang sorts get no 2D image.
                            if (proDto.proSort != ProduceSortList.defaultDiaoDengID &&
                              proDto.proSort != ProduceSortList.defaultDiaoDing &&
                              proDto.proSort != ProduceSortList.defaultXiDingDengID &&
                              proDto.proSort != ProduceSortList.defaultLiang)
                            {
                                // The tag and name match the arguments that createProductGObj2D
                                // passes to GetProductGObj when it looks for an existing object.
                                product2DObj = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D._2DTopImage);
                                product2DObj.tag = "Furniture";
                                product2DObj.name = _roomProDto.gUID;

                                product2DObj.transform.localScale = new Vector3(1, 1, 1);

                                // The object takes the box's x and y. Its z is then set by sort,
                                // using the same rule as for the box.
                                product2DObj.transform.localPosition = gaBox2D.transform.localPosition;

                                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D  2 _roomProDto  =" + _roomProDto.gUID);

                                if (proDto.proSort == ProduceSortList.defaultDiTanID)
                                {
                                    product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultDiTan2DZNum);
                                }
                                else if (proDto.proSort == ProduceSortList.defaultShiPinID)
                                {
                                    product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultShiPin2DZNum);

                                }
                                else
                                {
                                    product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultJiaJu2DZNum);
                                }

                                string textureName = "";

                                // Here PinHua is decided by CheckRoomProductIsPinHua. The texture
                                // is taken from the download cache under the same URL that
                                // CreateProLoadingBoxIn2D requested.
                                if (ShareMethods.shareMethods.CheckRoomProductIsPinHua(_roomProDto))
                                {
                                    textureName = _roomProDto.ProductDtoTextureURL;

                                }
                                else
                                {
                                    textureName = proDto.ModelList[0].PlanformUrl;
                                }

                                if (product2DObj != null && product2DObj.GetComponent<UITexture>() != null)
                                {
                                    Texture2D diffuseTex = ShareMethods.searchDownLoadTexture(textureName);
                                    product2DObj.GetComponent<UITexture>().mainTexture = diffuseTex;
                                    if (diffuseTex != null)
                                    {
                                        // GetLightlevelByTexture is called only when the cached
                                        // texture was found.
                                        ShareMethods.GetLightlevelByTexture(diffuseTex, _roomProDto.productID);
                                    }
                                }

                                // The widget is sized from realSize, not from the model, and
                                // truncated to whole numbers. The collider keeps the fractions.
                                // For example, "1205_600" with a furnitureScale of 10 gives a
                                // widget of 120 by 60 and a collider of 120.5 by 60 by 1.
                                string[] realSizeArrary = _roomProDto.realSize.Split('_');
                                float width_realSize = float.Parse(realSizeArrary[0]) / ShareMethods.furnitureScale;
                                float high_realSize = float.Parse(realSizeArrary[1]) / ShareMethods.furnitureScale;

                                // This and the depth lines below assume the _2DTopImage prefab has
                                // a UITexture.
                                product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().width = (int)(width_realSize);
                                product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().height = (int)(high_realSize);


                                product2DObj.AddComponent<BoxCollider>().size = new Vector3(width_realSize, high_realSize, 1);

                                // The NGUI widget depth decides draw order, with higher depths
                                // drawn over lower ones. PinHua gets 8, DiTan 9, ZhuZi and DiTai
                                // 10, ShiPin 12 or 13, and all other sorts 11. The z value is set
                                // again for DiTan, ShiPin and the default case.
                                if (proDto.proSort == ProduceSortList.defaultPinHua)
                                {
                                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 8;
								}
								else if (proDto.proSort == ProduceSortList.defaultDiTanID)
								{
									product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 9;
									product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultDiTan2DZNum);

								}
                                else if (proDto.proSort == ProduceSortList.defaultZhuZi || proDto.proSort == ProduceSortList.defaultDiTai)
                                {
                                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 10;

                                }
                                else if (proDto.proSort == ProduceSortList.defaultShiPinID)
                                {
                                    // Here the room product's categoryID chooses between ShiPin
                                    // depth 12 and 13.
                                    if (_roomProDto.categoryID == 3175)
                                    {
                                        product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 12;

                                    }
                                    else
                                    {
                                        product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 13;

                                    }
                                    product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultShiPin2DZNum);

                                }
                                else
                                {
                                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 11;
                                    product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultJiaJu2DZNum);
                                }



                                // The rotation is angle degrees about the view axis. The group
                                // branch below sets the same angle again after reparenting.
                                product2DObj.transform.localRotation = Quaternion.Euler(new Vector3( 0, 0, _roomProDto.angle));

                                HouseGroupProduct hgProParent = null;
                                HouseGroupProduct level1Group = null;
                                GroupController.Instance.GetProductInGroupAndLevel1Group(_roomProDto.gUID, out hgProParent, out level1Group);

                                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D  3 _roomProDto  =" + _roomProDto.gUID);


                                // For a grouped product, the 2D node of its direct parent group is
                                // created if it is missing. The object is then moved under that
                                // node, and its coordinate, default2DZNum, scale 1 and angle are
                                // applied as local values. The coordinate is therefore treated as
                                // relative to the group node.
                                if (hgProParent != null && level1Group != null)
                                {
                                    if (GroupController.Instance.getGroupNodeObjIn2D(hgProParent.GUID) == null)
                                    {
                                        GroupController.Instance.addGroupParentObjIn2D(hgProParent);
                                    }
                                    GameObject groupParent = GroupController.Instance.getGroupNodeObjIn2D(hgProParent.GUID);

                                    product2DObj.transform.parent = groupParent.transform;
                                    string[] posx = _roomProDto.coordinate.Split('_');
                                    product2DObj.transform.localPosition = new Vector3(float.Parse(posx[0]), float.Parse(posx[1]), ShareMethods.default2DZNum);

                                    product2DObj.transform.localScale = new Vector3(1, 1, 1);
                                    product2DObj.transform.localEulerAngles = new Vector3(0, 0, _roomProDto.angle);
                                    // The room is chosen from the level-1 group's 2D position. It
                                    // is the first room that is not deleted and for which
                                    // TriangleInPolygonOuterOther returns false for its wall list.
                                    // If no level-1 node exists, or no room matches, no room is
                                    // assigned.
                                    GameObject group2DLevel1Obj = GroupController.Instance.getGroupNodeObjIn2D(level1Group.GUID);
                                    if (group2DLevel1Obj != null)
                                    {
                                        Vector2 g2DLevel1ObjposVetor2 = new Vector2(group2DLevel1Obj.transform.localPosition.x, group2DLevel1Obj.transform.localPosition.y);
                                        RoomDto _roomDto = null;
                                        foreach (RoomDto roomDtoEach in ShareMethods.currentProgramData.RoomList)
                                        {
                                            if (roomDtoEach != null)
                                            {
                                                if (roomDtoEach.DeleteStatus != (int)DeleteStatus.Delete)
                                                {
                                                    if (!ShareMethods.TriangleInPolygonOuterOther(roomDtoEach.WallGUIDList, g2DLevel1ObjposVetor2))
                                                    {
                                                        _roomDto = roomDtoEach;
                                                        break;
                                                    }
                                                }
                                            }


                                        }

                                        if (_roomDto != null)
                                        {
                                            // The product GUID list on a room is created on first
                                            // use.
                                            if (_roomDto.RoomProductDtoGUIDList == null)
                                            {
                                                _roomDto.RoomProductDtoGUIDList = new List<string>();
                                            }

                                            // The same room GUID is written to the product, its
                                            // parent group and its level-1 group. The product GUID
                                            // is added to the room's list only once.
                                            _roomProDto.RoomDtoGuid = _roomDto.gUID;
                                            hgProParent.RoomDtoGUID = _roomDto.gUID;
                                            level1Group.RoomDtoGUID = _roomDto.gUID;

                                            if (!_roomDto.RoomProductDtoGUIDList.Contains(_roomProDto.gUID))
                                            {
                                                _roomDto.RoomProductDtoGUIDList.Add(_roomProDto.gUID);
                                            }

                                        }

                                    }
                                }

								ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D 4 _roomProDto  =" + _roomProDto.gUID);

								// Mirroring follows the room product's FlipStatus. The false
								// arguments are passed as they stand.
								ChangeProduct.Instance.MirrorOverturn(_roomProDto.FlipStatus,  product2DObj, false, false);
                                // FurnitureInfo3D marks the object as a 2D model and links it to
                                // the room product GUID, the sort and the Products data. No 3D
                                // furniture is attached.
                                FurnitureInfo3D _roomProDtoComponent = product2DObj.AddComponent<FurnitureInfo3D>();
                                _roomProDtoComponent.myType = (int)Model3DLayer.GameObjectType._2DModel;
                                _roomProDtoComponent.myProGUID = _roomProDto.gUID;
                                _roomProDtoComponent.myProSort = proDto.proSort;
                                _roomProDtoComponent.furniture = null;
                                _roomProDtoComponent.dtoParms = proDto;

                                // Size labels are shown or hidden according to the current
                                // IsFurnitureSizeShow setting.
                                DrawRoomScript.drawRoomScript.SetSingleFurnitureSize(null, product2DObj, DrawRoomScript.drawRoomScript.IsFurnitureSizeShow);

                            }
                        }


                        // Unity's Destroy removes the box at the end of the frame. The 2D load
                        // counter goes up once per replaced box, including boxes for wall
                        // products, and is pushed to CSencesController. Only the 2D registries are
                        // cleared here, and _3DLoadingBoxDic is left as it is.
                        Destroy(gaBox2D);
                        ShareMethods.my2DProductTheCurrentLoad = ShareMethods.my2DProductTheCurrentLoad + 1;
                        CSencesController.Instance.fnSetDownLoadNum2D(ShareMethods.my2DProductTheCurrentLoad);
                        _2DLoadingBoxDic.Remove(key);
                        if (loadingBoxs.ContainsKey(key))
                        {
                            loadingBoxs.Remove(key);
                        }

                    }
                }

            }
        }

        waitingLoadCopy = null;
        proDto = null;

        ShareMethods.shareMethods.AddLogStrMessage("createProductGobjIn2D end");

		// The ZuHe button check runs once per callback, and only when at least one floor product
		// was processed.
		if (hasCreatedFurniture)
		{
			ShareMethods.CheckZuHeBtnShowOrHidden();
		}
		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGobjIn2D end");
	}

    /// <summary>
    /// Returns the 2D furniture object for a room product, or null for a product on a wall. When
    /// the top-view texture is already cached, the object is built at once. An existing object
    /// tagged "Furniture" with this GUID is reused and reactivated. When the texture is not cached,
    /// a loading box from CreateProLoadingBoxIn2D is returned instead. Unlike
    /// createProductGobjIn2D, this method excludes no sorts and does no group or room assignment.
    /// </summary>
    public GameObject createProductGObj2D(RoomProductDto _roomProDto)
    {
		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj2D start"); 
		GameObject product2DObj = null;


        // The coordinate is split here but parsed only when the object is built. Each part must be
        // a number at that point.
        string[] posIn2DArray = _roomProDto.coordinate.Split('_');
        Products proDto = CSencesController.Instance.fnGetProducts(_roomProDto.productID, null, null);





        if (_roomProDto.wallGUID == null || _roomProDto.wallGUID.Length == 0)
        {

            string textureName = null;
            // Here the texture choice depends on the product's sort, not on
            // CheckRoomProductIsPinHua. A room product counts as PinHua here only when its product
            // sort is defaultPinHua. A product with no model has no top view cached.
            if (proDto.proSort == ProduceSortList.defaultPinHua)
            {
                textureName = _roomProDto.ProductDtoTextureURL;
            }
            else
            {
                textureName = proDto.ModelList != null && proDto.ModelList.Count > 0 ? proDto.ModelList[0].PlanformUrl : "";
            }

            // textureAssetDic is keyed by texture URL, so this is the cache hit test.
            if (ShareMethods.shareMethods.textureAssetDic.ContainsKey(textureName))
            {
                // A reused object keeps its current parent, so the coordinates below become local
                // to that parent. A new object goes under the house parent.
                product2DObj = ShareMethods.GetProductGObj(_roomProDto.gUID, "Furniture");
                if (product2DObj == null)
                {
                    product2DObj = NGUITools.AddChild(DrawRoomScript.drawRoomScript.houseParent, CHouse2D.cHouse2D._2DTopImage);
                }
                else
                {
                    product2DObj.SetActive(true);
                }


                product2DObj.tag = "Furniture";
                product2DObj.name = _roomProDto.gUID;

                product2DObj.transform.localScale = new Vector3(1, 1, 1);
                if (proDto.proSort == ProduceSortList.defaultDiTanID)
                {
                    product2DObj.transform.localPosition = new Vector3(float.Parse(posIn2DArray[0]), float.Parse(posIn2DArray[1]), ShareMethods.defaultDiTan2DZNum);
                }
                else if (proDto.proSort == ProduceSortList.defaultShiPinID)
                {
                    product2DObj.transform.localPosition = new Vector3(float.Parse(posIn2DArray[0]), float.Parse(posIn2DArray[1]), ShareMethods.defaultShiPin2DZNum);

                }
                else
                {
                    product2DObj.transform.localPosition = new Vector3(float.Parse(posIn2DArray[0]), float.Parse(posIn2DArray[1]), ShareMethods.defaultJiaJu2DZNum);
                }


                if (product2DObj != null && product2DObj.GetComponent<UITexture>() != null)
                {
                    // The texture comes from the download cache under the same key that was just
                    // checked.
                    product2DObj.GetComponent<UITexture>().mainTexture = ShareMethods.searchDownLoadTexture(textureName);
                }

                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj2D 1");
                // Sized from realSize exactly as in createProductGobjIn2D: the widget is truncated
                // to whole numbers and the collider keeps the fractions.
                string[] realSizeArrary = _roomProDto.realSize.Split('_');
                float width_realSize = float.Parse(realSizeArrary[0]) / ShareMethods.furnitureScale;
                float high_realSize = float.Parse(realSizeArrary[1]) / ShareMethods.furnitureScale;

                product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().width = (int)(width_realSize);
                product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().height = (int)(high_realSize);

                
                // A reused object keeps its BoxCollider and FurnitureInfo3D, which are set again.
                if (product2DObj.GetComponent<BoxCollider>() == null)
                    product2DObj.AddComponent<BoxCollider>();
                product2DObj.GetComponent<BoxCollider>().size = new Vector3(width_realSize, high_realSize, 1);


                // Depths follow the same order as in createProductGobjIn2D: PinHua 8, DiTan 9,
                // ZhuZi and DiTai 10, ShiPin 12 or 13, and everything else 11.
                if (proDto.proSort == ProduceSortList.defaultPinHua)
                {
                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 8;
				}
				else if (proDto.proSort == ProduceSortList.defaultDiTanID)
				{
					product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 9;
					product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultDiTan2DZNum);

				}
                else if (proDto.proSort == ProduceSortList.defaultZhuZi || proDto.proSort == ProduceSortList.defaultDiTai)
                {
                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 10;

                }
                else if (proDto.proSort == ProduceSortList.defaultShiPinID)
                {
                    // Here the product's CategoryID chooses between ShiPin depth 12 and 13.
                    if (proDto.CategoryID == 3200)
                    {
                        product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 12;

                    }
                    else
                    {
                        product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 13;
					}
					product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultShiPin2DZNum);

				}
                else
                {
                    product2DObj.GetComponent<UITexture>().GetComponent<UIWidget>().depth = 11;
					product2DObj.transform.localPosition = new Vector3(product2DObj.transform.localPosition.x, product2DObj.transform.localPosition.y, ShareMethods.defaultJiaJu2DZNum);

				}




                // The rotation and mirroring are applied on every call, so a reused object is
                // brought back in line with the current room data.
                product2DObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, _roomProDto.angle));

				ChangeProduct.Instance.MirrorOverturn(_roomProDto.FlipStatus, product2DObj, false, false);
                FurnitureInfo3D _roomProDtoComponent = product2DObj.GetComponent<FurnitureInfo3D>();
                if (_roomProDtoComponent == null)
                    _roomProDtoComponent = product2DObj.AddComponent<FurnitureInfo3D>();
                _roomProDtoComponent.myType = (int)Model3DLayer.GameObjectType._2DModel;
                _roomProDtoComponent.myProGUID = _roomProDto.gUID;
                _roomProDtoComponent.myProSort = proDto.proSort;
                _roomProDtoComponent.furniture = null;
                _roomProDtoComponent.dtoParms = proDto;

                DrawRoomScript.drawRoomScript.SetSingleFurnitureSize(null, product2DObj, DrawRoomScript.drawRoomScript.IsFurnitureSizeShow);

            }
            else
            {
                // The cache missed, so a loading box is made instead. It calls
                // createProductGobjIn2D when the texture arrives, and that method then builds the
                // real object.
                product2DObj = CreateProLoadingBoxIn2D(_roomProDto, proDto, true);

            }
        }

		ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj2D end");

		return product2DObj;
    }
}
