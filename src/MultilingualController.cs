using UnityEngine;

/// <summary>
/// 多语言：键即简体中文文本，未配置其他语言时返回键本身
/// </summary>
public static class MultilingualController
{
    /// <summary>
    /// 多语言图片：Resources/Multilingual/ 下的同名图片
    /// </summary>
    public static Sprite GetLocalizationSpriteByKey(string key)
    {
        return Resources.Load<Sprite>("Multilingual/" + key);
    }

    public static string GetLocalizationStringByKey(string key)
    {
        return key;
    }

    public static string getMultilingualByKey(string key)
    {
        return key;
    }
}
