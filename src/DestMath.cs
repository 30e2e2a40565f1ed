using UnityEngine;

namespace DestMath
{
    /// <summary>
    /// 设计场景的几何计算与模型文件密钥
    /// </summary>
    public class ShareMath
    {
        /// <summary>
        /// 模型与贴图 AB 包文件的密钥（settings.json 的 Key3D）
        /// </summary>
        public string key_3D = ZFTools.GetSetting("Key3D");

        /// <summary>
        /// 线段 from→to 的角度（0～360）
        /// </summary>
        public float anglefromLine(Vector2 from, Vector2 to)
        {
            float angle = (float)(System.Math.Atan2(to.y - from.y, to.x - from.x) * 180 / System.Math.PI);
            return angle < 0 ? angle + 360 : angle;
        }
    }
}
