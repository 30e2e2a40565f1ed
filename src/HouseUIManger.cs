using UnityEngine;

/// <summary>
/// 平板端设计界面
/// </summary>
public class HouseUIManger : MonoBehaviour
{
    public static HouseUIManger Instance;

    /// <summary>
    /// 平板端迷你模型换材质面板
    /// </summary>
    public ChangeMatNodePanel MiniMatNodePanel;

    private void Awake()
    {
        Instance = this;
    }
}
