/*
 * Shows a saved layout solution's name and preview images, lets the user pick a main image, and on
 * save downloads the solution JSON, writes it to a local file, applies the edited name and
 * main-photo choice, and passes it to PCController. Open reads Result, so Result must be assigned
 * before Open is called, and Close sets it back to null. Image nodes are pooled and reused across
 * openings, and each download coroutine is stored so Close can stop it. Close also destroys the
 * loaded textures and sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SaveWithSolutionPanel : UIView
{
    public Button CloseBtn;
    public Button SaveBtn;
    public InputField NameField;
    public Transform content;
    public GameObject imagePrefab;
    public Sprite PicLoad;

    /// <summary>
    /// GUID of the chosen main image: set in Open from the image flagged IsMainImage, changed by
    /// clicks, applied in saveHouse only when not empty, and reset in Close.
    /// </summary>
    private string mainImageGUID = string.Empty;

    /// <summary>
    /// Holds each LoadSprite iterator started by Open, so Close can stop and dispose that same
    /// instance.
    /// </summary>
    public List<IEnumerator> Coroutines = new List<IEnumerator>();
    /// <summary>
    /// Textures and sprites created by LoadSprite, destroyed by ClearPoolImage.
    /// </summary>
    private List<UnityEngine.Object> loadedImages = new List<UnityEngine.Object>();
    public GetHouseLayoutSolutionDetailReponseData Result { get; set; }

    public override void Init()
    {
        CloseBtn.onClick.AddListener(() =>
        {
            // When either flag is set and saveStatus is 0, both flags are cleared and the app
            // switches to scene 0 before the panel closes.
            if (PCController.isDesignBtnClick || PCController.isNewBuildBtnClick)
            {
                if (PCController.saveStatus == 0)
                {
                    PCController.isNewBuildBtnClick = false;
                    PCController.isDesignBtnClick = false;
                    SceneSwitchEventHandler.CallSwitchScenes(0, false); // 场景切换 
                }
            }
            Close();
        });

        SaveBtn.onClick.AddListener(SaveClickHandle);
        // Builds four nodes up front; Open adds more only when a solution has more than four
        // images.
        CreateImage(4);
    }

    public override void Open()
    {
        base.Open();

        // Uses a generated default name when the solution has none.
        if (string.IsNullOrEmpty(Result.Name))
        {
            NameField.text = ShareMethods.GetHouseLayoutSolutionDefName();
        }
        else
        {
            NameField.text = Result.Name;
        }

        // CreateImage grows the pool to the image count and hides every node, so only the first
        // Count nodes are shown again below. It returns false without a prefab, and then no images
        // appear.
        if (CreateImage(Result.Images.Count))
        {
            for (int i = 0; i < Result.Images.Count; i++)
            {
                _imagePool[i].item.SetActive(true);
                _imagePool[i].TypeText.text = ZFTools.ReturnImageType(Result.Images[i].Type);
                if (Result.Images[i].IsMainImage)
                {
                    // If several images are flagged as main, the last one sets mainImageGUID, but
                    // every flagged node shows its mask.
                    mainImageGUID = Result.Images[i].GUID;
                    _imagePool[i].mask.SetActive(true);
                }
                else
                {
                    _imagePool[i].mask.SetActive(false);
                }
                _imagePool[i].guid = Result.Images[i].GUID;

                Coroutines.Add(LoadSprite(Result.Images[i].SmallImageURL, _imagePool[i].image));
                StartCoroutine(Coroutines[Coroutines.Count - 1]);

                // The click handler finds the node through the GameObject name, which CreateImage
                // sets to the pool index.
                EventTriggerListener.Get(_imagePool[i].item).onClick = ClickCallBack;
            }
        }
    }

    void ClickCallBack(GameObject go)
    {
        int index;
        // Clicks on objects whose name is not an integer are ignored.
        if(int.TryParse(go.name, out index))
        {
            mainImageGUID = _imagePool[index].guid;
            foreach (MainImageNode node in _imagePool)
            {
                if (node.guid == mainImageGUID)
                {
                    node.mask.SetActive(true);
                }
                else
                {
                    node.mask.SetActive(false);
                }
            }
        }
    }

    #region Image
    public class MainImageNode
    {
        public GameObject item;
        public string guid;
        public Image image;
        public GameObject mask;
        public Text TypeText;
    }

    /// <summary>
    /// Returns false only when there is no prefab. The pool never shrinks: with 4 nodes and count
    /// 6, it creates nodes named "4" and "5".
    /// </summary>
    private bool CreateImage(int count)
    {
        if (imagePrefab == null)
        {
            return false;
        }
        if (_imagePool == null)
        {
            _imagePool = new List<MainImageNode>();
        }
        for (int i = _imagePool.Count; i < count; i++)
        {
            GameObject g = Instantiate(imagePrefab);
            g.name = i.ToString();
            g.transform.SetParent(content);
            g.transform.localEulerAngles = Vector3.zero;
            g.transform.localScale = Vector3.one;
            MainImageNode node = new MainImageNode();
            node.item = g;
            // The prefab needs a "BGMask" child whose first child holds the Image, and a "select"
            // child that serves as the selection mask.
            node.image = g.transform.Find("BGMask").GetChild(0).GetComponent<Image>();
            node.mask = g.transform.Find("select").transform.gameObject;
            node.TypeText = g.transform.Find("BGMask").GetComponentInChildren<Text>();
            _imagePool.Add(node);
        }
        for (int i = 0; i < _imagePool.Count; i++)
        {
            _imagePool[i].item.SetActive(false);
        }
        return true;
    }

    private IEnumerator LoadSprite(string url, Image image)
    {
        // An empty URL, a missing image, a failed request or a null texture leaves the node's
        // current sprite in place.
        if (!string.IsNullOrEmpty(url))
        {
            if (image == null)
            {
                yield break;
            }
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    if (texture != null)
                    {
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        image.sprite = sprite;
                        loadedImages.Add(texture);
                        loadedImages.Add(sprite);

                        Vector2 box = new Vector2(243, 154);//设置大小
                        Vector2 size;

                        // The side that is wider than the box's ratio is scaled to the box and the
                        // other side keeps the ratio. For example, 800x400 gives 243x121.5, 800x600
                        // gives 205.3x154 and 300x600 gives 77x154.
                        if (texture.width * box.y > texture.height * box.x)
                        {
                            size = new Vector2(box.x, box.x / texture.width * texture.height);
                        }
                        else
                        {
                            size = new Vector2(box.y / texture.height * texture.width, box.y);
                        }
                        image.rectTransform.sizeDelta = size;
                        yield break;
                    }
                }
            }
        }
    }
    #endregion

    List<MainImageNode> _imagePool;

    private void SaveClickHandle()
    {
        StartCoroutine(saveHouse());
    }

    private IEnumerator saveHouse()
    {
        LoadingPanel.loadingPanel.openLoading();
        WWW www = new WWW(Result.JsonUrl);
        yield return www;
        // The download counts as successful only when it is done and reports no error.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            string jsonString = www.text;

            HouseLayoutSolutionDto data = JsonConvert.DeserializeObject<HouseLayoutSolutionDto>(jsonString);
            string path = ShareMethods.ReturnChoosePath(data.gUID + ".txt");//设置保存路径
            // Android and iOS use the panorama path instead of the default one.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = ShareMethods.ReturnPanoramaChoosePath(data.gUID + ".txt");//设置保存路径
            }
            // The raw downloaded JSON is written before the name and main photo are changed, so
            // the local file keeps the server's version.
            ShareMethods.CreateU3dLogFile(path, jsonString);
            //保存本地路径
            List<string> paths = new List<string>();
            paths.Add(path);
            data.name = NameField.text;
            // When no main image was chosen, the isMainPhoto flags stay as they were downloaded.
            if (!string.IsNullOrEmpty(mainImageGUID))
            {
                for (int i = 0; i < data.solutionTextures.Count; i++)
                {
                    if (data.solutionTextures[i].gUID == mainImageGUID)
                    {
                        data.solutionTextures[i].isMainPhoto = true;
                    }
                    else
                    {
                        data.solutionTextures[i].isMainPhoto = false;
                    }
                }
            }
            ClientsResponseData loginUser = new ClientsResponseData();
            // The user object is built from Result's SolutionUserGUID, with ID fixed at 1.
            loginUser.GUID = Result.SolutionUserGUID;
            loginUser.ID = 1;
            PCController.pcController.saveHouseLayoutSolution(data, loginUser, paths);
        }
        else
        {
            //网络连接失败
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("数据获取失败,请重试"));
            // On failure the panel closes after the alert.
            Close();
        }
    }

    public override void Close()
    {
        foreach(var item in Coroutines)
        {
            StopCoroutine(item);
            // A stopped iterator is disposed, so its request's using block disposes the request.
            (item as IDisposable)?.Dispose();
        }
        Coroutines.Clear();
        // Resets every node's sprite to the PicLoad placeholder, so a later Open does not show
        // stale previews.
        ClearPoolImage();
        mainImageGUID = string.Empty;

        // Clearing Result means the next Open needs a new Result.
        Result = null;
        this.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
    }

    public void ClearPoolImage()
    {
        foreach(MainImageNode node in _imagePool)
        {
            node.image.sprite = PicLoad;
        }
        // The downloaded previews and their sprites are no longer shown.
        foreach (var loaded in loadedImages)
        {
            Destroy(loaded);
        }
        loadedImages.Clear();
    }
}
