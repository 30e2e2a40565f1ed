/*
 * Places a door (1), window (2) or opening (3) along its wall in the wall's local space.
 * GetOpening reads the distance, the floor margin and the size from whichever DTO type is passed.
 * Set3DDoorWinHoleTransform turns those millimetre values into a centred position and a box scale,
 * each divided by ShareMethods.exceptNum. When the object has no Renderer of its own, FitModel
 * converts that box placement into the model's scale and a position anchored at the bottom.
 */
using UnityEngine;

/// <summary>
/// 3D 门窗洞的摆放
/// </summary>
public static class Create3DDoorWinHoleGobj
{
    /// <summary>
    /// 门（1）、窗（2）、洞（3）放在其墙上：距墙起点的距离为其中心，离地高度，尺寸 "宽_厚_高"（毫米）
    /// </summary>
    public static void Set3DDoorWinHoleTransform(GameObject obj, object dto, int kind, RoomPointDto beginPoint, RoomPointDto endPoint, Products product)
    {
        double distance;
        float marginFloor;
        string[] size;
        GetOpening(dto, out distance, out marginFloor, out size);
        float length = Vector2.Distance(beginPoint.MyV2(), endPoint.MyV2());
        // X is measured from the wall's midpoint and Y is the opening's centre height. Example:
        // distance 1500 on a wall 4000 long gives 1500 - 2000 = -500, and margin 0 with height
        // 2100 gives 1050, each then divided by exceptNum.
        obj.transform.localPosition = new Vector3((float)(distance - length / 2) / ShareMethods.exceptNum, (marginFloor + float.Parse(size[2]) / 2) / ShareMethods.exceptNum, 0);
        obj.transform.localEulerAngles = Vector3.zero;
        // The scale order is width, height, thickness, so size[2] sets Y and size[1] sets Z.
        obj.transform.localScale = new Vector3(float.Parse(size[0]), float.Parse(size[2]), float.Parse(size[1])) / ShareMethods.exceptNum;
        // 加载框是单位方块（自带渲染器）；模型换成模型的摆放
        if (obj.GetComponent<Renderer>() == null)
            FitModel(obj, product);
    }

    /// <summary>
    /// 门、窗或洞的距墙起点的距离（其中心）、离地高度与尺寸 "宽_厚_高"（毫米）
    /// </summary>
    public static void GetOpening(object dto, out double distance, out float marginFloor, out string[] size)
    {
        distance = 0;
        marginFloor = 0;
        string realSize = null;
        if (dto is RoomWallDoorDto door) { distance = door.distanceFromStart; marginFloor = door.marginFloor; realSize = door.realSize; }
        else if (dto is RoomWallWindowDto window) { distance = window.distanceFromStart; marginFloor = window.marginFloor; realSize = window.realSize; }
        else if (dto is RoomWallHoleDto hole) { distance = hole.distanceFromStart; marginFloor = hole.marginFloor; realSize = hole.realSize; }
        // A missing size falls back to "900_240_2100". A DTO of any other type leaves distance and
        // margin at 0.
        size = (string.IsNullOrEmpty(realSize) ? "900_240_2100" : realSize).Split('_');
    }

    /// <summary>
    /// 按洞口摆放的对象换成模型的摆放：模型的尺寸在其网格中（自底部起），缩放为洞口尺寸比模型自身尺寸（长_宽_高），放在洞口底部
    /// </summary>
    public static void FitModel(GameObject model, Products product)
    {
        // Only the first model's stored dimensions are used.
        ProductModels own = product.ModelList[0];
        // Gets the opening size in millimetres back from the box scale set just before.
        Vector3 opening = model.transform.localScale * ShareMethods.exceptNum;
        // Moving down by half the box height puts the pivot at the bottom of the opening instead
        // of its centre. This reads the box scale, so it has to run before the scale is replaced.
        model.transform.localPosition -= new Vector3(0, model.transform.localScale.y / 2, 0);
        // Example: an opening 900 wide with a model Length of 900 gives an X scale of 1. Depth is
        // divided by Weight.
        model.transform.localScale = new Vector3(opening.x / own.Length, opening.y / own.Height, opening.z / own.Weight);
    }
}
