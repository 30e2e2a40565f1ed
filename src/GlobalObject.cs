/*
 * Awake builds the shared 3D scaffolding once: a camera with orbit control, empty parent nodes
 * that group walls, floors, ceilings, trims and furniture, and four runtime Standard materials.
 * All of these are exposed through static fields, so other scripts reach them without holding a
 * reference to this component.
 */
using UnityEngine;

/// <summary>
/// 3D 场景的全局对象：相机、各类父节点与默认材质
/// </summary>
public class GlobalObject : MonoBehaviour
{
    /// <summary>
    /// These statics point at the objects made by the most recent Awake, and they are valid only
    /// after this component has run in the design scene.
    /// </summary>
    public static GameObject camera3D;
    public static GameObject furniturePanel;
    public static GameObject wallParent;
    public static GameObject floorParent;
    public static GameObject ceilingParent;
    public static GameObject CeilingPartitionParent;
    public static GameObject yaoXianParent;
    public static GameObject lines;
    public static GameObject facsimileTexture;
    public static GameObject GuiZaoNiSuCai;
    public static Material floor160153;
    public static Material floor127113;
    public static Material floor124396;
    public static Material defWallMat;

    private void Awake()
    {
        camera3D = Create("Camera3D");
        camera3D.AddComponent<Camera>();
        camera3D.AddComponent<TBOrbit>();
        furniturePanel = Create("FurniturePanel");
        wallParent = Create("WallParent");
        floorParent = Create("FloorParent");
        ceilingParent = Create("CeilingParent");
        CeilingPartitionParent = Create("CeilingPartitionParent");
        yaoXianParent = Create("YaoXianParent");
        lines = Create("Lines");
        facsimileTexture = Create("FacsimileTexture");
        // Created inactive, so its children stay hidden until something enables this node.
        facsimileTexture.SetActive(false);
        floor160153 = new Material(Shader.Find("Standard")) { name = "floor160153" };
        floor127113 = new Material(Shader.Find("Standard")) { name = "floor127113" };
        floor124396 = new Material(Shader.Find("Standard")) { name = "floor124396" };
        defWallMat = new Material(Shader.Find("Standard")) { name = "defWallMat" };
    }

    GameObject Create(string objName)
    {
        GameObject obj = new GameObject(objName);
        // worldPositionStays false keeps each node at its parent's origin, so child positions are
        // relative to this object.
        obj.transform.SetParent(transform, false);
        return obj;
    }
}
