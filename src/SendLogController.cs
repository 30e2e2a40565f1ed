using UnityEngine;

/// <summary>
/// 进入 3D 各阶段的计时点
/// </summary>
public enum sendLogCheckNum
{
    StartTime,
    CheckOne,
    CheckTwo,
    CheckThree,
    EndTime
}

/// <summary>
/// 设计场景的操作模式
/// </summary>
public enum AppMode
{
    NormalMode
}

/// <summary>
/// 加载面板的取消方式
/// </summary>
public enum LoadingCancelType
{
    None,
    ShowCancle
}

/// <summary>
/// 进入 3D 的计时日志
/// </summary>
public class SendLogController
{
    public void createU3DSingleRoomGo3DTimeLog(sendLogCheckNum checkNum, string message = "")
    {
        Debug.Log("Go3D " + checkNum + " " + ShareMethods.GetCurTime() + " " + message);
    }
}
