using UnityEngine;

/// <summary>
/// 场景控制
/// </summary>
public class CSencesController : MonoBehaviour
{
    /// <summary>
    /// 当前语言
    /// </summary>
    public static string curLanguageStr = "zh-hans";
}
