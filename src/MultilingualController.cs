/*
 * Returns display text for a key from a table read once from StreamingAssets. When the key has no
 * entry, the key itself is returned.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 多语言：键即简体中文文本；不是自身文本的键，其文本在 StreamingAssets/语言名.json 中（如 zh-hans.json）
/// </summary>
public static class MultilingualController
{
    private static Dictionary<string, string> table;

    /// <summary>
    /// 多语言图片：Resources/Multilingual/ 下的同名图片
    /// </summary>
    public static Sprite GetLocalizationSpriteByKey(string key)
    {
        return Resources.Load<Sprite>("Multilingual/" + key);
    }

    public static string GetLocalizationStringByKey(string key)
    {
        // The table is loaded on the first lookup, using the language current at that moment. A
        // later change of curLanguageStr does not reload it, and a missing file gives an empty
        // table.
        if (table == null)
        {
            string path = Path.Combine(Application.streamingAssetsPath, CSencesController.curLanguageStr + ".json");
            table = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }

    public static string getMultilingualByKey(string key)
    {
        return GetLocalizationStringByKey(key);
    }
}
