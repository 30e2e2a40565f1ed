namespace DestMath
{
    /// <summary>
    /// 设计场景的几何计算与模型文件密钥
    /// </summary>
    public class ShareMath
    {
    }
}
