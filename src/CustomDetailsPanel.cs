using UnityEngine.UI;

/// <summary>
/// 客户详情
/// </summary>
public class CustomDetailsPanel : UIView
{
    public Button solutionBtn;
}
