/*
 * A pass-through: both calls hand their arguments and callback unchanged to
 * PCController.pcController, which must already exist.
 */
using UnityEngine;

/// <summary>
/// 移动端（平板）的服务调用
/// </summary>
public class MobileController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance created wins.
    /// </summary>
    public static MobileController Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void personGetMaterials(int categoryID, int pageIndex, int pageSize, int type, string searchChar, System.Action<bool, MaterialsReponseResultData> callback)
    {
        PCController.pcController.personGetMaterials(categoryID, pageIndex, pageSize, type, searchChar, callback);
    }

    public void personAddFavorite(int customerID, int favoriteType, int targetID, System.Action<bool, defaultData> callback)
    {
        PCController.pcController.personAddFavorite(customerID, favoriteType, targetID, callback);
    }
}
