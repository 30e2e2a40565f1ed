/// <summary>
/// 设计场景：新建窗口
/// </summary>
public class NewBuildPanel : UIBase
{
    /// <summary>
    /// 保存后是否退出程序
    /// </summary>
    public bool IsExitPCApp = false;
}
