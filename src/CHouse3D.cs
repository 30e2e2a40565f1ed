using UnityEngine;

/// <summary>
/// 3D 户型
/// </summary>
public class CHouse3D : MonoBehaviour
{
    public static CHouse3D cHouse3D;

    private void Awake()
    {
        cHouse3D = this;
    }

    /// <summary>
    /// 按门窗重建墙的网格
    /// </summary>
    public void CreateWinAndDoorWallMesh(RoomWallDto wall)
    {
    }
}
