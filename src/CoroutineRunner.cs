/*
 * Gives coroutines that belong to no panel a host object. It is created on first access and kept
 * across scene loads, so those coroutines keep running when UI objects are disabled.
 */
using UnityEngine;

/// <summary>
/// 与界面无关的协程，在常驻物体上运行
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner instance;

    public static CoroutineRunner Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject runner = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(runner);
                instance = runner.AddComponent<CoroutineRunner>();
            }
            return instance;
        }
    }
}
