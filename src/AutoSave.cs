using UnityEngine;

/// <summary>
/// 设计场景的自动保存状态
/// </summary>
public class AutoSave : MonoBehaviour
{
    public static bool autoSaving = false;
    public static bool beginAutoSaveTime = false;
    public static float autoSaveCurTimer = 0;
}
