/*
 * Two Unity UI panels for showing products. ProductShow3DPanel opens a 3D viewer for one product
 * and shows its title. It requests that product's details by id, saves the result to the local
 * database and starts downloading the first model's file. Close stops both coroutines, resets the
 * camera, hides the images and plays the close animation. ProductsPanel switches between a
 * single-item panel and a hot-selling panel with two toggles, animated with DOTween slides, scales
 * and fades. reloadUI decides whether the hot-selling choice is offered at all.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using UnityEngine.EventSystems;
using Newtonsoft.Json;


using UnityEngine.Networking;





public class ProductShow3DPanel : UIView
{
    public Transform TargetTransform;
    public Button CancelBtn;
    public Text TitleText;
    public GameObject LoadingImage;
    public GameObject CameraImage;

    public SingleProductDownload download;
    public SingleProductCamCtl CamCtl;
    public Camera productCamera;

    private Coroutine GetProductDetailCoroutine;
    private Coroutine downloadCoroutine;

    public override void Init()
    {
        // Viewport rect is normalized, so the product camera renders into the left 70% of the
        // screen width at full height.
        productCamera.rect = new Rect(0, 0, .7f, 1);
        CancelBtn.onClick.AddListener(() => {
            Close();
        });
    }

    /// <summary>
    /// 打开查看产品上下屏滑动打开的3D
    /// </summary>
    public void OpenShow3D( string title,string BrandName, int id)
    {
        Debug.Log("OpenShow3D title = "+title + " brandName = "+BrandName);
        TitleText.text = "";
        if (!string.IsNullOrEmpty(title))
        {
            if (!string.IsNullOrEmpty(BrandName))
            {
                TitleText.text = string.Format("[{0}]", BrandName);
            }
            TitleText.text += title;
        }
        Open();
        CamCtl.gameObject.SetActive(true);
        // LoadingImage shows at once, while CameraImage appears only after the 0.35 second wait in
        // waitOpen.
        StartCoroutine(waitOpen());
        LoadingImage.SetActive(true);
        //从网路加载这个产品
        List<string> Ids = new List<string>();
        Ids.Add(id.ToString());
        // The handle is kept so Close can stop the request; DetailsCallBack runs when the request
        // finishes.
        GetProductDetailCoroutine = PCController.pcController.GetProductDetailController(Ids, false, DetailsCallBack);
    }
    private IEnumerator waitOpen() {
        yield return new WaitForSeconds(0.35f);
        CameraImage.SetActive(true);
    }

    private void DetailsCallBack(bool isSuccess, GetProductDetailsResponseData data) {
        // Unity's overloaded null check makes a destroyed panel compare equal to null, so a
        // response that arrives after the panel was destroyed or closed is ignored.
        if (this != null && gameObject!=null && gameObject.activeSelf) {
            if (isSuccess) {
                if (data != null) {
                    if (data.Result != null) {
                        if (data.Result.Products != null) {
                            // Nothing loads unless exactly one product comes back and it has at
                            // least one model; only models[0] is used, and the product is saved to
                            // the database before any download.
                            if (data.Result.Products.Count == 1) {
                                //载入该产品
                                List<ServiceResponseProductModelData> models = data.Result.Products[0].Models;
                                if (models != null) {
                                    if (models.Count > 0) {
                                        PCDatabase.pcDatabase.insertProductByServiceResponseDatas(data.Result.Products, false);
                                        // With an empty URL nothing is downloaded and LoadingImage
                                        // stays visible until Close.
                                        if (!string.IsNullOrEmpty(models[0].U3DFileUrl)) {
                                            //需要下载
                                            downloadCoroutine = StartCoroutine(download._download_unityWebRequest(models[0].U3DFileUrl, 30, data.Result.Products[0].ID, null));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public override void Close()
    {
        //框架会调用一次、自己也有调用一次,destory后，需要防止再次调用，所以需要判断gameOject为空
        if (this != null && gameObject != null && gameObject.activeSelf) {
            if (download != null)
            {
                download.Close();
            }
            if (GetProductDetailCoroutine != null) {
                StopCoroutine(GetProductDetailCoroutine);
                GetProductDetailCoroutine = null;
            }
            if (downloadCoroutine != null)
            {
                StopCoroutine(downloadCoroutine);
                downloadCoroutine = null;
            }
            // The coroutine runs on this panel rather than on CamCtl, so deactivating CamCtl's
            // object just below does not stop it.
            StartCoroutine(CamCtl.CamMoveInitPos());
            LoadingImage.SetActive(false);
            CameraImage.SetActive(false);
            CamCtl.gameObject.SetActive(false);
            transform.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
           
        }
        // This runs outside the guard, so every Close call unloads unused assets and forces a
        // garbage collection, including repeated calls.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}

public class ProductsPanel : UIView
{

    public GameObject SingleItemPanel;
    public GameObject HotSellingPanel;

    public Toggle SingleItemTog;
    public Toggle HotSellingTog;

    public Image SingleItemTogImg;
    public Image HotSellingTogImg;

    public Text SingleItemTogText;
    public Text HotSellingTogText;

    public Color selectColor;
    public Color unselectColor;

    public override void Init()
    {
        base.Init();
        // Each listener reads its own toggle's isOn, colours that toggle's image and text, and
        // slides its own panel in or out.
        SingleItemTog.onValueChanged.AddListener((isOn) =>
        {
            SingleItemTogImg.color = SingleItemTog.isOn ? selectColor : unselectColor;
            SingleItemTogText.color = SingleItemTog.isOn ? selectColor : unselectColor;
            if (SingleItemTog.isOn)
            {
                HomeAnimOpen(SingleItemPanel);
            }
            else
            {
                HomeAnimClose(SingleItemPanel);
            }

        });
        HotSellingTog.onValueChanged.AddListener((isOn) =>
        {
            HotSellingTogImg.color = HotSellingTog.isOn ? selectColor : unselectColor;
            HotSellingTogText.color = HotSellingTog.isOn ? selectColor : unselectColor;

            if (HotSellingTog.isOn)
            {
                HomeAnimOpen(HotSellingPanel);
            }
            else
            {
                HomeAnimClose(HotSellingPanel);
            }
        });

    }

    public override void Open()
    {
        base.Open();
        UIManger.Instance.OpenPanel<ShowSingleProduct>().Open();
        UIManger.Instance.OpenPanel<ShowSingleProduct>().RefreshCurCustomer();
        UIManger.Instance.OpenPanel<HotSellingPanel>().Open();
        reloadUI();
    }

    public void reloadUI()
    {
        bool showHotSellingToggle = false;
        // The hot-selling toggle is offered only when the language is "zh-hans" (case-insensitive)
        // and the identity is Office. Any other language also hides SingleProductFilter's
        // callCyleLixParent object.
        if (CSencesController.curLanguageStr.ToLower() != "zh-hans") {
            showHotSellingToggle = false;
            UIManger.Instance.OpenPanel<SingleProductFilter>().callCyleLixParent.SetActive(false);
        } else if (ZFTools.PersonIdentity == CustomerIdentity.Office) {
            showHotSellingToggle = true;
        } else {
            showHotSellingToggle = false;
        }
        if (showHotSellingToggle)
        {
            // Setting isOn raises onValueChanged only when the value actually changes, so the
            // listener's animation runs only on a real switch.
            HotSellingTog.isOn = true;
            HotSellingPanel.SetActive(true);
            SingleItemTog.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            // The toggle row's parent is hidden and the single-item panel is animated in directly,
            // because setting isOn to a value it already has raises no event.
            SingleItemTog.isOn = true;
            HotSellingPanel.SetActive(false);
            SingleItemTog.transform.parent.gameObject.SetActive(false);
            HomeAnimOpen(SingleItemPanel);
            SingleItemPanel.SetActive(true);
        }
    }



    /// <summary>
    /// Does nothing for an inactive object. Otherwise, over 0.5 s it slides to x = 2600 *
    /// closeXValue (2600 with the default), scales to half and fades the CanvasGroup to 0, and the
    /// object stays active.
    /// </summary>
    private void HomeAnimClose(GameObject obj,float closeXValue = 1f)
    {
        if (obj.activeSelf)
        {
            obj.transform.DOLocalMoveX(2600f * closeXValue, 0.5f).SetEase(Ease.OutSine);
            obj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetEase(Ease.OutSine);
            DG.Tweening.DOTweenModuleUI.DOFade(obj.transform.GetComponent<CanvasGroup>(), 0, 0.5f);
        }
    }

    /// <summary>
    /// Requires a CanvasGroup on obj. Alpha is reset to 0 and fades to 1 in 0.2 s, while the slide
    /// back to x = 0 and the scale back to 1 take 0.5 s.
    /// </summary>
    private void HomeAnimOpen(GameObject obj)
    {
        if (!obj.activeSelf)
        {
            obj.SetActive(true);
        }
        obj.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutSine);
        obj.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutSine);
        obj.transform.GetComponent<CanvasGroup>().alpha = 0;
        DG.Tweening.DOTweenModuleUI.DOFade(obj.transform.GetComponent<CanvasGroup>(), 1, 0.2f);
    }
}
