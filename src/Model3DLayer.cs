/*
 * Assigns layer 8 to 2D objects and layer 9 to 3D objects, and in the 3D case can do so through
 * the whole hierarchy.
 */
using UnityEngine;

/// <summary>
/// 2D、3D 对象的层
/// </summary>
public static class Model3DLayer
{
    public enum GameObjectType
    {
        _3DModel = 0,
        _2DModel = 1,
    }

    public const int layer2D = 8;
    public const int layer3D = 9;

    public static void set2DGObjLayer(GameObject obj)
    {
        // Changes only the object itself; its children keep their layers.
        obj.layer = layer2D;
    }

    public static void setModel3DDefaultLayer(GameObject obj, bool includeChildren)
    {
        obj.layer = layer3D;
        // The recursion reaches every descendant, not just the direct children.
        if (includeChildren)
            foreach (Transform child in obj.transform)
                setModel3DDefaultLayer(child.gameObject, true);
    }
}
