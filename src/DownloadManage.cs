/*
 * A singleton component that fetches product model bundles and textures through DiliDownload.
 * Every public request goes through download. That method completes at once for a URL already held
 * in ShareMethods' loaded dictionaries, and merges simultaneous requests for the same URL into one
 * multicast callback. Otherwise it reads the local cache path when that file has the expected
 * size, and uses the server URL when it does not. Model requests also take the product off
 * TotalProduct when they end, and LateUpdate closes the cancellable loading panel once that list
 * is empty.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 产品模型与贴图的下载：本地缓存（大小与 ResourceSize 相符）直接读取，否则由 DiliDownload 下载
/// </summary>
public class DownloadManage : MonoBehaviour
{
    public static DownloadManage downloadManage;

    public delegate void downLoadProductDtoAssetCallback(Products proDto, RoomProductDto roomProDto, bool isError, string waitingGUID);
    public delegate void downloadTextureAssetCallback(Texture2D tex, GameObject obj, Products proDto, string downloadURL);

    /// <summary>
    /// 3D 中要加载的产品
    /// </summary>
    public List<string> TotalProduct = new List<string>();

    /// <summary>
    /// 从服务器下载的文件数
    /// </summary>
    public int downloadCount = 0;

    /// <summary>
    /// 下载计时
    /// </summary>
    public string downloadTimerStr = "";

    DiliDownload diliDownload;

    /// <summary>
    /// 正在下载的文件与其结束时的回调：同一文件同时只下载一次，后来的请求等它结束
    /// </summary>
    readonly Dictionary<string, System.Action<bool>> downloading = new Dictionary<string, System.Action<bool>>();

    private void Awake()
    {
        // Other code reaches this component through the static field, so Awake must run before any
        // request is made.
        downloadManage = this;
        diliDownload = gameObject.AddComponent<DiliDownload>();
    }

    public void addDownloadTimerStr(string str)
    {
        downloadTimerStr = downloadTimerStr + str + "\r\n";
    }

    /// <summary>
    /// 下载产品的模型（AB 包），完成后回调；产品没有这个模型时下载失败
    /// </summary>
    public void downLoadProductDtoAsset(Products proDto, int modelIndex, downLoadProductDtoAssetCallback callback, RoomProductDto roomProDto, string waitingGUID)
    {
        // A missing model list or an out-of-range index reports an error at once, and the product
        // still counts as finished.
        if (proDto.ModelList == null || modelIndex >= proDto.ModelList.Count)
        {
            callback(proDto, roomProDto, true, waitingGUID);
            productLoadEnd(proDto, waitingGUID);
            return;
        }
        ProductModels model = proDto.ModelList[modelIndex];
        download(model.U3DFileUrl, "1", model.U3DFileSize, "downLoadProductDtoAsset", proDto, isSuccess =>
        {
            callback(proDto, roomProDto, !isSuccess, waitingGUID);
            productLoadEnd(proDto, waitingGUID);
        });
    }

    /// <summary>
    /// 3D 中要加载的产品（GUID 或产品 ID）下载结束：移出 TotalProduct
    /// </summary>
    void productLoadEnd(Products proDto, string waitingGUID)
    {
        // Only the part before the first '_' is removed: "X_3D" removes "X" and null removes "".
        // Remove does nothing for absent items, so either the GUID or the product ID may have been
        // queued.
        TotalProduct.Remove((waitingGUID ?? "").Split('_')[0]);
        TotalProduct.Remove(proDto.ID);
    }

    /// <summary>
    /// 进入 3D 的可取消加载面板：要加载的产品都结束时关闭
    /// </summary>
    private void LateUpdate()
    {
        // fnSetLoading("0") is called every frame while these conditions hold, until the panel
        // becomes inactive.
        if (TotalProduct.Count == 0 && LoadingPanel.loadingPanel.cancelType == LoadingCancelType.ShowCancle && LoadingPanel.loadingPanel.gameObject.activeSelf)
            CUserInterface.fnSetLoading("0");
    }

    /// <summary>
    /// 下载贴图（产品顶视图等），完成后以贴图回调（失败为 null）
    /// </summary>
    public void downloadTextureAsset(string url, int arg1, object arg2, int arg3, object arg4, int arg5, downloadTextureAssetCallback callback, GameObject obj, Products proDto)
    {
        // The expected size comes from the model whose PlanformUrl equals the URL; it is 0 when
        // there is no product or no match, so only a zero-length cached file then counts as
        // cached.
        ProductModels model = proDto == null ? null : proDto.ModelList.Find(m => m.PlanformUrl == url);
        download(url, "2", model == null ? 0 : model.PlanformSize, "downloadTestureAsset2", proDto, isSuccess =>
            callback(isSuccess ? ShareMethods.searchDownLoadTexture(url) : null, obj, proDto, url));
    }

    /// <summary>
    /// 下载硅藻泥产品的图案（子贴图）图片，完成后以贴图回调（失败为 null）
    /// </summary>
    public void downloadGuiZaoNiSubTex(string url, Products proDto, RoomProductSubTexture subTex, System.Action<Texture2D> callback)
    {
        // The extra userInfo entries, localURLStr and SubTex, are merged into the base info sent
        // to DiliDownload.
        download(url, "2", 0, "DownloadGuiZaoNiSuCai", proDto, isSuccess => callback(isSuccess ? ShareMethods.searchDownLoadTexture(url) : null),
            new Dictionary<string, object> { { "localURLStr", ShareMethods.ReturnChoosePath(url, proDto.ID) }, { "SubTex", subTex } });
    }

    /// <summary>
    /// 已加载的直接完成；正在下载的等它结束；本地缓存文件大小相符时读缓存，否则从服务器下载；userInfo 为此类下载另带的信息
    /// </summary>
    void download(string url, string urlType, int resourceSize, string functionType, Products proDto, System.Action<bool> end, Dictionary<string, object> userInfo = null)
    {
        if (ShareMethods.shareMethods.textureAssetDic.ContainsKey(url) || ShareMethods.shareMethods.loaderObjectDic.ContainsKey(url))
        {
            // end runs synchronously here, before download returns.
            end(true);
            return;
        }
        if (downloading.ContainsKey(url))
        {
            // += combines the delegates, so every waiting caller gets the same result exactly
            // once.
            downloading[url] += end;
            return;
        }
        downloading[url] = end;
        string localURL = ShareMethods.ReturnChoosePath(url, proDto == null ? "" : proDto.ID);
        // The cache is used only when the file length equals resourceSize exactly.
        bool isCached = File.Exists(localURL) && new FileInfo(localURL).Length == resourceSize;
        if (!isCached)
            downloadCount++;
        Dictionary<string, object> info = new Dictionary<string, object> { { "UrlStr", url }, { "FunctionType", functionType }, { "ResourceSize", resourceSize }, { "UrlType", urlType }, { "ProDto", proDto } };
        if (userInfo != null)
            foreach (KeyValuePair<string, object> pair in userInfo)
                info[pair.Key] = pair.Value;
        Dictionary<string, object> downloadDic = new Dictionary<string, object>
        {
            { "URLStr", isCached ? localURL : url },
            { "UserInfo", info },
        };
        StartCoroutine(diliDownload.downloadByDownloadDic(downloadDic, (dic, isSuccess) =>
        {
            // The entry is taken and removed before the callbacks run, so a callback that asks for
            // the same URL again starts a fresh request instead of joining the finished one.
            System.Action<bool> ends = downloading[url];
            downloading.Remove(url);
            ends(isSuccess);
        }));
    }

    /// <summary>
    /// 删除占位框时移出下载队列（下载不排队，无须移出）
    /// </summary>
    public void deleteLoadingBoxRemoveLoadList(string gUID)
    {
    }
}
