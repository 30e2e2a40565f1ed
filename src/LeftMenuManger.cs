/// <summary>
/// 左侧产品菜单：替换产品时显示该分类
/// </summary>
public class LeftMenuManger : UIBase
{
    public int replaceCategoryID;

    /// <summary>
    /// Stores the category first, then opens the menu; the value stays set afterwards.
    /// </summary>
    public void displayReplaceViewByCategoryID(int categoryID)
    {
        replaceCategoryID = categoryID;
        Open();
    }
}
