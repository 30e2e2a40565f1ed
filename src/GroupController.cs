/*
 * Holds the plan's product groups as a flat list linked by ParentGUID and answers tree questions
 * over that list. It finds which group a product is in, that group's top-level ancestor, its
 * direct subgroups and all products beneath it. Group nodes in the scene are named by group GUID,
 * under GlobalObject.furniturePanel in 3D and under houseParent in 2D.
 */
using System.Collections;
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
        // The last instance to wake wins, and other scripts reach the list through Instance.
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
        // Takes the first group whose list holds the product, or null when no group does.
        group = groups.Find(g => g.ProductGUIDList.Contains(productGUID));
        HouseGroupProduct root = group;
        // Walks up by ParentGUID. Example: a product in C, where C's parent is B and B's parent is
        // A with an empty ParentGUID, gives group C and level1Group A. A parent GUID that is not
        // in the list yields null.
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

    public List<HouseGroupProduct> GetGroupSubGroups(HouseGroupProduct group)
    {
        return groups.FindAll(g => g.ParentGUID == group.GUID);
    }

    /// <summary>
    /// 组合及其各级子组合中的产品
    /// </summary>
    public List<string> GetGroupAllSubProduct(HouseGroupProduct group)
    {
        // Copies the group's own list, so appending the products of subgroups leaves
        // ProductGUIDList unchanged. Subgroups are visited depth-first.
        List<string> products = new List<string>(group.ProductGUIDList);
        foreach (HouseGroupProduct sub in GetGroupSubGroups(group))
            products.AddRange(GetGroupAllSubProduct(sub));
        return products;
    }

    /// <summary>
    /// 2D 中的组合节点（以组合 GUID 命名）
    /// </summary>
    public GameObject getGroupNodeObjIn2D(string groupGUID)
    {
        // Only direct children of houseParent are searched.
        foreach (Transform child in DrawRoomScript.drawRoomScript.houseParent.transform)
            if (child.name == groupGUID)
                return child.gameObject;
        return null;
    }

    public IEnumerator create2DGroupByData(HouseGroupProduct group, bool arg1, bool arg2)
    {
        addGroupParentObjIn2D(group);
        yield return null;
    }

    public void addGroupParentObjIn2D(HouseGroupProduct group)
    {
        new GameObject(group.GUID).transform.SetParent(DrawRoomScript.drawRoomScript.houseParent.transform, false);
    }

    public void delGroup(HouseGroupProduct group, HouseGroupProduct level1Group, bool is3D, bool arg)
    {
        // Marks the group as deleted; the group stays in the groups list.
        group.DeleteStatus = 1;
    }
}
