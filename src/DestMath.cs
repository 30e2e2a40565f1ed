using System;
using UnityEngine;

namespace DestMath
{
    /// <summary>
    /// 设计场景的几何计算与模型文件密钥
    /// </summary>
    public class ShareMath
    {
        /// <summary>
        /// 从 from 到 to 的方向角（度，0 到 360，逆时针）
        /// </summary>
        public float anglefromLine(Vector2 from, Vector2 to)
        {
            float angle = (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
            return angle < 0 ? angle + 360 : angle;
        }
    }
}
