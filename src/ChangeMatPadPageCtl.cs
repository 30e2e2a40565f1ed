/*
 * Shows a paged list of material items that the user can scroll, click or drag, and loads more
 * pages as the content scrolls. SetPageState clears the old items, stores the filter values and
 * sets PageIndex to 1. The PageIndex setter calls LoadMaterials, which asks the server or, on an
 * offline iPad, reads the local library. CreateMaterials then builds one prefab item per record
 * and queues thumbnails that are not yet on disk in waitLoading. The LoadThumbnails coroutine
 * downloads the queue one image at a time and saves each image to disk. CloseResetPageCtl stops
 * those coroutines, empties the queue and destroys the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
/// <summary>
/// 换材质的分页列表
/// </summary>
public class ChangeMatPadPageCtl : MonoBehaviour
{
    // 当前页
    private int pageindex = 1;
    /// <summary>
    /// 换材质的Item对象预制体
    /// </summary>
    public GameObject ChangeMatPrefab;

    /// <summary>
    /// 材质Item的父对象
    /// </summary>
    public Transform ParentTrans;
    
    /// <summary>
    /// 滑动的父对象
    /// </summary>
    public Transform ContentTrans;

    /// <summary>
    /// Handed to every created item as its ScrollRect.
    /// </summary>
    public ScrollRect scroll;

    /// <summary>
    /// 拖拽对象
    /// </summary>
    public Image dragImage;

    /// <summary>
    /// 总页数
    /// </summary>
    [HideInInspector]
    public int PageCount;

    /// <summary>
    /// 分类ID
    /// </summary>
    [HideInInspector]
    public int categoryID;
    /// <summary>
    /// 页数
    /// </summary>
    [HideInInspector]
    public int PageNum;

    /// <summary>
    /// 类型
    /// </summary>
    [HideInInspector]
    public int Type;

    /// <summary>
    /// 搜索关键字
    /// </summary>
    [HideInInspector]
    public string SearchChar;
    /// <summary>
    /// 记录下载等待列表
    /// </summary>
    private readonly List<Dictionary<string, object>> waitLoading = new List<Dictionary<string, object>>();
    /// <summary>
    /// 加载的协程
    /// </summary>
    public List<IEnumerator> loadingCoroutine = new List<IEnumerator>();

    /// <summary>
    /// 滑动结束的状态判断
    /// </summary>
    public float SliderCurTime = 0;
    /// <summary>
    /// 滑动结束的状态判断
    /// </summary>
    public float SliderAllTime = 0.5F;
    /// <summary>
    /// 判断是否开始判断滑动结束的判断是否开始
    /// </summary>
    public bool isUpadateScroll = false;

    /// <summary>
    /// 前一个滑动的数据
    /// </summary>
    private float LastSliderValue;


    /// <summary>
    /// 页数改变重新请求数据
    /// </summary>
    public int PageIndex
    {
        get => pageindex;
        // Every assignment triggers a load, even when the value is unchanged, so the page number
        // alone drives paging.
        set
        {
            pageindex = value;
            LoadMaterials();
        }
    }

    /// <summary>
    /// Set to true by SetPageState and to false by scrolling and closing. On iPad, CreateMaterials
    /// sets it to false just before passing it to insertMaterialLibraryData, so that call always
    /// receives false.
    /// </summary>
    public bool isClear = false;
    /// <summary>
    /// 滑动刷新
    /// </summary>
    public void ScrollRefresh()
    {
        // While this flag is set, item clicks are ignored unless the drag image is showing; Update
        // clears it once scrolling has stopped.
        isUpadateScroll = true;

        // Each page adds 880 units to the threshold. On page 2 the content must pass y 880 before
        // page 3 is requested. On page 1 any upward scroll is enough, up to the PageCount reported
        // by the server.
        if (ContentTrans.localPosition.y > 880 * (pageindex - 1) &&
            pageindex < PageCount)
        {
            isClear = false;
            // Incrementing through the property, not the field, starts LoadMaterials for the new
            // page. New items are appended below the existing ones because isClear is false and
            // nothing is destroyed here.
            PageIndex++;
        }
    }

    /// <summary>
    /// 当滑动轴滑动结束没有触发时，主动触发
    /// </summary>
    private void Update()
    {
        // This turns the scroll flag off even when no end-of-scroll event arrives.
        if (isUpadateScroll)
        {
            // Exact comparison with the previous frame's y, so any movement restarts the timer.
            // With SliderAllTime at 0.5, the content must stay still for half a second before the
            // flag clears.
            if (LastSliderValue.Equals(ContentTrans.localPosition.y))
            {
                SliderCurTime += Time.deltaTime;
                if (SliderCurTime >= SliderAllTime)
                {
                    SliderCurTime = 0;
                    isUpadateScroll = false;
                }
            }
            else
            {
                SliderCurTime = 0;
                LastSliderValue = ContentTrans.localPosition.y;
            }
        }
    }
    
    /// <summary>
    /// 设置参数
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    /// <param name="type"></param>
    /// <param name="searchchar"></param>
    public void SetPageState(int id, int num, int type, string searchchar)
    {
        // Old items are destroyed first, so the new first page never mixes with the previous
        // filter's results.
        DestroyTransPrefab();
        gameObject.SetActive(true);
        categoryID = id;
        PageNum = num;
        Type = type;
        SearchChar = searchchar;
        // Reset to 1 so that ScrollRefresh cannot page forward until a server response supplies
        // the real count.
        PageCount = 1;
        isClear = true;
        // Goes through the property, so this assignment is what starts the first load.
        PageIndex = 1;
    }

    /// <summary>
    /// 加载材质的接口
    /// </summary>
    private void LoadMaterials()
    {
        // Online, the server answers asynchronously through MaterialsCallBack. Offline, only an
        // iPad reads local data, and it does so at once; offline on other devices nothing is
        // loaded.
        if (ZFTools.IsConnectInternet())
            MobileController.Instance.personGetMaterials(categoryID, PageIndex, PageNum, Type, SearchChar,
                MaterialsCallBack);
        else if (ShareMethods.curDeviceType == MyDeviceType.iPad)
        {
            // Uses the current page number and the same filters as the server request.
            var collectdata = CSencesController.Instance.getMaterialLibraryData(categoryID, PageIndex, PageNum, Type,
                SearchChar);
            CreateMaterials(collectdata);
        }
    }

    /// <summary>
    /// 删除预制体
    /// </summary>
    public void DestroyTransPrefab()
    {
        // Walks backwards because DestroyImmediate removes each child at once, which would shift
        // the indices of a forward loop.
        if (ParentTrans.childCount >= 1)
            for (int i = ParentTrans.childCount - 1; i >= 0; i--)
                DestroyImmediate(ParentTrans.GetChild(i).gameObject);
        // Runs after the items are gone so that their sprites and textures are no longer
        // referenced and can be released.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// 获取材质的回调
    /// </summary>
    /// <param name="state">true表示成功，false表示失败</param>
    /// <param name="data"></param>
    private void MaterialsCallBack(bool state, MaterialsReponseResultData data)
    {
        // The response can arrive after the panel has been destroyed or hidden; Unity's overloaded
        // == makes a destroyed component compare equal to null.
        if (this == null || gameObject == null || !gameObject.activeSelf)
        {
            return;
        }

        // Responses are also dropped unless the mini-model material editing mode is active.
        if (data is null || EditSculptureFurredCeiling.Instance is null ||
            !EditSculptureFurredCeiling.Instance.isEditMiniModelMaterial) return;

        if (state && data.IsOperationSuccess)
        {
            if (data.Result.Materials != null && data.Result.Materials.Count > 0)
            {
                // Rounded up. For example, RecordCount 45 with PageNum 20 gives 2.25, which
                // becomes 3 pages.
                PageCount = Mathf.CeilToInt((float)data.Result.RecordCount / PageNum);
                CreateMaterials(data.Result.Materials);
            }
            else
            {
                // An empty page shows a toast and leaves PageCount unchanged.
                CSencesController.Instance.fnNewAlertCommonToast3DToIOS("暂无材质");
            }
        }
        else
        {
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS(data.ErrorMessage);
        }
    }

    /// <summary>
    /// 创建材质对象
    /// </summary>
    /// <param name="jsonData"></param>
    private void CreateMaterials(List<MaterialLibraryData> jsonData)
    {
        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 111", false);
        // The offline path calls in directly, so the same liveness check is repeated here.
        if (this == null || gameObject == null || !gameObject.activeSelf)
        {
            return;
        }

        // An empty list returns before any item is created or any thumbnail load is started.
        if (jsonData.Count <= 0) return;
        List<MaterialLibraryData> listMaterialLibraryData = null;
        // On iPad, online results are first written into the local library. The current page is
        // then read back only to look up each item's download status.
        if (ShareMethods.curDeviceType == MyDeviceType.iPad)
        {
            isClear = false;
            if (ZFTools.IsConnectInternet())
            {
                CSencesController.Instance.insertMaterialLibraryData(jsonData, categoryID, Type, isClear);
            }

            listMaterialLibraryData = CSencesController.Instance.getMaterialLibraryData(categoryID, PageIndex, PageNum, Type, SearchChar);
        }

        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 222", false);
        // Null records, failed instantiations and prefabs without ChangeMatPadItem are skipped, so
        // the item count can be lower than the record count.
        foreach (var matData in jsonData)
        {
            if (matData is null)
            {
                continue;
            }

            GameObject go = Instantiate(ChangeMatPrefab, ParentTrans);
            if (go is null)
            {
                continue;
            }

            ChangeMatPadItem matitem = go.transform.GetComponent<ChangeMatPadItem>();
            if (matitem is null)
            {
                continue;
            }

            ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials for 111", false);
            matitem.DragImage = dragImage;
            matitem.ScrollRect = scroll;
            matitem.NameText.text = matData.Name;
            matitem.ID = matData.ID;
            if (ShareMethods.curDeviceType == MyDeviceType.iPad && listMaterialLibraryData != null &&
                listMaterialLibraryData.Count > 0)
            {
                // Local records are matched by ID; a DownloadStatus of 1 shows the item's
                // downloaded marker.
                MaterialLibraryData data_item = listMaterialLibraryData.Find(r => r.ID == matitem.ID);
                if (data_item != null && data_item.DownloadStatus == 1)
                {
                    matitem.DownLoadedObj.SetActive(true);
                }
            }

            #region 材质点击事件

            // Each listener captures this iteration's matData and matitem, so every button applies
            // its own material.
            matitem.ClickBtn.onClick.AddListener(() =>
            {
                // This stops a tap at the end of a scroll from changing the material; while a drag
                // is in progress the click is still allowed.
                if (isUpadateScroll && !dragImage.gameObject.activeSelf)
                {
                    return;
                }

                // A target part must already be selected in MiniMatNodePanel; otherwise the user
                // is told to select or drag.
                if (HouseUIManger.Instance.MiniMatNodePanel.CurSelectMat != null && matData != null)
                {
                    ShareMethods.shareMethods.miniModelChangMaterial.changeMiniModelMaterial(matData,
                        HouseUIManger.Instance.MiniMatNodePanel.CurSelectMat);
                    if (matitem != null)
                    {
                        if (matitem.Image != null && matitem.Image.sprite != null &&
                            matitem.Image.sprite.texture != null)
                        {
                            // The panel is refreshed only once the item has a thumbnail texture,
                            // so an item whose image is still downloading applies the material
                            // without refreshing the panel.
                            HouseUIManger.Instance.MiniMatNodePanel.ChangeMatRefresh(matData,
                                matitem.Image.sprite.texture);
                        }

                        // 添加到收藏
                        if (ZFTools.IsConnectInternet())
                        {
                            // The click is also recorded as a favorite when online; a failure only
                            // shows a toast and does not undo the material change.
                            MobileController.Instance.personAddFavorite(ZFTools.GetCustomerID(), 7, matitem.ID,
                                (success, result) =>
                                {
                                    if (!success || !result.IsOperationSuccess)
                                    {
                                        CSencesController.Instance.fnNewAlertCommonToast3DToIOS(result.ErrorMessage);
                                    }
                                });
                        }
                    }
                }
                else
                {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS("请先选择替换部分，或将材质拖拽至替换位置");
                }
            });

            #endregion

            #region 材质缩略图添加

            // Holds the keys that LoadThumbnails reads back: "name" carries the material ID, which
            // is later used to build the save path.
            var dic = new Dictionary<string, object>();
            dic["url"] = matData.DisplayImageUrl;
            dic["image"] = matitem.Image;
            dic["name"] = matData.ID;
            bool state = false;

            // 在创建的时候，先判断本地是否已经有缩略图，有的话就直接引用，
            // 本地没有，且是能下载状态下，然后才会去请求网络图片
            var filename = Path.GetFileName(matData.DisplayImageUrl);
            // This is the same path that LoadThumbnails writes to, so a thumbnail downloaded once
            // is found here on later loads.
            var fullpath = ShareMethods.materialsPath(matData.ID + "", filename);
            // DisplaySprite returns null when the file is missing, so a cached thumbnail is used
            // only if the file exists.
            if (fullpath != null && DisplaySprite(fullpath) != null)
            {
                if (matitem.Image != null)
                {
                    matitem.Image.sprite = DisplaySprite(fullpath);
                    // Thumbnails are shown at a fixed 126 x 126, whatever the source image size;
                    // LoadThumbnails uses the same size.
                    matitem.Image.rectTransform.sizeDelta = new Vector2(126, 126);
                }

                state = true;
            }

            // Items offline and without a cached file keep the prefab's default image and are
            // never queued.
            if (!state && ZFTools.IsConnectInternet())
            {
                waitLoading.Add(dic);
            }

            ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials for 222", false);

            // 根据公司的信息ID判断是否有logo图片
            var logopath = ZFTools.GetLogoPath(matData.CompanyID + "");
            if (matitem.LogoImage != null && matitem.LogoImage.gameObject != null)
            {
                if (!string.IsNullOrEmpty(logopath) && ZFTools.FileExists(logopath))
                {
                    matitem.LogoImage.gameObject.SetActive(true);
                    matitem.LogoImage.sprite = ZFTools.DisplaySprite(logopath);
                    if (matitem.LogoImage.sprite != null && matitem.LogoImage.sprite.texture != null)
                    {
                        var texturew = matitem.LogoImage.sprite.texture.width;
                        var textureh = matitem.LogoImage.sprite.texture.height;
                        var w = 55;
                        var h = 15;
                        if (matitem.LogoImage.GetComponent<RectTransform>() != null)
                        {
                            // Fits the logo inside a 55 x 15 box while keeping its aspect ratio. A
                            // 200 x 100 logo would be 27.5 high at width 55, so it is sized by
                            // height to 30 x 15. A 400 x 50 logo is 6.875 high at width 55, so it
                            // stays 55 x 6.875.
                            if ((float)w / texturew * textureh > h)
                            {
                                matitem.LogoImage.GetComponent<RectTransform>().sizeDelta = new Vector2((float)h / textureh * texturew, h);
                            }
                            else
                            {
                                matitem.LogoImage.GetComponent<RectTransform>().sizeDelta =
                                    new Vector2(w, (float)w / texturew * textureh);
                            }
                        }
                    }
                }
                else
                {
                    matitem.LogoImage.gameObject.SetActive(false);
                }
            }

            ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials for 333", false);

            #endregion
        }

        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 333", false);
        // This checks the PanelMoveXEvent on this object; LoadThumbnails later checks the one on
        // the parent. If the panel is closed, the queue stays filled until a later call starts the
        // loader.
        if (gameObject != null && gameObject.activeSelf)
            // 创建后 加载额外的图片
            if (transform.GetComponent<PanelMoveXEvent>() != null && transform.GetComponent<PanelMoveXEvent>().IsOpen)
            {
                IEnumerator coroutine = LoadThumbnails();
                StartCoroutine(coroutine);
                // Kept so that CloseResetPageCtl can stop the coroutine.
                loadingCoroutine.Add(coroutine);
            }

        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 444", false);
    }


    /// <summary>
    /// The guards run once, at the start. After that the loop keeps running until the queue is
    /// empty or the coroutine is stopped.
    /// </summary>
    IEnumerator LoadThumbnails()
    {
        if (this != null && gameObject != null && gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            if (!enabled)
            {
                yield break;
            }

            PanelMoveXEvent panel = transform.parent.GetComponent<PanelMoveXEvent>();
            if (panel != null && !panel.IsOpen)
            {
                yield break;
            }

            // Count is read again on every pass, so entries appended by later pages are also
            // picked up.
            while (waitLoading.Count > 0)
            {
                var data = waitLoading[0];
                var url = data["url"].ToString();
                var image = data["image"] as Image;
                var materialID = data["name"].ToString();
                using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
                {
                    // One request at a time; the next URL is fetched only after this one
                    // completes.
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        if (image != null)
                        {
                            Texture2D t2 = DownloadHandlerTexture.GetContent(request);
                            if (t2 != null)
                            {
                                // The raw downloaded bytes are saved to the path that
                                // CreateMaterials checks, so later loads use the disk copy.
                                var filename = Path.GetFileName(url);
                                ShareMethods.CreateAssetsFile(ShareMethods.materialsPath(materialID, filename),
                                    request.downloadHandler.data,
                                    request.downloadHandler.data.Length);
                                Sprite sp = Sprite.Create(t2, new Rect(0, 0, t2.width, t2.height),
                                    new Vector2(0.5f, 0.5f));
                                image.sprite = sp;
                                image.rectTransform.sizeDelta = new Vector2(126, 126);
                            }
                        }
                    }
                }

                // The entry is removed whether or not the download succeeded, so a failed
                // thumbnail is not retried. The Count check covers a queue that CloseResetPageCtl
                // cleared while the request was pending.
                if (waitLoading.Count > 0)
                {
                    waitLoading.RemoveAt(0);
                }

                // Runs once per image, after its request is disposed.
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// 关闭重置页数
    /// </summary>
    public void CloseResetPageCtl()
    {
        // The queue is emptied and the coroutines are stopped before the items are destroyed, so
        // no pending download writes to an image being removed.
        isClear = false; 
        // 停止所有延迟加载
        waitLoading.Clear();
        foreach (var coroutine in loadingCoroutine)
        {
            if (coroutine != null)
            {
                // Stops the coroutine instance that was started with this enumerator; stopping one
                // that has already finished has no effect.
                StopCoroutine(coroutine);
            }
        }

        loadingCoroutine.Clear();
        DestroyTransPrefab();
    }

    /// <summary>
    /// Builds a sprite that covers the whole texture with a centered pivot. It returns null only
    /// when ReadTexture finds no file.
    /// </summary>
    private Sprite DisplaySprite(string url)
    {
        Sprite sp = null;
        Texture2D t2 = ReadTexture(url);
        if (t2 != null)
        {
            sp = Sprite.Create(t2, new Rect(0, 0, t2.width, t2.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            return null;
        }

        return sp;
    }

    /// <summary>
    /// 转换为texture
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private Texture2D ReadTexture(string url)
    {
        // A missing file yields null, which CreateMaterials treats as no cached thumbnail.
        if (!File.Exists(url))
        {
            return null;
        }

        FileStream fileStream = new FileStream(url, FileMode.Open);
        fileStream.Seek(0, SeekOrigin.Begin);
        // The whole file is read into memory in one buffer.
        var bytes = new byte[fileStream.Length];
        fileStream.Read(bytes, 0, bytes.Length);
        fileStream.Close();
        fileStream.Dispose();
        // The 2 x 2 size is only an initial size, because LoadImage resizes the texture to the
        // decoded image. Its result is not checked, so any existing file yields a non-null
        // texture.
        Texture2D t2 = new Texture2D(2, 2);
        t2.LoadImage(bytes);
        t2.Apply();
        return t2;
    }
}
