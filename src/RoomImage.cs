/// <summary>
/// 一张方案图片：地址、图片 ID、云渲染 ID、所属方案
/// </summary>
public class RoomImage
{
    public string imagepath;
    public string imageID;
    public int CloudRenderID;
    public string HouseGUID;
}
