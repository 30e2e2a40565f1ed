/*
 * Finishes placing room products and door, window and hole openings once their models have been
 * downloaded, replacing each temporary loading box with an instance of the loaded model. Three
 * dictionaries keyed by GUID (waitingLoadDic, _3DLoadingBoxDic, loadingBoxs) track pending
 * placements, and every creation path calls Destroy on its key in all three. Awake publishes the
 * instance through a static field, so other code must not use that field before Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class DownloadAndCreateAssect : MonoBehaviour
{
    public static DownloadAndCreateAssect downloadAndCreateAssect;

    /// <summary>
    /// 当前点中的占位框（键为 GUID）
    /// </summary>
    [HideInInspector]
    public string currentChooseBox;

    private void Awake()
    {
        // A second instance of the component would overwrite this reference.
        downloadAndCreateAssect = this;
    }

    /// <summary>
    /// 组合中此产品的模型已下载完成
    /// </summary>
    public void ChangeGroupDownloadProIDs(string productID)
    {
        // List.Remove drops only the first match, so an ID listed twice in one group stays pending
        // once.
        foreach (List<string> proIDs in groupDownloadProIDs.Values)
            proIDs.Remove(productID);
    }

    /// <summary>
    /// 3D 对象的位置（毫米→米）与旋转
    /// </summary>
    public void Set3DGObjPointAndRotation(Products proDto, RoomProductDto roomProDto, GameObject obj, bool isInGroup = false)
    {
        // The coordinate holds x and z separated by an underscore, and the height comes from
        // marginFloor; all three are divided by ShareMethods.exceptNum.
        string[] pos = roomProDto.coordinate.Split('_');
        obj.transform.localPosition = new Vector3(float.Parse(pos[0]) / ShareMethods.exceptNum, roomProDto.marginFloor / ShareMethods.exceptNum, float.Parse(pos[1]) / ShareMethods.exceptNum);
        obj.transform.localEulerAngles = new Vector3(0, roomProDto.angle, 0);
    }

    /// <summary>
    /// 模型下载后在 3D 中创建产品（createProductGObj3D，放入家具面板），替换占位框
    /// </summary>
    public IEnumerator createProductGobjIn3D(Products proDto, RoomProductDto roomProDto, bool isError, string waitingGUID)
    {
        // Waiting keys carry a suffix after an underscore, so "abc_1" becomes the GUID "abc".
        string gUID = waitingGUID.Split('_')[0];
        // When no DTO is passed, the product data is looked up by its GUID.
        RoomProductDto dto = roomProDto ?? ShareMethods.GetProductDataByGUID(gUID);
        waitingLoadDic.Destroy(waitingGUID);
        _3DLoadingBoxDic.Destroy(gUID);
        loadingBoxs.Destroy(gUID);
        // Nothing is created for a product whose DeleteStatus is 1, or whose first model is not
        // yet in loaderObjectDic.
        if (dto != null && dto.DeleteStatus != 1 && ShareMethods.shareMethods.loaderObjectDic.ContainsKey(proDto.ModelList[0].U3DFileUrl))
            createProductGObj3D(dto, proDto);
        yield return null;
    }

    /// <summary>
    /// 等待此产品的占位框：逐个创建
    /// </summary>
    IEnumerator CreateProductGobj(Products proDto, string waitingGUID)
    {
        // The keys are copied with ToList because each nested call destroys its own entry in
        // waitingLoadDic while the loop is still running.
        foreach (string key in waitingLoadDic.Where(pair => pair.Value == proDto.ID).Select(pair => pair.Key).ToList())
            yield return createProductGobjIn3D(proDto, null, false, key);
    }

    IEnumerator CreateDoorGobj(Products proDto, string waitingGUID)
    {
        return CreateOpeningGobj(proDto, waitingGUID);
    }

    IEnumerator CreateWinGobj(Products proDto, string waitingGUID)
    {
        return CreateOpeningGobj(proDto, waitingGUID);
    }

    IEnumerator CreateHoleGobj(Products proDto, string waitingGUID)
    {
        return CreateOpeningGobj(proDto, waitingGUID);
    }

    /// <summary>
    /// 门窗洞的模型下载后替换其加载框（"GUID_3D"）：名为 "GUID_door"、"GUID_window" 或 "GUID_hole"，放在墙上同一洞口（位置、尺寸）
    /// </summary>
    IEnumerator CreateOpeningGobj(Products proDto, string waitingGUID)
    {
        GameObject box = _3DLoadingBoxDic.ContainsKey(waitingGUID) ? _3DLoadingBoxDic[waitingGUID] : null;
        if (box != null)
        {
            GameObject model = (GameObject)Instantiate(ShareMethods.shareMethods.loaderObjectDic[proDto.ModelList[0].U3DFileUrl]);
            // The kind stored in loadingBoxs is appended, giving names such as "abc_door".
            model.name = waitingGUID + "_" + loadingBoxs[waitingGUID];
            model.transform.SetParent(box.transform.parent, false);
            model.transform.localPosition = box.transform.localPosition;
            model.transform.localEulerAngles = box.transform.localEulerAngles;
            model.transform.localScale = box.transform.localScale;
            Create3DDoorWinHoleGobj.FitModel(model, proDto);
            StartCoroutine(CHouse3D_DragObject.current.DownLoadTexture(model, proDto));
            // The box is destroyed only after its transform has been copied to the model.
            DestroyImmediate(box);
        }
        // Cleanup runs even when no box was found, so a missing box leaves no stale entries
        // behind.
        waitingLoadDic.Destroy(waitingGUID);
        _3DLoadingBoxDic.Destroy(waitingGUID);
        loadingBoxs.Destroy(waitingGUID);
        yield break;
    }

    IEnumerator ModificationFloorTexture(Products proDto, string waitingGUID)
    {
        return CreateProductGobj(proDto, waitingGUID);
    }

    IEnumerator ModificationCellingTexture(Products proDto, string waitingGUID)
    {
        return CreateProductGobj(proDto, waitingGUID);
    }

    void ModificationWallPaper(Products proDto, RoomProductDto roomProDto, string waitingGUID)
    {
        // This method returns void, so it starts the coroutine itself rather than handing it back.
        StartCoroutine(CreateProductGobj(proDto, waitingGUID));
    }
}
