/// <summary>
/// 椅子阵列窗口
/// </summary>
public class ChairArrayPanel : UIBase
{
}
