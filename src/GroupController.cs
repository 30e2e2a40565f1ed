using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 产品组合（方案数据中没有组合时，产品都不在组合中）
/// </summary>
public class GroupController : MonoBehaviour
{
    public static GroupController Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 产品所在的组合与其一级组合
    /// </summary>
    public void GetProductInGroupAndLevel1Group(string gUID, out HouseGroupProduct group, out HouseGroupProduct level1Group)
    {
        group = null;
        level1Group = null;
    }

    public List<HouseGroupProduct> GetGroupSubGroups(HouseGroupProduct group)
    {
        return new List<HouseGroupProduct>();
    }

    public List<string> GetGroupAllSubProduct(HouseGroupProduct group)
    {
        return new List<string>();
    }

    /// <summary>
    /// 2D 中的组合节点（以组合 GUID 命名）
    /// </summary>
    public GameObject getGroupNodeObjIn2D(string groupGUID)
    {
        foreach (Transform child in DrawRoomScript.drawRoomScript.houseParent.transform)
            if (child.name == groupGUID)
                return child.gameObject;
        return null;
    }

    public GameObject getGroupNodeObjIn3D(string groupGUID)
    {
        return GameObject.Find(groupGUID + "_3D");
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
        group.DeleteStatus = 1;
    }
}
