/*
 * Drives a cascading province-then-city picker from the nested dictionary held by
 * RoomStyleAndType.Instance. Init subscribes the callbacks and fills the province selector.
 * Choosing a province stores its name and refills the city selector with that province's keys, and
 * choosing a city stores its name. LocalPos joins the stored names as "province-city".
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class OptionSelector : MonoBehaviour
{
    public ProvicialSelector provice;//省名
    public ProvicialSelector city;//市名
    public ProvicialSelector country;//县名

    /// <summary>
    /// 省名
    /// </summary>
    string ProvinceName { get; set; }
    /// <summary>
    /// 市名
    /// </summary>
    string CityName { get; set; }
    /// <summary>
    /// 县名
    /// </summary>
    string CountryName { get; set; }
    /// <summary>
    /// 存储的信息
    /// </summary>
    Dictionary<string, Dictionary<string, List<string>>> dic { get { return RoomStyleAndType.Instance.proviceDic; } }

    void Start()
    {

    }

    /// <summary>
    /// Call once: each call subscribes the handlers again, so repeated calls make each selection
    /// fire its handler several times; BackPos only reloads the province list.
    /// </summary>
    public void Init()
    {
        //添加显示的方法
        provice.CallBack += ProvinceCallBack;
        city.CallBack += CityCallBack;

        provice.Init(RefreshProvince);
    }

    public void BackPos()
    {
        provice.Init(RefreshProvince);
    }

    public void SetSelectPos(string localPos)
    {
        // Expects "province-city"; with fewer than two parts nothing is selected, and parts after
        // the second are ignored.
        string[] LocalArray = localPos.Split('-');
        if (LocalArray.Length <= 1)
        {
            return;
        }
        string sheng = LocalArray[0];
        // If the marker character appears anywhere in the part, the last character is removed, so
        // "A省" becomes "A"; this assumes the marker is at the end.
        if (sheng.Contains("市") || sheng.Contains("省"))
        {
            sheng = sheng.Remove(sheng.Length - 1);
        }
        string shi = LocalArray[1];
        if (shi.Contains("市"))
        {
            shi = shi.Remove(shi.Length - 1);
        }
        provice.SetCurrentPos(sheng);
        city.SetCurrentPos(shi);
    }

    /// <summary>
    /// 返回选择地区
    /// </summary>
    public string LocalPos { get { return string.Format("{0}-{1}", ProvinceName, CityName); } }

    /// <summary>
    /// 省下载的回调
    /// </summary>
    void ProvinceCallBack(string name)
    {
        //下载省的名称
        ProvinceName = name;
        //市刷新
        city.Init(RefreshCity(ProvinceName));
    }
    /// <summary>
    /// 市下载的回调
    /// </summary>
    void CityCallBack(string name)
    {
        //市的名称
        CityName = name;
    }
    /// <summary>
    /// 县下载的回调
    /// </summary>
    void CountryCallBack(string name)
    {
        CountryName = name;
    }

    /// <summary>
    /// 省的刷新的数据集
    /// </summary>
    List<string> RefreshProvince
    {
        get
        {
            List<string> list = new List<string>();
            foreach (var item in dic.Keys)
            {
                list.Add(item);
            }
            return list;
        }
    }

    /// <summary>
    /// 市的刷新的数据集
    /// </summary>
    List<string> RefreshCity(string key)
    {
        List<string> list = new List<string>();
        // Throws KeyNotFoundException when key is not a province in the dictionary.
        foreach (var item in dic[key])
        {
            list.Add(item.Key);
        }
        return list;
    }

    /// <summary>
    /// 县的刷新的数据集
    /// </summary>
    List<string> RefreshCountry(string provice, string city)
    {
        return dic[provice][city];
    }

    /// <summary>
    /// Unsubscribes the handlers added in Init so the selectors no longer call into a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        provice.CallBack -= ProvinceCallBack;
        city.CallBack -= CityCallBack;
        country.CallBack -= CountryCallBack;
    }
}
