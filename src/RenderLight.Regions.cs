/*
 * Nested data holders for RenderLight: Region groups a point list, the lights it contains and a
 * light it stands for, while RealProLight ties a light to a vector and count.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class RenderLight : MonoBehaviour
{
    //一个区域的点
    public class Region
    {
        //空间的四个点
        public List<Vector2> Dots = new List<Vector2>();
        //当前包含的光源
        public List<LightDto> lights = new List<LightDto>();
        //自已代表的光源
        public LightDto light = new LightDto();
    }
    /// <summary>
    /// Having no access modifier makes it private, so only RenderLight code can create or read it.
    /// </summary>
    class RealProLight
    {
        public LightDto lightdto;
        public Vector2 vec;
        public int rangeNum;
    }
}
