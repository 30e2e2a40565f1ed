/*
 * Mirrors placed products and swaps a placed product's model and texture set. Both MirrorOverturn
 * overloads read a flip string in which '1' means flipped. The 3D form sets the signs of X and Z
 * outright, while the 2D form negates X and Y relative to the current scale.
 * ChangeProductModelAndMakeUp is a coroutine. It finds the room and product data from the object's
 * name, downloads and swaps in the model when it is not the first one, and then applies the
 * matching texture set to the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 产品的镜像、换模型与铺贴
/// </summary>
public class ChangeProduct : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last component to wake becomes Instance.
    /// </summary>
    public static ChangeProduct Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 3D 镜像：按翻转状态（"左右上下"，1 为翻转）镜像对象
    /// </summary>
    public void MirrorOverturn(string flipStatus, GameObject obj)
    {
        Vector3 scale = obj.transform.localScale;
        // Uses absolute values, so the result does not depend on the current sign. With "10" and
        // scale (2,1,3) the result is (-2,1,3), and applying it again still gives (-2,1,3). A
        // missing character counts as not flipped.
        obj.transform.localScale = new Vector3(flipStatus.Length > 0 && flipStatus[0] == '1' ? -System.Math.Abs(scale.x) : System.Math.Abs(scale.x), scale.y, flipStatus.Length > 1 && flipStatus[1] == '1' ? -System.Math.Abs(scale.z) : System.Math.Abs(scale.z));
    }

    /// <summary>
    /// 2D 镜像：FlipStatus 第一位为左右、第二位为上下翻转
    /// </summary>
    public void MirrorOverturn(string flipStatus, GameObject obj, bool arg1, bool arg2)
    {
        // Both characters are required. A null, empty or one-character string leaves the scale
        // unchanged.
        if (string.IsNullOrEmpty(flipStatus) || flipStatus.Length < 2)
            return;
        Vector3 scale = obj.transform.localScale;
        // This overload toggles the sign: applying "10" twice to (2,1,1) gives (-2,1,1) and then
        // (2,1,1) again.
        obj.transform.localScale = new Vector3(flipStatus[0] == '1' ? -scale.x : scale.x, flipStatus[1] == '1' ? -scale.y : scale.y, scale.z);
    }

    /// <summary>
    /// 3D 镜像
    /// </summary>
    public void FurnitureMirrorImage(string flipStatus, GameObject obj, bool arg)
    {
        MirrorOverturn(flipStatus, obj);
    }

    /// <summary>
    /// 房间产品用默认之外的模型或贴图：modelID 为产品的另一个模型时下载它（按模型序号；下载失败时产品换成失败的占位框、关闭其弹框），换掉已生成的模型节点（尺寸同其，即按房间产品的尺寸比该模型自身尺寸 originalSize）并重新包住碰撞盒；
    /// 再下载该模型的贴图 makeupID 贴到各部件上
    /// </summary>
    public IEnumerator ChangeProductModelAndMakeUp(string modelID, string makeupID, int priceID, GameObject obj)
    {
        // The part of the object name before the first '_' is the room product GUID, so "abc_1"
        // looks up "abc".
        RoomProductDto roomProDto = ShareMethods.GetProductDataByGUID(obj.name.Split('_')[0]);
        Products proDto = CSencesController.Instance.fnGetProducts(roomProDto.productID);
        int modelIndex = proDto.ModelList.FindIndex(model => model.ID == modelID);
        // A model ID that is not in the product's ModelList stops the coroutine with nothing
        // changed.
        if (modelIndex < 0)
            yield break;
        // Only a model other than the first is downloaded and swapped. For index 0 only the
        // texture step at the end runs.
        if (modelIndex > 0)
        {
            // Stays null while the download runs. The callback stores the error flag, which ends
            // the WaitUntil below.
            bool? isError = null;
            DownloadManage.downloadManage.downLoadProductDtoAsset(proDto, modelIndex, (pro, roomPro, error, waitingGUID) => isError = error, roomProDto, roomProDto.gUID);
            yield return new WaitUntil(() => isError != null);
            // The object may be destroyed while the download is awaited, so the coroutine stops if
            // it is gone.
            if (obj == null)
                yield break;
            if (isError == true)
            {
                // 模型下载失败：换成失败的占位框（重下、删除），此产品的弹框关闭
                HouseChick3DEventPanel panel = UIBaseManger.GetWindow<HouseChick3DEventPanel>();
                if (panel.gameObject.activeSelf && CUserInterface.userInterface.curProductGUID == roomProDto.gUID)
                    panel.Close();
                Destroy(obj);
                DownloadAndCreateAssect.downloadAndCreateAssect.CreateProLoadingBoxIn3D(roomProDto, proDto, true, null, false);
                DownloadAndCreateAssect.downloadAndCreateAssect.downloadAssetEnd(proDto, roomProDto, true, roomProDto.gUID);
                yield break;
            }
            // Only child 0 is replaced. The new node copies the old node's local position,
            // rotation and scale, so the placed size stays the same, and it is moved to index 0 so
            // that a later swap finds it there.
            Transform oldNode = obj.transform.GetChild(0);
            GameObject newModel = Instantiate((GameObject)ShareMethods.shareMethods.loaderObjectDic[proDto.ModelList[modelIndex].U3DFileUrl]);
            Transform newNode = newModel.transform.GetChild(0);
            newNode.SetParent(obj.transform, false);
            newNode.localPosition = oldNode.localPosition;
            newNode.localRotation = oldNode.localRotation;
            newNode.localScale = oldNode.localScale;
            DestroyImmediate(oldNode.gameObject);
            // The instantiated root is empty once its first child has been moved under obj, so it
            // is removed.
            DestroyImmediate(newModel);
            newNode.SetSiblingIndex(0);
            ShareMethods.ModificationObjCollider(obj, roomProDto.isMiniVersion);
        }
        List<ProductModelTextures> makeups = proDto.ModelList[modelIndex].ModelMakeUPList;
        // Uses the texture set whose ID equals makeupID and falls back to the model's first set.
        // For an empty list the fallback is null.
        CHouse3D_DragObject.current.DownLoadMakeup(proDto, obj, tex => CHouse3D_DragObject.current.SetModelTexture(obj, tex, makeupID), makeups.Find(makeup => makeup.ID == makeupID) ?? makeups.FirstOrDefault());
    }

    public void BespreadGuiZaoNiWithAllWall(RoomWallDto wall, RoomProductDto roomProDto)
    {
    }
}
