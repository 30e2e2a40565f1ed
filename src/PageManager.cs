/*
 * Pages are numbered from 1. The buttons move one page at a time and are ignored outside
 * 1..pageCount; the label and button states are redrawn after each change. An owner sets the page
 * count and a callback with RefreshPageState.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分页控件：上一页、下一页和页码
/// </summary>
public class PageManager : MonoBehaviour
{
    public Button PrevBtn;
    public Button NextBtn;
    public Text PageText;

    public int CurrentIndex { get; private set; } = 1;

    private int pageCount;
    private Action<int> onPageClicked;

    private void Awake()
    {
        PrevBtn.onClick.AddListener(() => GoToPage(CurrentIndex - 1));
        NextBtn.onClick.AddListener(() => GoToPage(CurrentIndex + 1));
    }

    public void ResetPageControllerState()
    {
        CurrentIndex = 1;
        SetPageControllerState();
    }

    public void RefreshPageState(int pageCount, Action<int> onPageClicked = null)
    {
        // CurrentIndex is kept as it is, so a smaller new count can leave it past the last page
        // until a reset.
        this.pageCount = pageCount;
        this.onPageClicked = onPageClicked;
        SetPageControllerState();
    }

    public void SetPageControllerState()
    {
        // With 3 pages on page 3 the label shows "3/3", Prev is enabled and Next is disabled. With
        // zero pages the label is empty and both buttons are off.
        PageText.text = pageCount > 0 ? CurrentIndex + "/" + pageCount : "";
        PrevBtn.interactable = CurrentIndex > 1;
        NextBtn.interactable = CurrentIndex < pageCount;
    }

    private void GoToPage(int page)
    {
        if (page < 1 || page > pageCount)
            return;
        CurrentIndex = page;
        SetPageControllerState();
        // The callback runs after the label updates; a reset never calls it.
        onPageClicked?.Invoke(page);
    }
}
