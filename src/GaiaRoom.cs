namespace GaiaDrawingEnginee
{
    /// <summary>
    /// 绘图引擎中的房间
    /// </summary>
    public class GaiaRoom
    {
        public string GUID;
    }
}
