using UnityEngine;

/// <summary>
/// 3D 对象对应的产品或波打线数据
/// </summary>
public class FurnitureInfo3D : MonoBehaviour
{
    public string productGUID;
    public BoDaXianDto boDaXianDto;

    public RoomProductDto GetMyProductDto()
    {
        return ShareMethods.GetProductDataByGUID(productGUID);
    }
}
