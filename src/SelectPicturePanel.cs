/*
 * Singleton created on first access with its own Canvas, kept across scene loads. It writes
 * textures to JPG files, and it wires its Open button to load a typed image path into a texture
 * that is passed to a callback.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 保存图片到本机（图片文件夹）
/// </summary>
public class SelectPicturePanel : MonoBehaviour
{
    private static SelectPicturePanel instance;

    public static SelectPicturePanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("SelectPicturePanel");
                DontDestroyOnLoad(holder);
                holder.AddComponent<Canvas>();
                holder.AddComponent<GraphicRaycaster>();
                instance = holder.AddComponent<SelectPicturePanel>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 把图片存为 JPG，返回保存的路径
    /// </summary>
    public string SavePicture(Texture2D texture)
    {
        // Falls back to a Pictures folder under persistentDataPath when the platform reports no
        // pictures folder.
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        if (string.IsNullOrEmpty(folder))
            folder = Path.Combine(Application.persistentDataPath, "Pictures");
        // The name carries a timestamp to the millisecond, so saves made in different milliseconds
        // do not overwrite each other. Quality 100 is the highest JPG setting.
        string path = Path.Combine(folder, "HomeDesign_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg");
        ZFTools.FileWrite(path, texture.EncodeToJPG(100));
        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("图片已保存") + ": " + path);
        return path;
    }

    /// <summary>
    /// 打开文件对话框选一张本机图片：文件名框里填路径，点“打开”后回调（图片、路径、true）
    /// </summary>
    public InputField FileNameInput;
    public Button OpenBtn;

    public void OpenDialogBack(Action<Texture2D, string, bool> callBack)
    {
        // Listeners are cleared first, so only the latest callback fires however often this method
        // is called.
        OpenBtn.onClick.RemoveAllListeners();
        OpenBtn.onClick.AddListener(() =>
        {
            Texture2D texture = new Texture2D(2, 2);
            // LoadImage resizes the 2 x 2 starting texture to the image's own size. A missing path
            // makes ReadAllBytes throw before the callback runs, and the callback always receives
            // true.
            texture.LoadImage(File.ReadAllBytes(FileNameInput.text));
            callBack(texture, FileNameInput.text, true);
        });
    }
}
