// Temporary: replaced by issue 17's DownloadAndCreateAssect files (DownLoadAndCreateAssect.cs, DownloadAndCreateAssect.2/.3/.4.cs, .5.cs) at merge; delete this file then.
using System.Collections.Generic;
using UnityEngine;

public partial class DownloadAndCreateAssect : MonoBehaviour
{
    public static DownloadAndCreateAssect downloadAndCreateAssect;

    public Dictionary<string, GameObject> _2DLoadingBoxDic = new Dictionary<string, GameObject>();

    public List<RoomProductDto> allWallGuiZaoNiChanPin = new List<RoomProductDto>();

    private void Awake()
    {
        downloadAndCreateAssect = this;
    }

    /// <summary>
    /// 产品在 3D 中的加载框：以产品 GUID 命名的盒子，产品尺寸，位于其坐标与离地高度
    /// </summary>
    public void CreateProLoadingBoxIn3D(RoomProductDto cProductDto, Products proDto, bool showLoadingBoxDeleteBtn = true, GameObject parent3DNode = null, bool downloadModelFile = true)
    {
        GameObject box = new GameObject(cProductDto.gUID);
        box.transform.SetParent((parent3DNode ?? GlobalObject.furniturePanel).transform, false);
        string[] position = cProductDto.coordinate.Split('_');
        string[] size = cProductDto.realSize.Split('_');
        box.transform.localPosition = new Vector3(float.Parse(position[0]) / ShareMethods.exceptNum, cProductDto.marginFloor / ShareMethods.exceptNum, float.Parse(position[1]) / ShareMethods.exceptNum);
        box.transform.localEulerAngles = new Vector3(0, cProductDto.angle, 0);
        box.transform.localScale = new Vector3(float.Parse(size[0]), float.Parse(size[2]), float.Parse(size[1])) / ShareMethods.exceptNum;
        box.AddComponent<MeshRenderer>();
        box.AddComponent<FurnitureInfo3D>().productGUID = cProductDto.gUID;
    }

    /// <summary>
    /// 硅藻泥铺满其房间的所有墙面
    /// </summary>
    public void CreateGuiZaoNiProLoadingBox(List<RoomProductDto> _proDatas, Products proDto, bool isDownloadTex = true)
    {
        foreach (RoomProductDto product in _proDatas)
        {
            RoomDto room = ShareMethods.GetRoomDtoDataByGUID(product.RoomDtoGuid);
            foreach (string wallGUID in room == null ? new List<string>() : room.WallGUIDList)
            {
                GameObject wallObj = ShareMethods.getWallObjectByGUID(wallGUID);
                if (wallObj != null)
                    wallObj.transform.Find(wallGUID + "_Wall").GetComponent<Renderer>().material.name = proDto.ID;
            }
        }
    }

    public RoomProductDto ReDownloadProductByGUID(string guid, bool isCreateGroupPro = false)
    {
        RoomProductDto product = ShareMethods.GetProductDataByGUID(guid);
        CreateProLoadingBoxIn3D(product, CSencesController.Instance.fnGetProducts(product.productID));
        return product;
    }

    public void redownloadCallAPI(string guid, string proID)
    {
        ReDownloadProductByGUID(guid);
    }
}
