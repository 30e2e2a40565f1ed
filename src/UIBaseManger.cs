using UnityEngine;

/// <summary>
/// 设计场景窗口管理：窗口都在 PCCanvas 下，以类名为节点名；不在设计场景时返回 null
/// </summary>
public static class UIBaseManger
{
    public static T GetWindow<T>() where T : UIBase
    {
        GameObject root = GameObject.Find("PCCanvas");
        if (root == null)
            return null;
        return root.transform.Find(typeof(T).Name).GetComponent<T>();
    }
}
