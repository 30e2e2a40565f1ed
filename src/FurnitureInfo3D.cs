/*
 * A component on product or border objects that holds their plan data. On an NGUI click it reloads
 * the product data by GUID and opens the product event panel, passing a JSON-serialized
 * DoubleClickProduct.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 场景中产品对象的信息（产品或波打线）；点击产品（NGUI，Camera3D 的 UICamera）打开产品弹框
/// </summary>
public class FurnitureInfo3D : MonoBehaviour
{
    public int myType;
    public string myProGUID;
    public int myProSort;
    public GameObject furniture;
    public Products dtoParms;
    public GameObject parentWall;
    public BoDaXianDto boDaXianDto;

    /// <summary>
    /// 产品的方案数据
    /// </summary>
    public RoomProductDto myProductDto;

    public RoomProductDto GetMyProductDto()
    {
        // The data is read again from the plan on every call, replacing the cached copy.
        myProductDto = ShareMethods.GetProductDataByGUID(myProGUID);
        return myProductDto;
    }

    /// <summary>
    /// NGUI 点击；指针在界面上（面板盖住模型）时不响应
    /// </summary>
    void OnClick()
    {
        // The click is ignored when the pointer is over UGUI or no product data matches myProGUID,
        // as with border segments that set only boDaXianDto.
        if (PanelManger.IsClickOnUGUI || GetMyProductDto() == null)
            return;
        CUserInterface.userInterface.curProductGUID = myProGUID;
        // 迷你模型在方案里另有同一产品时，可把材质同步过去
        myProductDto.ShowMatSameAs = myProductDto.isMiniVersion && ShareMethods.GetSameProducts(myProductDto).Any();
        UIBaseManger.GetWindow<HouseChick3DEventPanel>().Open(JsonConvert.SerializeObject(new DoubleClickProduct { RoomProduct = myProductDto }));
    }
}
