/*
 * Connects UI commands to the current design data. It saves and clears the solution, drives the
 * loading panel, and handles the product popup's commands. Those commands parse JSON into
 * ChangeType, edit the RoomProductDto named by curProductGUID, and then place its object again
 * through SetProductGObj. curProductGUID must be set before any product command. Delete, copy and
 * change-model return early because they destroy or recreate the object.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 设计数据的界面接口
/// </summary>
public class CUserInterface : MonoBehaviour
{
    public static CUserInterface userInterface;

    /// <summary>
    /// 当前方案是否已保存
    /// </summary>
    public bool isProgramDataSaved = false;

    private void Awake()
    {
        userInterface = this;
    }

    public void fnSaveProgramDataSuccess()
    {
        // The only place the saved flag is raised; fnClearCurrentProgramData resets it.
        isProgramDataSaved = true;
    }

    /// <summary>
    /// 离开设计回到首页
    /// </summary>
    public void fnClickHomepageLeave3D()
    {
        fnClearCurrentProgramData("Leave3D");
    }

    /// <summary>
    /// 清除当前方案数据，在设计场景时回到首页
    /// </summary>
    public void fnClearCurrentProgramData(string reason)
    {
        PCController.pcController.addLogMessage("fnClearCurrentProgramData " + reason);
        // Cleared before any scene load, so code that runs afterward sees no current solution.
        ShareMethods.currentProgramData = null;
        isProgramDataSaved = false;
        // Scene 0 is loaded only when the HouseType scene isn't already current.
        if (!ZFTools.IsCurrentScene(MainScenceType.HouseType))
            SceneManager.LoadScene(0);
    }

    /// <summary>
    /// 在设计场景保存当前方案（另存为打开的方案存成新方案）；自动保存时不转圈
    /// </summary>
    public void fnSaveProgramData()
    {
        HouseLayoutSolutionDto data = ShareMethods.currentProgramData;
        // When openExistingStateID is 1, a fresh GUID makes this save a new solution. Resetting
        // the value to 0 makes later saves reuse that GUID.
        if (PCController.openExistingStateID == 1)
        {
            data.gUID = System.Guid.NewGuid().ToString();
            PCController.openExistingStateID = 0;
        }
        PCController.saveStatus = 1;
        // The save button stays disabled while the save is in progress.
        UIBaseManger.GetWindow<TopOpratePanel>().setSaveBtnStatus(false);
        // AutoSave raises autoSaving, which skips the spinner.
        if (!AutoSave.autoSaving)
            LoadingPanel.loadingPanel.openLoading();
        // 已在服务器上的客户（ID 非 0）不随保存再发送
        PCController.pcController.saveHouseLayoutSolution(data, ZFTools.GetCurSelectClientDataJsonStr() ?? new ClientsResponseData { ID = 1 }, new System.Collections.Generic.List<string>());
    }

    /// <summary>
    /// 加载面板："1" 显示（cancelType 为 ShowCancle 时可取消），"0" 关闭
    /// </summary>
    public static void fnSetLoading(string state)
    {
        // Any value other than "1" closes the panel.
        if (state == "1")
            UIManger.Instance.OpenPanel<LoadingPanel>().openLoading();
        else
        {
            // Resetting cancelType keeps the next opening from keeping a cancel option.
            LoadingPanel.loadingPanel.cancelType = LoadingCancelType.None;
            LoadingPanel.loadingPanel.closeLoading();
        }
    }

    /// <summary>
    /// 读取可用内存（由 PCController 定时读取）
    /// </summary>
    public static void fnGetMemoryToIOS()
    {
    }

    /// <summary>
    /// 组合下载完成
    /// </summary>
    public void GroupDownloaded(string groupGUID)
    {
        Debug.Log("GroupDownloaded " + groupGUID);
    }


    /// <summary>
    /// 3D 中点击的房间产品（GUID）
    /// </summary>
    public string curProductGUID;

    /// <summary>
    /// 待替换的产品
    /// </summary>
    public OpenReplaceProductData replaceProductData;

    /// <summary>
    /// 产品弹框的指令：确定尺寸、微调、旋转、删除、复制、镜像、换型号
    /// </summary>
    public void fnModifyProduce3D(string json)
    {
        // The JSON must contain methodType and paramsAry.
        ChangeType cType = JsonConvert.DeserializeObject<ChangeType>(json);
        ChangeTypeParams p = cType.paramsAry;
        // curProductGUID must name an existing product, and the product must have a 3D object for
        // the commands that use it.
        RoomProductDto product = ShareMethods.GetProductDataByGUID(curProductGUID);
        GameObject obj = ShareMethods.GetProduct3DGObj(product.gUID);
        // coordinate is stored as "x_y".
        string[] xy = product.coordinate.Split('_');
        float x = float.Parse(xy[0]), y = float.Parse(xy[1]);
        switch (cType.methodType)
        {
            case "sure_3DProductSucai":
                product.realSize = p.length + "_" + p.width + "_" + p.height;
                product.lastSetSize = p.SelectOptionSize;
                product.FlipStatus = p.MirrorValue;
                // margin is divided by 10, so 150 becomes 15.
                product.marginFloor = (float)p.margin / 10;
                break;
            case "finetuning_3DProduct":
                // Each nudge moves 10 coordinate units; an unknown direction leaves the value
                // unchanged.
                x += p.changeType == "left" ? -10 : p.changeType == "right" ? 10 : 0;
                y += p.changeType == "down" ? -10 : p.changeType == "up" ? 10 : 0;
                product.coordinate = x + "_" + y;
                break;
            case "rotation_3DProduct":
                // For 350 + 30 the result is 20. A negative sum stays negative in C#, for example
                // 10 + (-30) gives -20.
                product.angle = (product.angle + p.angle) % 360;
                break;
            case "mirror_3DProduct":
                product.FlipStatus = p.MirrorValue;
                break;
            case "delete_3DProduct":
                // The product is marked deleted rather than removed from the list, and there is no
                // object left to place.
                product.DeleteStatus = 1;
                Destroy(obj);
                return;
            case "copy_3DProduct":
                // A deep copy through JSON, given a new GUID and shifted one length along x. At x
                // 1000 with realSize "600_400_800", the copy lands at 1600.
                RoomProductDto copy = JsonConvert.DeserializeObject<RoomProductDto>(JsonConvert.SerializeObject(product));
                copy.gUID = System.Guid.NewGuid().ToString();
                copy.coordinate = (x + float.Parse(product.realSize.Split('_')[0])) + "_" + y;
                ShareMethods.currentProgramData.RoomProductDtoList.Add(copy);
                DownloadAndCreateAssect.downloadAndCreateAssect.CreateProLoadingBoxIn3D(copy, CSencesController.Instance.fnGetProducts(copy.productID));
                return;
            case "ChangeModel_3DProduct":
                // A positive ChildProductID switches to that product, and clearing ModelID makes
                // the callback choose the new product's first model and makeup. Otherwise the
                // product stays the same and only its model and makeup change.
                if (p.ChildProductID > 0)
                {
                    product.productID = p.ChildProductID.ToString();
                    product.ModelID = null;
                }
                else
                {
                    product.ModelID = p.ModelID.ToString();
                    product.MakeupID = p.MakeupID.ToString();
                }
                product.productPriceID = p.PriceID.ToString();
                product.realSize = p.length + "_" + p.width + "_" + p.height;
                // The object is recreated only inside a successful response.
                Destroy(obj);
                PCController.pcController.GetProductDetailController(new List<string> { product.productID }, false, (isSuccess, data) =>
                {
                    if (!isSuccess || !data.IsOperationSuccess)
                        return;
                    PCDatabase.pcDatabase.insertProductByServiceResponseDatas(data.Result.Products);
                    List<ProductModels> models = data.Result.Products[0].ModelList;
                    // Falls back to the first model when the stored ModelID isn't in the list.
                    ProductModels model = models.Find(m => m.ID == product.ModelID) ?? models[0];
                    if (product.ModelID == null)
                    {
                        product.ModelID = model.ID;
                        product.MakeupID = model.ModelMakeUPList[0].ID;
                    }
                    // 新模型自身的尺寸：生成时按 realSize 与它的比例缩放
                    product.originalSize = model.Length + "_" + model.Weight + "_" + model.Height;
                    DownloadAndCreateAssect.downloadAndCreateAssect.CreateProLoadingBoxIn3D(product, CSencesController.Instance.fnGetProducts(product.productID));
                });
                return;
        }
        // Reached only by the size, fine-tune, rotate and mirror commands.
        SetProductGObj(product, obj);
    }

    /// <summary>
    /// 点选规格：改产品尺寸
    /// </summary>
    public void fnClickToModifyTheProductSize(string json)
    {
        ChangeTypeParams p = JsonConvert.DeserializeObject<ChangeType>(json).paramsAry;
        RoomProductDto product = ShareMethods.GetProductDataByGUID(curProductGUID);
        product.realSize = p.length + "_" + p.width + "_" + p.height;
        SetProductGObj(product, ShareMethods.GetProduct3DGObj(product.gUID));
        // 弹框随后的指令（如换型号）带上新的尺寸，尺寸框显示新的尺寸
        HouseChick3DEventPanel panel = UIBaseManger.GetWindow<HouseChick3DEventPanel>();
        // Refreshing the popup's JSON and inputs means later commands, such as changing the model,
        // carry the new size.
        panel.JsonValue = JsonConvert.SerializeObject(new DoubleClickProduct { RoomProduct = product });
        panel.lengthInput.text = p.length.ToString();
        panel.widthInput.text = p.width.ToString();
        panel.heightIput.text = p.height.ToString();
    }

    /// <summary>
    /// 按房间产品摆放物体：坐标与离地（米）、角度、尺寸与镜像；尺寸如生成时（createProductGObj3D）按 realSize 比模型自身尺寸 originalSize 缩放，
    /// 墙上的产品缩放物体本身，其他的缩放其模型节点（第一个子物体）；碰撞盒再包住模型
    /// </summary>
    void SetProductGObj(RoomProductDto product, GameObject obj)
    {
        // realSize "1200_600_800" against originalSize "1000_500_800" gives a scale of (1.2, 1.0,
        // 1.2). Scene y comes from index 2 (height) and scene z from index 1. Text that isn't
        // numeric makes float.Parse throw.
        float[] real = product.realSize.Split('_').Select(float.Parse).ToArray(), own = product.originalSize.Split('_').Select(float.Parse).ToArray();
        DownloadAndCreateAssect.downloadAndCreateAssect.Set3DGObjPointAndRotation(null, product, obj);
        // A product counts as on a wall when wallGUID is set and doesn't contain "_3DFloor".
        bool onWall = !string.IsNullOrEmpty(product.wallGUID) && !product.wallGUID.Contains("_3DFloor");
        (onWall ? obj.transform : obj.transform.GetChild(0)).localScale = new Vector3(real[0] / own[0], real[2] / own[2], real[1] / own[1]);
        ChangeProduct.Instance.MirrorOverturn(product.FlipStatus, obj);
        // The collider is fitted after scaling and mirroring so that it covers the final shape.
        ShareMethods.ModificationObjCollider(obj, product.isMiniVersion);
    }

    /// <summary>
    /// 开始摆椅子：提示
    /// </summary>
    public void fnGetCurrentAroundData(string tips)
    {
        ZFTools.AlertTips(tips);
    }

    /// <summary>
    /// 材质同步到相同产品
    /// </summary>
    public void fnSetMatSameAs()
    {
        RoomProductDto source = ShareMethods.GetProductDataByGUID(curProductGUID);
        Renderer[] parts = ShareMethods.GetProduct3DGObj(curProductGUID).GetComponentsInChildren<Renderer>();
        foreach (RoomProductDto same in ShareMethods.GetSameProducts(source))
        {
            // Each matching product gets its own dictionary holding the same entries as the
            // source's.
            same.MiniModelMaterials = source.MiniModelMaterials == null ? null : new Dictionary<string, MaterialLibraryData>(source.MiniModelMaterials);
            GameObject obj = ShareMethods.GetProduct3DGObj(same.gUID);
            // Parts are matched by renderer name; a part with no same-named source part keeps its
            // material. A matching product with no object gets only the data change.
            foreach (Renderer part in obj == null ? new Renderer[0] : obj.GetComponentsInChildren<Renderer>())
                part.material = parts.FirstOrDefault(r => r.name == part.name)?.material ?? part.material;
        }
    }

    /// <summary>
    /// 替换产品：记下被替换的产品
    /// </summary>
    public void fnOpenReplaceProduct(string json)
    {
        // Only stores the request; nothing is replaced at this point.
        replaceProductData = JsonConvert.DeserializeObject<OpenReplaceProductData>(json);
    }


    /// <summary>
    /// 产品弹框的“编辑材质”：进入迷你模型材质编辑，打开本设备的材质面板（电脑端 ChangeMatNodePanel，平板 MiniMatNodePanel）
    /// </summary>
    public void fnEditMiniModelMaterial()
    {
        // 弹框（HouseChick3DEventPanel）打开时点击的房间产品
        GameObject productObj = ShareMethods.GetProduct3DGObj(curProductGUID);
        // The flag is raised before the panel opens. The device type then decides which material
        // panel gets the product object.
        EditSculptureFurredCeiling.Instance.isEditMiniModelMaterial = true;
        if (ShareMethods.curDeviceType == MyDeviceType.iPad)
            HouseUIManger.Instance.MiniMatNodePanel.Open(productObj);
        else
            UIBaseManger.GetWindow<ChangeMatNodePanel>().Open(productObj);
    }
}
