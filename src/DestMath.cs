/*
 * Vector2 geometry for the design scene: polygon area, points along or beside a segment, angles
 * and segment intersection, plus the 3D asset key read from settings when an instance is made. The
 * geometry methods keep no state. Cross products are taken in double and compared against small
 * tolerances rather than zero.
 */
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
        /// 多边形面积（按顶点顺序，取绝对值）
        /// </summary>
        public double PolygonAreas(Vector2[] points)
        {
            double sum = 0;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i], b = points[(i + 1) % points.Length];
                // Shoelace term. For the unit square (0,0),(1,0),(1,1),(0,1) the terms sum to 2,
                // so the area is 1. The modulo closes the ring to the first vertex, and an empty
                // array returns 0.
                sum += (double)a.x * b.y - (double)b.x * a.y;
            }
            return Math.Abs(sum) / 2;
        }

        /// <summary>
        /// 线段 begin→end 上距起点 margin 的点
        /// </summary>
        public Vector2 GetPointByMarginSegmentBeginPointTo2D(Vector2 begin, Vector2 end, float margin)
        {
            // If begin equals end, normalized is zero, so begin is returned whatever margin is.
            Vector2 dir = (end - begin).normalized;
            return new Vector2(begin.x + dir.x * margin, begin.y + dir.y * margin);
        }

        /// <summary>
        /// 过 point 作直线 begin→point 的垂线：[0] 为 point，[1]、[2] 为垂线上两侧距 point 为 distance 的点（[1] 在左侧）
        /// </summary>
        public Vector2[] GetPerpendicularPoints(Vector2 begin, Vector2 point, float distance)
        {
            Vector2 dir = (point - begin).normalized;
            // Rotates dir by +90°. For dir (1,0) and distance 2 the normal is (0,2), so [1] is
            // point+(0,2), to the left of travel.
            Vector2 normal = new Vector2(-dir.y * distance, dir.x * distance);
            return new[] { point, point + normal, point - normal };
        }

        /// <summary>
        /// 两点的中点
        /// </summary>
        public Vector2 GetCenterPoint(Vector2 a, Vector2 b)
        {
            return new Vector2((a.x + b.x) / 2, (a.y + b.y) / 2);
        }

        /// <summary>
        /// 直线 from→to 与 x 轴的夹角（度，0–360）
        /// </summary>
        public float anglefromLine(Vector2 from, Vector2 to)
        {
            float angle = (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
            // Atan2 gives -180..180 degrees, and negatives are shifted up. A line pointing along
            // (0,-1) gives -90, returned as 270.
            return angle < 0 ? angle + 360 : angle;
        }

        /// <summary>
        /// 三点是否共线
        /// </summary>
        public bool ThreePointInLine(Vector2 a, Vector2 b, Vector2 c)
        {
            return Math.Abs(((double)b.x - a.x) * ((double)c.y - a.y) - ((double)c.x - a.x) * ((double)b.y - a.y)) < 1E-06;
        }

        /// <summary>
        /// 以 vertex 为顶点、两边指向 a、b 的夹角（度，0–180）
        /// </summary>
        public float Angle(Vector2 vertex, Vector2 a, Vector2 b)
        {
            double angle = Math.Atan2(a.y - vertex.y, a.x - vertex.x) - Math.Atan2(b.y - vertex.y, b.x - vertex.x);
            angle = Math.Abs(angle * 180 / Math.PI);
            // Differences over 180 are folded back. Headings of 170° and -170° differ by 340,
            // which is reported as 20.
            return (float)(angle > 180 ? 360 - angle : angle);
        }

        /// <summary>
        /// 线段 a1a2 与 b1b2 的交点：相交于一点返回 1 与交点，平行、共线或不相交返回 0
        /// </summary>
        public int GetIntersections(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 point)
        {
            point = Vector2.zero;
            double rx = a2.x - a1.x, ry = a2.y - a1.y, sx = b2.x - b1.x, sy = b2.y - b1.y;
            double d = rx * sy - ry * sx;
            if (Math.Abs(d) < 1E-09)
                return 0;
            double t = ((b1.x - a1.x) * sy - (b1.y - a1.y) * sx) / d;
            double u = ((b1.x - a1.x) * ry - (b1.y - a1.y) * rx) / d;
            // t and u are fractions along each segment. A crossing counts only if both lie in
            // 0..1, with the end points included.
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return 0;
            point = new Vector2((float)(a1.x + t * rx), (float)(a1.y + t * ry));
            return 1;
        }

        /// <summary>
        /// 模型与贴图 AB 包文件的密钥（settings.json 的 Key3D）
        /// </summary>
        public string key_3D = ZFTools.GetSetting("Key3D");
    }
}
