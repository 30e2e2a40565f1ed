using UnityEngine;

/// <summary>
/// 场景中产品对象的信息（产品或波打线）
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
        myProductDto = ShareMethods.GetProductDataByGUID(myProGUID);
        return myProductDto;
    }
}
