/*
 * A clickable option-value button. Its selection frame, caption and image are exposed as
 * properties, and clicks go to subscribers through CallBack with the button's own GameObject, so
 * one handler can serve many buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 定价选项值按钮
/// </summary>
public class PriceOptionButtonNode : MonoBehaviour, IPointerClickHandler
{
    public ServiceResponseProductPriceOptionDetailData priceOptionDetailData { get; set; }

    /// <summary>
    /// 所属选项组标题
    /// </summary>
    public string OptionTitle { get; set; }

    public event System.Action<GameObject> CallBack;

    /// <summary>
    /// 选中时显示选中框
    /// </summary>
    public bool SelectState
    {
        set { transform.Find("Select").gameObject.SetActive(value); }
    }

    public string ContextTitle
    {
        set { GetComponentInChildren<Text>().text = value; }
    }

    public Image ContentImage
    {
        get { return transform.Find("Image").GetComponent<Image>(); }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With no subscriber the click is ignored.
        if (CallBack != null)
            CallBack(gameObject);
    }
}
