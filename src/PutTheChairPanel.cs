/// <summary>
/// 摆椅子窗口：记下桌子
/// </summary>
public class PutTheChairPanel : UIBase
{
    public RoomProductDto table;

    /// <summary>
    /// Keeps only the product reference; nothing is read from its size here.
    /// </summary>
    public void SetSize(RoomProductDto product)
    {
        table = product;
    }
}
