using UnityEngine;

/// <summary>
/// 界面关闭
/// </summary>
public class UiappearAnmiEvent : MonoBehaviour
{
    public void CloseWithAnmi()
    {
        gameObject.SetActive(false);
    }
}
