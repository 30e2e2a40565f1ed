using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 产品组合
/// </summary>
public class GroupController : MonoBehaviour
{
    public static GroupController Instance;

    /// <summary>
    /// 方案中的组合
    /// </summary>
    public List<HouseGroupProduct> groups = new List<HouseGroupProduct>();

    /// <summary>
    /// 3D 中组合的层级
    /// </summary>
    public bool isLevel3D;

    private void Awake()
    {
        Instance = this;
    }

    public void setGroupLevel3D()
    {
        isLevel3D = true;
    }

    /// <summary>
    /// 产品所在的组合及其一级组合
    /// </summary>
    public void GetProductInGroupAndLevel1Group(string productGUID, out HouseGroupProduct group, out HouseGroupProduct level1Group)
    {
        group = groups.Find(g => g.ProductGUIDList.Contains(productGUID));
        HouseGroupProduct root = group;
        while (root != null && !string.IsNullOrEmpty(root.ParentGUID))
            root = groups.Find(g => g.GUID == root.ParentGUID);
        level1Group = root;
    }

    public GameObject getGroupNodeObjIn3D(string groupGUID)
    {
        return ShareMethods.GetSubGameObjectBySubName(GlobalObject.furniturePanel, groupGUID);
    }

    public GameObject addGroupParentNodeIn3D(HouseGroupProduct group)
    {
        GameObject node = new GameObject(group.GUID);
        node.transform.SetParent(GlobalObject.furniturePanel.transform, false);
        return node;
    }
}
