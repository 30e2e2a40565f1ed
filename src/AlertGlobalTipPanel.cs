/*
 * Shows a message in the tip panel and closes the panel after a delay. A new message restarts the
 * timer, so the latest message always gets its full time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 全局提示：显示一段文字，数秒后自动隐藏
/// </summary>
public class AlertGlobalTipPanel : UIView
{
    /// <summary>
    /// Every access calls UIManger.Instance.OpenPanel instead of caching the panel.
    /// </summary>
    public static AlertGlobalTipPanel Instance => UIManger.Instance.OpenPanel<AlertGlobalTipPanel>();

    public Text TipText;

    public void ShowTipsMessgae(string message, float showTime = 2.5f)
    {
        Debug.Log("Tip: " + message);
        TipText.text = message;
        Open();
        // Without this, an older timer could close the panel while a newer message is showing.
        StopAllCoroutines();
        StartCoroutine(HideAfter(showTime));
    }

    IEnumerator HideAfter(float showTime)
    {
        yield return new WaitForSeconds(showTime);
        Close();
    }
}
