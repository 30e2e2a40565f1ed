/// <summary>
/// 设计场景窗口
/// </summary>
public class ShareHousePanel : UIBase
{
}
