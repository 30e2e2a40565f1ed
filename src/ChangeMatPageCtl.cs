/*
 * Lists one page of a material library in a UI panel and applies the chosen material to the
 * selected part. Setting PageIndex clears the listed items, requests that page from PCController,
 * and MaterialsCallBack then builds one ChangeMatPrefab item per material under ParentTrans.
 * Thumbnails come from a local cache file when one exists; otherwise they are queued in
 * waitLoading and fetched one at a time by the LoadThumbnails coroutine, which also writes them to
 * the cache. SetPageState must run first to set the category, page size, type and search text, and
 * CloseResetPageCtl empties the queue and stops the recorded coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChangeMatPageCtl: MonoBehaviour {

    public GameObject ChangeMatPrefab;
    public Transform ParentTrans;
    public Image dragImage;
    public Button PreBtn;
    public Button NextBtn;
    public InputField pageIndexField;
    public Text PageCountText;

    [HideInInspector]
    public int PageCount;//总页数
    [HideInInspector]
    public int categoryID;//分类
    [HideInInspector]
    public int PageNum;//每页物体数量
    [HideInInspector]
    public int Type;//物品类型

    [HideInInspector]
    public string SearchChar;//查询字

    /// <summary>
    /// Pending thumbnail downloads, each with "url" (string), "image" (the item's Image) and "name"
    /// (material ID). CreateMaterials fills it, LoadThumbnails consumes it from index 0, and
    /// LoadMaterials and CloseResetPageCtl clear it.
    /// </summary>
    List<Dictionary<string, object>> waitLoading = new List<Dictionary<string, object>>();
    private int pageindex = 1;
    /// <summary>
    /// Each coroutine started by LoadMaterials or CreateMaterials is recorded so CloseResetPageCtl
    /// can stop it. Entries are removed only there.
    /// </summary>
    public List<IEnumerator> loadingCoroutine = new List<IEnumerator>();

    public GameObject BigShowObj;
    public Image bigshowImage;
    public Image bigshowLogoImage;
    public GameObject BigShowLoading;
    public Text bigshowName;
    public Text bigshowBrand;

    public int PageIndex {
        get { return pageindex; }
        // Any assignment, even of the current value, refreshes the buttons and reloads the page.
        // The value is not clamped here, so the buttons must stay disabled at the ends for the
        // Prev and Next handlers to keep it in range.
        set {
            pageindex = value;
            SetBtnState();

            LoadMaterials();
        }
    }

    /// <summary>
    /// Prev is disabled on page 1 and Next on the last page. With PageCount 1, both are disabled.
    /// </summary>
    public void SetBtnState() {
        if(pageindex == 1) {
            PreBtn.interactable = false;
        } else {
            PreBtn.interactable = true;
        }
        if(PageIndex == PageCount) {
            NextBtn.interactable = false;
        } else {
            NextBtn.interactable = true;
        }
    }

    public void Start() {
        PreBtn.onClick.AddListener(() => {
            PageIndex--;
        });
        NextBtn.onClick.AddListener(() => {
            PageIndex++;
        });

        pageIndexField.onEndEdit.AddListener((a) => {
            int tempIndex = 0;
            if(int.TryParse(pageIndexField.text, out tempIndex)) {
                // Clamps the typed page into 1..PageCount. With PageCount 5, "9" becomes 5, "0" or
                // "-3" becomes 1, and "3" stays 3. Text that does not parse leaves the page
                // unchanged.
                tempIndex = tempIndex >= 1 ? (tempIndex <= PageCount ? tempIndex : PageCount) : 1;
                PageIndex = tempIndex;
            }
        });
    }

    /// <summary>
    /// The fields must be set before PageIndex, because its setter starts the request with them.
    /// </summary>
    public void SetPageState(int id, int num, int type, string searchchar) {
        categoryID = id;
        PageNum = num;
        Type = type;
        SearchChar = searchchar;
        // PageCount is 1 until the server reports the real count, so the setter below disables
        // both buttons for now.
        PageCount = 1;
        PageIndex = 1;
    }

    //页码改变之后加载模型
    private void LoadMaterials(){
        // Old items are destroyed and the queue cleared even when the guard below fails, so a
        // hidden panel is left empty.
        DestroyTransPrefab();
        //清除等待加载的任务
        waitLoading.Clear();

        // Loads only while this object is active, its parent's PanelMoveXEvent exists and is open,
        // and the Design scene is current.
        if(this != null
           && this.gameObject != null
           && this.gameObject.activeSelf
          && this.gameObject.activeInHierarchy
          && this.transform.parent.GetComponent<PanelMoveXEvent>() != null
          && this.transform.parent.GetComponent<PanelMoveXEvent>().IsOpen
          && ZFTools.IsCurrentScene(MainScenceType.Design)) {
            // StartCoroutine runs up to the first yield, and waitLoading was just cleared, so this
            // run ends at once. The run started at the end of CreateMaterials does the downloads.
            var loading = LoadThumbnails();
            StartCoroutine(loading);
            loadingCoroutine.Add(loading);


            pageIndexField.text = PageIndex.ToString();

            // The reply arrives in MaterialsCallBack.
            PCController.pcController.personGetMaterials(categoryID, PageIndex, PageNum, Type, SearchChar, this.MaterialsCallBack);
        }


    }

    /// <summary>
    /// 删除所有子物体，一般用于不再被使用的子物体
    /// </summary>

    public void DestroyTransPrefab() {
        if(ParentTrans.childCount >= 1) {
            // Goes backwards because DestroyImmediate removes the child at once, which would shift
            // the indices of a forward loop.
            for(int i = ParentTrans.childCount - 1; i >= 0; i--) {
                DestroyImmediate(ParentTrans.GetChild(i).gameObject);
            }
        }

        // Runs after the items are destroyed, so the textures of their sprites can be released.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Given to each item as its setBigShow delegate to fill the large preview. With a URL the
    /// image is downloaded at 398x295; otherwise the passed sprite is shown.
    /// </summary>
    public void SetBigShow(string imageUrl, string ID, Sprite sprite, Sprite Logo, string name, string brand) {
        if(!string.IsNullOrEmpty(imageUrl)) {
            DownLoadUIManger.Instance.DownLoadTexture(imageUrl, bigshowImage, new Vector2(398, 295), ID, true, BigShowLoading, true);
        } else {
            bigshowImage.sprite = sprite;
        }


        if(Logo != null) {
            bigshowLogoImage.gameObject.SetActive(true);
            int width = Logo.texture.width;
            int height = Logo.texture.height;
            float MaxWidth = 168;
            float MaxHeight = 45;
            // Fits the logo inside 168x45 and keeps its aspect ratio. A 200x100 logo gives
            // 168/200*100 = 84 > 45, so it becomes 90x45. A 400x50 logo gives 21, so it becomes
            // 168x21.
            if(MaxWidth / width * height > MaxHeight) {
                bigshowLogoImage.GetComponent<RectTransform>().sizeDelta = new Vector2(MaxHeight / height * width, MaxHeight);

            } else {
                bigshowLogoImage.GetComponent<RectTransform>().sizeDelta = new Vector2(MaxWidth, MaxWidth / width * height);

            }

            bigshowLogoImage.sprite = Logo;


        } else {
            bigshowLogoImage.gameObject.SetActive(false);
            bigshowLogoImage.sprite = null;
        }

        bigshowName.text = name;
        bigshowBrand.text = brand;
    }

    //修改材质界面回调
    private void MaterialsCallBack(bool state, MaterialsReponseResultData data) {
        // Comparing this to null uses Unity's equality, which is also true for a destroyed
        // component, so a late reply after the panel is gone is ignored.
        if(this == null || this.gameObject == null || !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy) { return; }

        // Replies are acted on only while EditSculptureFurredCeiling is editing a mini model
        // material. Otherwise they are dropped without a message.
        if(data != null && EditSculptureFurredCeiling.Instance != null
                && EditSculptureFurredCeiling.Instance.isEditMiniModelMaterial) {
            if(state == true && data.IsOperationSuccess) {
                if(data.Result.Materials != null && data.Result.Materials.Count > 0) {
                    // Float division keeps the fraction before rounding up. RecordCount 45 with
                    // PageNum 20 gives 2.25, so PageCount is 3.
                    PageCount = Mathf.CeilToInt((float)data.Result.RecordCount / PageNum);
                    PageCountText.text = string.Format("/{0}", PageCount);
                    // Called again because PageCount changed after the PageIndex setter ran.
                    SetBtnState();
                    CreateMaterials(data.Result.Materials);
                } else {
                    CSencesController.Instance.fnNewAlertCommonToast3DToIOS("暂无材质", 0);
                }

            } else {

                CSencesController.Instance.fnNewAlertCommonToast3DToIOS(data.ErrorMessage, 0);
            }
        }
    }

    //创建预制体
    private void CreateMaterials(List<MaterialLibraryData> jsonData) {
        if(this == null || this.gameObject == null || !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy) { return; }

        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 11 ", false);

        // An empty list returns early, so no thumbnail coroutine is started.
        if(jsonData.Count > 0) {
            foreach(MaterialLibraryData matData in jsonData) {
                GameObject obj = GameObject.Instantiate(ChangeMatPrefab, ParentTrans);
                ChangeMatItem matitem = obj.GetComponent<ChangeMatItem>();

                matitem.setBigSHow = SetBigShow;
                matitem.DragImage = dragImage;
                matitem.BigShowObj = BigShowObj;
                //添加数据
                matitem.NameText.text = matData.Name;
                matitem.ID = matData.ID;
                // ImageUrl is set only when the big image URL differs. Otherwise the item keeps
                // its prefab default.
                if(matData.DisplayBigImageUrl != matData.DisplayImageUrl) {
                    matitem.ImageUrl = matData.DisplayBigImageUrl;
                }
                matitem.SpriteSet = matData.IsCustomerFavorite;

                //将材质修改为选中物体材质
                matitem.ClickBtn.onClick.AddListener(() => {
                    if(UIBaseManger.GetWindow<ChangeMatNodePanel>().CurSelectMat != null) {

                        ShareMethods.shareMethods.miniModelChangMaterial.changeMiniModelMaterial(matData, UIBaseManger.GetWindow<ChangeMatNodePanel>().CurSelectMat);
                        UIBaseManger.GetWindow<ChangeMatNodePanel>().ChangeMatRefresh(matData, matitem.Image.sprite.texture);
                        //收藏
                        PCController.pcController.personAddFavorite(ZFTools.GetCustomerID(), 7, matitem.ID, (state, data) => {
                            if(!state || !data.IsOperationSuccess) {
                                CSencesController.Instance.fnNewAlertCommonToast3DToIOS(data.ErrorMessage, 0);
                            }
                        });
                    } else {
                        CSencesController.Instance.fnNewAlertCommonToast3DToIOS("请先选择替换部分，或将材质拖拽至替换位置", 0);
                    }

                });

                ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 22 ", false);

                // Queue entry read back by LoadThumbnails under the same keys.
                Dictionary<string, object> dicStr = new Dictionary<string, object>();
                dicStr["url"] = matData.DisplayImageUrl;
                dicStr["image"] = matitem.Image;
                dicStr["name"] = matData.ID;

                bool isHasImage = false;
                string fileName = Path.GetFileName(matData.DisplayImageUrl);
                // The cache path is built from the material ID and the URL's file name.
                // LoadThumbnails saves under the same pair, taking ID from
                // dicStr["name"], so the two must stay in step or cached thumbnails are never
                // found.
                string cachePath = ShareMethods.materialsPath(matData.ID.ToString(), fileName);
                // A cached file means no download is queued for this item.
                if(DisplaySprite(cachePath) != null) {

                    matitem.Image.sprite = DisplaySprite(cachePath);
                    // Same 92x92 size that LoadThumbnails gives downloaded thumbnails.
                    matitem.Image.rectTransform.sizeDelta = new Vector2(92f, 92f);
                    isHasImage = true;
                }


                if(!isHasImage) {
                    waitLoading.Add(dicStr);
                }

                //设置logo图

                ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 33 ", false);

                string iconLogo_path = ZFTools.GetLogoPath(matData.CompanyID.ToString());
                if(!string.IsNullOrEmpty(iconLogo_path) && ZFTools.FileExists(iconLogo_path)) {
                    matitem.LogoImage.gameObject.SetActive(true);
                    matitem.LogoImage.sprite = ZFTools.DisplaySprite(iconLogo_path);
                    int width = matitem.LogoImage.sprite.texture.width;
                    int height = matitem.LogoImage.sprite.texture.height;
                    float MaxWidth = 55;
                    float MaxHeight = 15;
                    // Same fit as in SetBigShow, but inside 55x15. A 110x20 logo gives 55/110*20 =
                    // 10 ≤ 15, so it becomes 55x10.
                    if(MaxWidth / width * height > MaxHeight) {
                        matitem.LogoImage.GetComponent<RectTransform>().sizeDelta = new Vector2(MaxHeight / height * width, MaxHeight);

                    } else {
                        matitem.LogoImage.GetComponent<RectTransform>().sizeDelta = new Vector2(MaxWidth, MaxWidth / width * height);

                    }
                } else {
                    matitem.LogoImage.gameObject.SetActive(false);
                }
            }



        } else {
            return;
        }

        ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 44 ", false);
        // Same guard as LoadMaterials. This run drains the queue filled above.
        if(this != null
           && this.gameObject != null
           && this.gameObject.activeSelf
          && this.gameObject.activeInHierarchy
         && this.transform.parent.GetComponent<PanelMoveXEvent>() != null
         && this.transform.parent.GetComponent<PanelMoveXEvent>().IsOpen
         && ZFTools.IsCurrentScene(MainScenceType.Design)) {
            ShareMethods.shareMethods.AddLogStrMessage("CreateMaterials 55 ", false);
            var loading = LoadThumbnails();
            StartCoroutine(loading);
            loadingCoroutine.Add(loading);
        }
    }

    //修改材质界面异步加载图片
    private IEnumerator LoadThumbnails() {
        if(this == null || this.gameObject == null || !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy) { yield break; }

        if(!this.enabled) {
            yield break;
        }

        // A missing PanelMoveXEvent does not stop the loader here, whereas LoadMaterials and
        // CreateMaterials require one.
        PanelMoveXEvent panelPopup = this.transform.parent.GetComponent<PanelMoveXEvent>();
        if(panelPopup != null && panelPopup.IsOpen == false) {
            yield break;
        }

        // Works on the head of the queue, one download at a time. Each entry is removed after its
        // attempt whether or not it succeeded, so failed downloads are not retried.
        while(waitLoading.Count > 0) {
            Dictionary<string, object> dicStr = waitLoading[0];
            // A null value becomes an empty string, which sends the entry to the skip branch
            // below.
            string url = dicStr["url"] == null ? "" : dicStr["url"].ToString();
            Image image = dicStr["image"] as Image;

            string materialID = dicStr["name"] == null ? "" : dicStr["name"].ToString();

            if(!string.IsNullOrEmpty(url) && image != null && !string.IsNullOrEmpty(materialID)) {
                using(UnityWebRequest request = UnityWebRequestTexture.GetTexture(url)) {
                    yield return request.SendWebRequest();
                    if(request.result == UnityWebRequest.Result.Success) {
                        Texture2D t = DownloadHandlerTexture.GetContent(request);
                        if(t != null) {
                            string fileName = Path.GetFileName(url);
                            // Saves the raw downloaded bytes under the same ID and file-name pair
                            // that CreateMaterials looks up.
                            ShareMethods.CreateAssetsFile(ShareMethods.materialsPath(materialID, fileName), request.downloadHandler.data, request.downloadHandler.data.Length);

                            Sprite sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));

                            // The item may have been destroyed during the yield by a page change,
                            // which Unity's null check catches.
                            if(image != null) {
                                image.sprite = sp;
                                image.rectTransform.sizeDelta = new Vector2(92f, 92f);
                            }

                        }

                    }
                }

                // CloseResetPageCtl or a page change can clear the queue during the yield, so the
                // count is checked before RemoveAt.
                if(waitLoading.Count > 0) {
                    waitLoading.RemoveAt(0);
                }
                Resources.UnloadUnusedAssets();
            } else {
                // An entry with no URL, image or ID is dropped without a request.
                if(waitLoading.Count > 0) {
                    waitLoading.RemoveAt(0);
                }
            }
        }

    }

    //清除等待加载的任务并停止加载协程
    public void CloseResetPageCtl() {
        waitLoading.Clear();
        // Each coroutine is stopped by the IEnumerator instance it was started with.
        foreach(IEnumerator ienum in loadingCoroutine) {
            if(ienum != null) {
                StopCoroutine(ienum);
            }
        }
        loadingCoroutine.Clear();
    }

    //设置图片为显示图片
    private Sprite DisplaySprite(string url) {
        Sprite sp = null;
        Texture2D tt2d = ReadTexture(url);
        if(tt2d != null) {
            sp = Sprite.Create(tt2d, new Rect(0, 0, tt2d.width, tt2d.height), new Vector2(0.5f, 0.5f));
        } else {
            return null;
        }

        return sp;
    }

    /// <summary>
    /// 从本地文件读取贴图
    /// </summary>
    /// <param name="url"> url 完整的文件路径,包括后缀名 </param>
    private Texture2D ReadTexture(string url) {

        // A missing file yields null instead of an exception from FileStream.
        if(!File.Exists(url))
            return null;

        FileStream files = new FileStream(url, FileMode.Open);

        files.Seek(0, SeekOrigin.Begin);

        byte[] imgByte = new byte[files.Length];

        files.Read(imgByte, 0, imgByte.Length);

        files.Close();

        files.Dispose();

        // The 2x2 size is only a starting value; LoadImage resizes the texture to the decoded
        // image.
        Texture2D t2d = new Texture2D(2, 2);
        t2d.LoadImage(imgByte);     //将图片应用于贴图


        t2d.Apply();        //重新应用设置

        return t2d;
    }
}
