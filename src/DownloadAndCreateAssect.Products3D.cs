/*
 * Builds the 3D objects for saved room products. createProductGObj3D looks up a loaded model in
 * ShareMethods.shareMethods.loaderObjectDic, keyed by the first model's U3DFileUrl. On a hit it
 * clones that model, fills its FurnitureInfo3D, scales, places and textures it, and reports the
 * load as complete. On a miss it starts CreateProLoadingBox and returns null.
 * CreateProLoadingBoxIn3D puts a sized placeholder box at the product's coordinates and registers
 * its GUID in _3DLoadingBoxDic, loadingBoxs and waitingLoadDic. It can also request the model
 * download, whose result comes back through createProductObjIn3DCallBack.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;


//创建产品缓冲资源类
public partial class DownloadAndCreateAssect : MonoBehaviour
{
    //3D的模型创建
    public GameObject createProductGObj3D(RoomProductDto _roomProDto, Products proDto)
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj3D start");

        ChangeGroupDownloadProIDs(proDto.ID);

        // Stays null on the cache-miss path, so callers get null until the model arrives through
        // the loading-box path; proDto.ModelList must have at least one entry, because index 0 is
        // read without a check.
        GameObject newFurniture = null;

        //产品模型地址
        string modelFileName = proDto.ModelList[0].U3DFileUrl;

      
        //资源加载起上记录了资源对象,生产，否则等待产生的回调产生资源对象
        if (ShareMethods.shareMethods.loaderObjectDic.ContainsKey(modelFileName))
        {
            //生成实体在房间中
            newFurniture = Instantiate(ShareMethods.shareMethods.loaderObjectDic[modelFileName]) as GameObject;

            ///标记是组模型还是实体元素
            ShareMethods.setModeTag(newFurniture);

            //设置信息脚本
            FurnitureInfo3D _infoScript = newFurniture.GetComponentInChildren<FurnitureInfo3D>();
            string[] coors = _roomProDto.coordinate.Split('_');

            // Fills the info script on the clone so that later code can map the object back to its
            // room record (gUID) and product data.
            _infoScript.myType = 0;
            _infoScript.myProGUID = _roomProDto.gUID;
            _infoScript.myProSort = proDto.proSort;
            _infoScript.furniture = newFurniture;
            _infoScript.dtoParms = proDto;

            //判定产品安装在哪个墙体表面
            if (_roomProDto.wallGUID != null && _roomProDto.wallGUID.Length > 5)
            {
                // The wall is only resolved when wallGUID is longer than 5 characters; shorter
                // values leave parentWall as it was on the clone.
                RoomWallDto _dto = ShareMethods.GetWallDataByGUID(_roomProDto.wallGUID);        //得到这个墙体数据
                _infoScript.parentWall = ShareMethods.GetWallGObj(_dto);                        //得到产品对象
            }

            // Uses the same "<gUID>_3D" name that a loading box for this product gets, so both
            // objects share one name.
            newFurniture.name = _roomProDto.gUID + "_3D";

            // Only the height comes from the record, as marginFloor divided by
            // ShareMethods.exceptNum; X and Z keep the clone's local values until
            // Set3DGObjPointAndRotation places it.
            newFurniture.transform.localPosition = new Vector3(newFurniture.transform.localPosition.x, _roomProDto.marginFloor / ShareMethods.exceptNum, newFurniture.transform.localPosition.z);

            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj3D 1");


            //产品放在面板中
            newFurniture.transform.parent = GlobalObject.furniturePanel.transform;

            //加载资外包盒大小
        string[] Box3DSize = _roomProDto.originalSize.Split(new char[] {'_' });


            // originalSize is the model's own box and realSize the size asked for; their ratio per
            // axis gives the scale.
            string[] BoxRealSize = _roomProDto.realSize.Split(new char[] {'_' });

            //输入尺寸根据产品包盒计算产品缩放大小
            float sizeX = float.Parse(BoxRealSize[0]) /float.Parse(Box3DSize[0]);
        // Size index 2 drives the Y axis and index 1 the Z axis. For example, originalSize
        // "1000_500_0" with realSize "1200_400_900" gives sizeX 1.2, sizeY 1 (the original's index
        // 2 is the string "0"), and sizeZ 0.8.
        float sizeY = 1;
        if (Box3DSize[2] != "0")
        {
            sizeY = float.Parse(BoxRealSize[2]) / float.Parse(Box3DSize[2]);
        }
        float sizeZ = 1;
        if (Box3DSize[1] != "0")
        {
            sizeZ = float.Parse(BoxRealSize[1]) / float.Parse(Box3DSize[1]);
        }

            // Products on a wall (wallGUID set and not containing "_3DFloor") scale the root
            // object; floor products scale only the first child.
            if (_roomProDto.wallGUID != null && _roomProDto.wallGUID.Length > 0 && _roomProDto.wallGUID.Contains("_3DFloor") == false)
            {
                newFurniture.transform.localScale = new Vector3(sizeX, sizeY, sizeZ);
            }
            else
            {
                // Category 7333 resets the root scale to 1 and skips the computed ratios.
                if (_roomProDto.categoryID == 7333)
                {
                    newFurniture.transform.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    newFurniture.transform.GetChild(0).localScale = new Vector3(sizeX, sizeY, sizeZ);
                }
            }


            ///模型修正veiw碰撞体积
            ShareMethods.ModificationObjCollider(newFurniture, proDto.isMiniVersion);

            // Runs after scaling and the collider change, so placement sees the final size.
            Set3DGObjPointAndRotation(proDto, _roomProDto, newFurniture, false);

            // Mini-version products get their texture right away; others download it in a
            // coroutine, so the object can show untextured for a while.
            if (proDto.isMiniVersion)
            {
                CHouse3D_DragObject.current.SetMiniVersion3DProTexture(newFurniture, proDto);
            }
            else
            {
                StartCoroutine(CHouse3D_DragObject.current.DownLoadTexture(newFurniture,proDto));
            }

            ChangeProduct.Instance.FurnitureMirrorImage(_roomProDto.FlipStatus, newFurniture, true);


            ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj3D 2");

            //纹理模型安排

            if (proDto.ModelList != null && proDto.ModelList.Count > 0 && proDto.ModelList[0].ModelMakeUPList != null && proDto.ModelList[0].ModelMakeUPList.Count > 0)
            {
                // If the saved model or makeup differs from the product's first model or first
                // makeup, a coroutine swaps them; productPriceID must be integer text, or
                // int.Parse throws.
                if (_roomProDto.ModelID != proDto.ModelList[0].ID || _roomProDto.MakeupID != proDto.ModelList[0].ModelMakeUPList[0].ID)
                {
                    StartCoroutine(ChangeProduct.Instance.ChangeProductModelAndMakeUp(_roomProDto.ModelID,_roomProDto.MakeupID,int.Parse(_roomProDto.productPriceID),newFurniture));
                }
            }


            // Marks the model as DownloadComplete only when ShareMethods.is3D is set.
            if (newFurniture != null && ShareMethods.is3D && proDto != null)
                CSencesController.Instance.fnSetModelLoadStatus(proDto.ID, SourcesLoadStatus.DownloadComplete);
        }
       else//资源缓存记录中没有则创建一个等待标注等待资源生成创建成功后回调
        {
            //等待资源创建
            StartCoroutine(CreateProLoadingBox(_roomProDto, proDto, false, null));
        }


        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("createProductGObj3D end");

        // Holds the new clone, or null when a loading box was started instead.
        return newFurniture;
    }



    //=================产品轻量化处理模块===========================================

    /*
     * 3D场景中在产品原点位置创建一个产品大小的白色包盒，当模型下载并生成后若为轻量化模式则会自动销毁包盒
     */
    public void CreateProLoadingBoxIn3D(RoomProductDto cProductDto, Products proDto,bool showLoadingBoxDeleteBtn = true, GameObject parent3DNode = null,bool downloadModelFile = true)
    {
        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn3D start");

        //保存产品加载包盒的gameObject
        GameObject boxGObj = null;

        // coordinate is "x_y" in plan units; x becomes world X and y becomes world Z, each divided
        // by ShareMethods.exceptNum.
        float x_Value = float.Parse(cProductDto.coordinate.Split('_')[0]);
        float y_Value = float.Parse(cProductDto.coordinate.Split('_')[1]);

        //是否已经存在此产品的包盒
        if (_3DLoadingBoxDic.ContainsKey(cProductDto.gUID) == false)
        {
            //是否是门窗洞
            if (proDto.proSort == ProduceSortList.defaultMenID || proDto.proSort == ProduceSortList.defaultChuangID || proDto.proSort == ProduceSortList.defaultLuoDiChuangID ||
                proDto.proSort == ProduceSortList.defaultWallHole || proDto.proSort == ProduceSortList.defultYangTai)
            {
                // Doors, windows, floor windows, wall holes and balconies use the ga2DBox
                // template; if it is unset, no box is made and nothing is registered or
                // downloaded.
                if (CHouse2D.cHouse2D.ga2DBox)
                {
                    ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn3D 2");

                    // Model sizes are divided by 1000 for the box scale, with Weight used as
                    // height (Y) and Height as thickness (Z); for example, a Length of 900 gives
                    // 0.9.
                    float width_x = (float)proDto.ModelList[0].Length / 1000;
                    float height_y = (float)proDto.ModelList[0].Weight / 1000;
                    float thinknessZ = (float)proDto.ModelList[0].Height / 1000;
                    Vector3 productRealSize = new Vector3(width_x, height_y, thinknessZ);

                    Vector3 productPos = new Vector3(x_Value / ShareMethods.exceptNum, cProductDto.marginFloor / ShareMethods.exceptNum, y_Value / ShareMethods.exceptNum);

                    GameObject boxObj = Instantiate(CHouse2D.cHouse2D.ga2DBox, productPos, CHouse2D.cHouse2D.ga2DBox.transform.rotation);

                    LoadingBoxDto loadingBox = boxObj.GetComponent<LoadingBoxDto>();
                    if (loadingBox != null && proDto != null)
                    {
                        loadingBox.proID = proDto.ID;
                        loadingBox.showDeleteBtn = showLoadingBoxDeleteBtn;
                    }

                    boxObj.transform.localScale = productRealSize;
                    Vector3 v = CHouse2D.cHouse2D.ga2DBox.transform.localEulerAngles;
                    // Forces a -90 degree X rotation while keeping the current Y and Z angles.
                    boxObj.transform.localEulerAngles = new Vector3(-90, boxObj.transform.localEulerAngles.y, boxObj.transform.localEulerAngles.z);
                    // Doors, floor windows and wall holes drop to ground level and ignore
                    // marginFloor; windows and balconies keep their floor margin.
                    if (proDto.proSort == ProduceSortList.defaultMenID || proDto.proSort == ProduceSortList.defaultLuoDiChuangID || proDto.proSort == ProduceSortList.defaultWallHole)
                        boxObj.transform.position = new Vector3(boxObj.transform.position.x, 0, boxObj.transform.position.z);

                    boxGObj = boxObj;
                }
            }
            else//非门窗洞
            {
                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn3D 3");

                // Products for which CheckRoomProductIsPinHua is true get a fixed 1 x 1 x 0.1 box.
                if (ShareMethods.shareMethods.CheckRoomProductIsPinHua(cProductDto))
                {
                    // The box is only made when the gaLoadingBox template is set.
                    if (CHouse2D.cHouse2D.gaLoadingBox)
                    {
                        float width_x = 1;
                        float height_y = 1;
                        float thinknessZ = 0.1f;
                        Vector3 boxRealSize = new Vector3(width_x, height_y, thinknessZ);

                        Vector3 productPos = new Vector3(x_Value / ShareMethods.exceptNum, cProductDto.marginFloor / ShareMethods.exceptNum, y_Value / ShareMethods.exceptNum);

                        GameObject boxObj = Instantiate(CHouse2D.cHouse2D.gaLoadingBox, productPos, CHouse2D.cHouse2D.gaLoadingBox.transform.rotation);

                        LoadingBoxDto loadingBox = boxObj.GetComponent<LoadingBoxDto>();
                        if (loadingBox != null && proDto != null)
                        {
                            loadingBox.proID = proDto.ID;
                            loadingBox.showDeleteBtn = showLoadingBoxDeleteBtn;
                        }

                        boxObj.transform.localScale = boxRealSize;
                        boxGObj = boxObj;
                    }
                }
                else
                {
                    // Starts from a 1 x 1 x 1 box and takes the model sizes (in thousandths) if
                    // gaLoadingBox and a model exist; otherwise it takes raw realSize values.
                    float width_x = 1;
                    float height_y = 1;
                    float thinknessZ = 1;

                    if (CHouse2D.cHouse2D.gaLoadingBox && proDto.ModelList != null && proDto.ModelList.Count > 0)
                    {
                        width_x = (float)proDto.ModelList[0].Length / 1000;
                        height_y = (float)proDto.ModelList[0].Weight / 1000;
                        thinknessZ = (float)proDto.ModelList[0].Height / 1000;
                    }
                    else if (cProductDto != null)
                    {
                        string[] cSize = cProductDto.realSize.Split('_');
                        width_x = float.Parse(cSize[0]);
                        height_y = float.Parse(cSize[1]);
                        thinknessZ = float.Parse(cSize[2]);
                    }
                    Vector3 boxRealSize = new Vector3(width_x, height_y, thinknessZ);

                    Vector3 productPos = new Vector3(x_Value / ShareMethods.exceptNum, cProductDto.marginFloor / ShareMethods.exceptNum, y_Value / ShareMethods.exceptNum);

                    // Unlike the other branches, this one uses gaLoadingBox without checking that
                    // it is set.
                    GameObject boxObj = Instantiate(CHouse2D.cHouse2D.gaLoadingBox, productPos, CHouse2D.cHouse2D.gaLoadingBox.transform.rotation);

                    LoadingBoxDto loadingBox = boxObj.GetComponent<LoadingBoxDto>();
                    if (loadingBox != null && proDto != null)
                    {
                        loadingBox.proID = proDto.ID;
                        loadingBox.showDeleteBtn = showLoadingBoxDeleteBtn;
                    }

                    boxObj.transform.localScale = boxRealSize;
                    boxGObj = boxObj;

                    // cProductDto was already used at the top, so this block runs whenever
                    // execution gets here. The final scale is therefore realSize in thousandths,
                    // e.g. "1800_900_600" gives 1.8 x 0.9 x 0.6, and the box is turned to the
                    // saved angle about Y.
                    if (cProductDto != null)
                    {
                        string[] cSize = cProductDto.realSize.Split('_');
                        width_x = float.Parse(cSize[0]);
                        height_y = float.Parse(cSize[1]);
                        thinknessZ = float.Parse(cSize[2]);
                         
                        boxRealSize = new Vector3(width_x / 1000, height_y / 1000, thinknessZ / 1000);
                        boxGObj.transform.localScale = boxRealSize;
                        boxGObj.transform.localRotation = Quaternion.Euler(new Vector3(boxGObj.transform.localRotation.eulerAngles.x, cProductDto.angle, boxGObj.transform.localRotation.eulerAngles.z));
                    }
                }
            }

              
            // boxGObj is null when the needed template was missing or the door/window template was
            // unset; then nothing is registered or downloaded.
            if (boxGObj != null)
            {
 
                // With a parent node, the same computed coordinates become local ones, so the box
                // sits relative to that parent.
                if (parent3DNode != null)
                {
                    boxGObj.transform.parent = parent3DNode.transform;
                    Vector3 boxPos = new Vector3(x_Value / ShareMethods.exceptNum, cProductDto.marginFloor / ShareMethods.exceptNum, y_Value / ShareMethods.exceptNum);
                    boxGObj.transform.localPosition = boxPos;
                }
                ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn3D 3");

                // This name matches the waitingLoadDic key and the waiting GUID passed to the
                // download.
                boxGObj.name = cProductDto.gUID + "_3D";

                if (_3DLoadingBoxDic.ContainsKey(cProductDto.gUID) == false)
                    _3DLoadingBoxDic.Add(cProductDto.gUID, boxGObj);

                // A unit BoxCollider covers the whole box, because collider size is in local space
                // and the transform scale stretches it.
                BoxCollider boxCollider = boxGObj.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(1, 1, 1);

                if (loadingBoxs.ContainsKey(cProductDto.gUID) == false)
                    loadingBoxs.Add(cProductDto.gUID, "product");

                // Maps "<gUID>_3D" to the product ID so that the finished download can find the
                // box it replaces.
                if (waitingLoadDic.ContainsKey(cProductDto.gUID + "_3D") == false)
                    waitingLoadDic.Add(cProductDto.gUID + "_3D", cProductDto.productID);

                // With downloadModelFile false, the box is registered but no download starts here.
                if (downloadModelFile)
                {
                    // Requests the model at index 0 and passes the room record and the waiting key
                    // through to createProductObjIn3DCallBack.
                    DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, 0, createProductObjIn3DCallBack, cProductDto, cProductDto.gUID + "_3D");
                }

            }
        }

        ShareMethods.shareMethods.AddDiagnosisLogStrMessage("CreateProLoadingBoxIn3D end");
    }


    //3D创建房间中已经存在产品的包盒
    public void createProductObjIn3DCallBack(Products proDto, RoomProductDto _croomProDto, bool isError, string waitingGUID)
    {
        if (isError)
        {
            string _gUID = "";
            if (waitingGUID != null)
            {
                // The GUID is the text before the first '_' of the waiting key, e.g. "abc_3D"
                // gives "abc"; with a null key it stays empty.
                _gUID = waitingGUID.Split('_')[0];
            }

            // On failure, downloadAssetEnd gets no object, only the product, the error flag and
            // the recovered GUID.
            downloadAssetEnd(proDto, null, isError, _gUID);
        }
        else
        {
            // On success, the object is built in a coroutine, so this callback returns before the
            // product exists.
            StartCoroutine(createProductGobjIn3D(proDto, _croomProDto, isError, waitingGUID));
        }
    }
}
