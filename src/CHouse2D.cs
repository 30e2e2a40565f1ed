using UnityEngine;

/// <summary>
/// 2D 户型：产品占位框、顶视图与 3D 占位框的预制体
/// </summary>
public class CHouse2D : MonoBehaviour
{
    public static CHouse2D cHouse2D;

    /// <summary>
    /// 2D 占位框、2D 顶视图、3D 占位框
    /// </summary>
    public GameObject ga2DBox;
    public GameObject _2DTopImage;
    public GameObject gaLoadingBox;

    private void Awake()
    {
        cHouse2D = this;
        //占位框（平面图与 3D）：点击选中，重下与删除按钮
        ga2DBox.AddComponent<LoadingBoxButtons>();
        gaLoadingBox.AddComponent<LoadingBoxButtons>();
    }

    /// <summary>
    /// 在 3D 中为产品放一个占位框（2D 坐标为毫米，3D 为米）
    /// </summary>
    public void fnStartLoadBoxIn3D(Products proDto, Vector2 pos2D, GameObject parent, out GameObject box3D, string name, float marginFloor, float length, float width, float height, RoomProductDto roomProDto = null)
    {
        box3D = Instantiate(gaLoadingBox, parent == null ? null : parent.transform);
        box3D.name = name + "_3D";
        box3D.transform.localPosition = new Vector3(pos2D.x / ShareMethods.exceptNum, marginFloor / ShareMethods.exceptNum, pos2D.y / ShareMethods.exceptNum);
    }
}
