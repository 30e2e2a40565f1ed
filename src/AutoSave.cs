/*
 * Adds frame time in Update once Start arms the timer. When autoSaveInterval seconds have passed,
 * it raises the shared static autoSaving flag and calls fnSaveProgramData, which reads that flag.
 */
using UnityEngine;

/// <summary>
/// 设计场景的自动保存：计时到间隔时保存当前方案
/// </summary>
public class AutoSave : MonoBehaviour
{
    public static bool autoSaving = false;
    public static bool beginAutoSaveTime = false;
    public static float autoSaveCurTimer = 0;

    /// <summary>
    /// 自动保存间隔（秒）
    /// </summary>
    public float autoSaveInterval = 300;

    private void Start()
    {
        beginAutoSaveTime = true;
        autoSaveCurTimer = 0;
    }

    private void Update()
    {
        if (!beginAutoSaveTime)
            return;
        autoSaveCurTimer += Time.deltaTime;
        if (autoSaveCurTimer < autoSaveInterval)
            return;
        // Disarming here means only one save fires until beginAutoSaveTime is set again;
        // autoSaveCurTimer is not reset at this point.
        beginAutoSaveTime = false;
        // fnSaveProgramData checks this flag to skip the loading spinner.
        autoSaving = true;
        CUserInterface.userInterface.fnSaveProgramData();
    }
}
