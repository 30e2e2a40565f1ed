using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 3D 户型：墙、地面、天花的父节点与创建
/// </summary>
public class CHouse3D : MonoBehaviour
{
    public static CHouse3D cHouse3D;
    public static List<GameObject> all3DWallParent = new List<GameObject>();
    public static List<GameObject> all3DFloorParent = new List<GameObject>();
    public static List<GameObject> all3DCeilingParent = new List<GameObject>();

    private void Awake()
    {
        cHouse3D = this;
    }

    /// <summary>
    /// 按房间轮廓创建地面与天花（天花在层高处）
    /// </summary>
    public void Create3DCeilAndFloor(RoomDto room, bool createDefaultFloor, Dictionary<string, RoomPointDto> pointDic)
    {
        if (all3DFloorParent.Exists(f => f != null && f.name.Contains(room.gUID)))
            return;
        float height = ShareMethods.currentProgramData.houseHeight / ShareMethods.exceptNum;
        Vector3[] outline = room.PointGUIDList.Where(pointDic.ContainsKey).Select(guid => new Vector3((float)pointDic[guid].x / ShareMethods.exceptNum, 0, (float)pointDic[guid].y / ShareMethods.exceptNum)).ToArray();
        GameObject floor = CreateSurface("Floor_" + room.gUID, GlobalObject.floorParent, outline, 0);
        all3DFloorParent.Add(floor.transform.parent.gameObject);
        if (createDefaultFloor)
            ChangeFloorMaterial.changeFloorMaterial(floor, room);
        GameObject ceil = CreateSurface("Ceiling_" + room.gUID, GlobalObject.ceilingParent, outline, height);
        all3DCeilingParent.Add(ceil.transform.parent.gameObject);
    }

    static GameObject CreateSurface(string parentName, GameObject root, Vector3[] outline, float height)
    {
        GameObject parent = new GameObject(parentName);
        parent.transform.SetParent(root.transform, false);
        GameObject surface = new GameObject(parentName.Split('_')[0]);
        surface.transform.SetParent(parent.transform, false);
        surface.transform.localPosition = new Vector3(0, height, 0);
        surface.AddComponent<MeshFilter>().mesh = new Mesh { vertices = outline };
        surface.AddComponent<MeshRenderer>();
        return surface;
    }

    /// <summary>
    /// 墙体连接：按数据重新摆放已创建的墙
    /// </summary>
    public void RefulshWallDragStart()
    {
        RefulshWall();
    }

    /// <summary>
    /// 按墙数据刷新各墙的位置与尺寸
    /// </summary>
    public void RefulshWall()
    {
        foreach (GameObject wallObj in all3DWallParent)
        {
            RoomWallDto wall = wallObj == null ? null : ShareMethods.GetWallDataByGUID(wallObj.name);
            if (wall != null)
                Go3DScript.SetWallTransform(wallObj, wall);
        }
    }

    /// <summary>
    /// 按门窗重建墙的网格
    /// </summary>
    public void CreateWinAndDoorWallMesh(RoomWallDto wall)
    {
    }
}
