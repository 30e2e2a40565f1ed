/*
 * Stores the new-design flag in PCController, then loads the scene by build index so the next
 * scene can read the flag.
 */
using UnityEngine.SceneManagement;

/// <summary>
/// 场景切换：0 首页，1 设计
/// </summary>
public static class SceneSwitchEventHandler
{
    public static void CallSwitchScenes(int sceneIndex, bool isNewDesign)
    {
        PCController.isNewBuildBtnClick = isNewDesign;
        SceneManager.LoadScene(sceneIndex);
    }
}
