/// <summary>
/// 设计场景：图库
/// </summary>
public class PictureLibraryPanel : UIBase
{
    /// <summary>
    /// 当前显示的分类
    /// </summary>
    public string category;

    public void Open(string category)
    {
        this.category = category;
        Open();
    }
}
