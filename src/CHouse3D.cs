/*
 * Builds the 3D house. Floors and ceilings are flat meshes made from each room's point outline.
 * Walls are rebuilt as box pieces that leave gaps for doors, windows and holes. Data lengths are
 * divided by ShareMethods.exceptNum to get scene units. The static parent lists serve as the
 * record of what was built: the floor list prevents building a room twice, and RefreshWall reads
 * each wall's GUID from its object name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 3D 户型：墙、地面、天花的父节点与创建
/// </summary>
public class CHouse3D : MonoBehaviour
{
    public static CHouse3D cHouse3D;
    /// <summary>
    /// RefreshWall looks up wall data by each entry's object name, so the name of a wall parent
    /// must be its wall GUID.
    /// </summary>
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
        // A room counts as built when any floor parent's name contains its GUID, so a repeat call
        // returns before creating duplicate meshes.
        if (all3DFloorParent.Exists(f => f != null && f.name.Contains(room.gUID)))
            return;
        float height = ShareMethods.currentProgramData.houseHeight / ShareMethods.exceptNum;
        // Outline points whose GUID is missing from pointDic are skipped. Data y becomes scene z,
        // so the outline lies in the XZ plane.
        Vector3[] outline = room.PointGUIDList.Where(pointDic.ContainsKey).Select(guid => new Vector3((float)pointDic[guid].x / ShareMethods.exceptNum, 0, (float)pointDic[guid].y / ShareMethods.exceptNum)).ToArray();
        GameObject floor = CreateSurface("Floor_" + room.gUID, GlobalObject.floorParent, outline, 0, true);
        // Stores the parent named "Floor_" plus the room GUID, which is the name the duplicate
        // check above searches for.
        all3DFloorParent.Add(floor.transform.parent.gameObject);
        if (createDefaultFloor)
            ChangeFloorMaterial.changeFloorMaterial(floor, room);
        // The ceiling uses the same outline, offset to the house height and facing down.
        GameObject ceil = CreateSurface("Ceiling_" + room.gUID, GlobalObject.ceilingParent, outline, height, false);
        all3DCeilingParent.Add(ceil.transform.parent.gameObject);
    }

    /// <summary>
    /// 轮廓的三角形网格：地面朝上、天花朝下（朝向房间），UV 为表面的米数（x、z）
    /// </summary>
    static GameObject CreateSurface(string parentName, GameObject root, Vector3[] outline, float height, bool facingUp)
    {
        GameObject parent = new GameObject(parentName);
        parent.transform.SetParent(root.transform, false);
        // The child takes only the prefix, so the parent "Floor_abc" gets a child named "Floor".
        GameObject surface = new GameObject(parentName.Split('_')[0]);
        surface.transform.SetParent(parent.transform, false);
        // The height offset sits on the child transform; the vertices themselves stay at y 0.
        surface.transform.localPosition = new Vector3(0, height, 0);
        Vector2[] plan = outline.Select(v => new Vector2(v.x, v.z)).ToArray();
        // Triangulates in plan, and the same 2D points are reused as UVs, so one UV unit equals
        // one scene unit along x and z.
        int[] triangles = ShareMethods.TriangulateOutline(plan);
        // Reversing the whole index array also reverses each triangle's winding, so the ceiling's
        // normals point down. For example, [0,1,2,0,2,3] becomes [3,2,0,2,1,0].
        Mesh mesh = new Mesh { vertices = outline, uv = plan, triangles = facingUp ? triangles : triangles.Reverse().ToArray() };
        mesh.RecalculateNormals();
        surface.AddComponent<MeshFilter>().mesh = mesh;
        surface.AddComponent<MeshRenderer>();
        return surface;
    }

    /// <summary>
    /// 墙体连接：按数据重新摆放已创建的墙
    /// </summary>
    public void RefreshWallDragStart()
    {
        RefreshWall();
    }

    /// <summary>
    /// 按墙数据刷新各墙的位置与尺寸
    /// </summary>
    public void RefreshWall()
    {
        foreach (GameObject wallObj in all3DWallParent)
        {
            // Destroyed (null) entries and names that have no wall data are skipped.
            RoomWallDto wall = wallObj == null ? null : ShareMethods.GetWallDataByGUID(wallObj.name);
            if (wall != null)
                Go3DScript.SetWallTransform(wallObj, wall);
        }
    }

    /// <summary>
    /// 墙体各块（以 "墙GUID_Wall" 开头命名）的渲染器
    /// </summary>
    public static List<Renderer> GetWallPieces(RoomWallDto wall)
    {
        GameObject wallObj = ShareMethods.getWallObjectByGUID(wall.gUID);
        // Only direct children whose names start with the GUID plus "_Wall" are returned. A
        // missing wall object gives an empty list.
        return wallObj == null ? new List<Renderer>() : wallObj.transform.Cast<Transform>().Where(t => t.name.StartsWith(wall.gUID + "_Wall")).Select(t => t.GetComponent<Renderer>()).ToList();
    }

    /// <summary>
    /// 按门窗重建墙的网格：墙在其未删除的门、窗、洞处留出洞口，分为洞口两侧、下方与上方的块（长 x 高 x 墙厚的方块，
    /// 第一块名为 "墙GUID_Wall"，其余依次编号），沿用原有墙块的材质
    /// </summary>
    public void CreateWinAndDoorWallMesh(RoomWallDto wall)
    {
        GameObject wallObj = ShareMethods.getWallObjectByGUID(wall.gUID);
        if (wallObj == null)
            return;
        List<Renderer> oldPieces = GetWallPieces(wall);
        // Reusing the first old piece's material keeps the wall's finish through a rebuild. A wall
        // with no pieces gets a new copy of defWallMat.
        Material material = oldPieces.Count == 0 ? new Material(GlobalObject.defWallMat) : oldPieces[0].sharedMaterial;
        // DestroyImmediate removes the old pieces at once, so a GetWallPieces call in the same
        // frame won't find them next to the new pieces that have the same names.
        oldPieces.ForEach(piece => DestroyImmediate(piece.gameObject));
        RoomPointDto begin, end;
        ShareMethods.GetWallBeginAndEndPoint(wall, out begin, out end);
        // Length and height stay in data units (millimetres) so they match the opening spans; both
        // are divided by exceptNum only when the pieces are placed.
        float length = Vector2.Distance(begin.MyV2(), end.MyV2()), height = ShareMethods.currentProgramData.houseHeight;
        // Openings with DeleteStatus 1 are left out, so deleted doors and windows leave no gap.
        IEnumerable<object> openings = wall.WallDoorList.Where(d => d.DeleteStatus != 1).Cast<object>()
            .Concat(wall.WallWindowList.Where(w => w.DeleteStatus != 1)).Concat(wall.WallHoleList.Where(h => h.DeleteStatus != 1));
        //每块为沿墙的起止与底、顶（毫米）
        List<float[]> pieces = new List<float[]>();
        // Marks where the solid wall resumes along the wall's length.
        float from = 0;
        // Openings are handled in order of their start. For a 4000 wall with height 2800 and a
        // door at [1000,1900,0,2100], the pieces are [0,1000,0,2800], then below [1000,1900,0,0],
        // then above [1000,1900,2100,2800], and finally [1900,4000,0,2800].
        foreach (float[] opening in openings.Select(GetOpeningSpan).OrderBy(o => o[0]))
        {
            pieces.Add(new[] { from, opening[0], 0, height });
            pieces.Add(new[] { opening[0], opening[1], 0, opening[2] });
            pieces.Add(new[] { opening[0], opening[1], opening[3], height });
            // Max keeps "from" from moving backward when an opening ends before an earlier one.
            from = Mathf.Max(from, opening[1]);
        }
        pieces.Add(new[] { from, length, 0, height });
        int index = 0;
        // Drops pieces with no length or height, such as the empty piece below a door that starts
        // at the floor.
        foreach (float[] p in pieces.Where(p => p[1] > p[0] && p[3] > p[2]))
        {
            GameObject piece = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The first kept piece is "GUID_Wall" and the next ones are "GUID_Wall1",
            // "GUID_Wall2", and so on, which all match the prefix used by GetWallPieces.
            piece.name = wall.gUID + "_Wall" + (index == 0 ? "" : index.ToString());
            index++;
            piece.transform.SetParent(wallObj.transform, false);
            // The wall's centre is the origin. For a piece [0,1000] on a 4000 wall, x is
            // (0+1000-4000)/2 = -1500 before dividing by exceptNum; y is the piece's mid height.
            piece.transform.localPosition = new Vector3((p[0] + p[1] - length) / 2, (p[2] + p[3]) / 2, 0) / ShareMethods.exceptNum;
            // The primitive cube is one unit per side, so the scale equals the piece's size.
            piece.transform.localScale = new Vector3(p[1] - p[0], p[3] - p[2], Go3DScript.wallThickness) / ShareMethods.exceptNum;
            // Every piece shares the one material through sharedMaterial.
            piece.GetComponent<Renderer>().sharedMaterial = material;
        }
    }

    /// <summary>
    /// 门窗洞的洞口：沿墙的起止、底与顶（毫米）
    /// </summary>
    static float[] GetOpeningSpan(object dto)
    {
        double distance;
        float marginFloor;
        string[] size;
        // As used here, distance is the opening's centre along the wall, marginFloor is its sill
        // height, and size holds width at [0] and height at [2] as text.
        Create3DDoorWinHoleGobj.GetOpening(dto, out distance, out marginFloor, out size);
        float half = float.Parse(size[0]) / 2;
        // With distance 1450, width "900", marginFloor 0 and height "2100", the result is
        // [1000,1900,0,2100]. Size text that isn't numeric makes float.Parse throw.
        return new[] { (float)distance - half, (float)distance + half, marginFloor, marginFloor + float.Parse(size[2]) };
    }
}
