/*
 * Drives a single membership purchase panel: Open fetches fee configurations, shows the first
 * one's title image and, once that image loads, the button that requests a payment QR code. When
 * the QR reply arrives, the code is loaded into QCImage and UpdateStatus is registered with
 * Updater to poll ProcessQueryUrl about once a second. Each reply passes through LoadUrl into
 * RefreshStatus. Status 1 from the normal query switches polling to ProcessManualQueryUrl, and
 * status 1 from that query records the new expiry and closes the panel. Exits run through
 * giveUpBtn, which unregisters both pollers, stops coroutines, runs the callback given to Open and
 * calls Close; the Obsolete members, CreatePool and OpenButtonClick serve an older layout with one
 * pooled item per fee configuration.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PayOrderPanel:MonoBehaviour
{
    /// <summary>
    /// Holds the polling coroutines so the QR callbacks can stop pending requests before a new QR
    /// session starts; LoadTitleImage and Load coroutines are started without being added here.
    /// </summary>
    public List<IEnumerator> Coroutines = new List<IEnumerator>();
    private System.Action CloseCallBack;
    private static PayOrderPanel instance;
    /// <summary>
    /// Created on first access from the Resources prefab and kept across scene loads; later
    /// accesses return the same component while it exists.
    /// </summary>
    public static PayOrderPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance =  Instantiate(Resources.Load<GameObject>("PC/3D/PayOrderPanel")).GetComponent<PayOrderPanel>();
                DontDestroyOnLoad(instance);
            }
            return instance;
        }       
    }
    public Button closeBtn;
    public GameObject memberPrefab;
    public Transform memberParent;
    public GameObject QcGame;
    public Image QCImage;
    public GameObject closePanel;
    public Image ShowImage;//用于显示
    public Button openBtn;
    public Button closeTipBtn;
    public Button giveUpBtn;
    public Button compleBtn;
    public Text contentText;
    private string _url = string.Empty;
    /// <summary>
    /// Remembers which query URL the latest poll used: RefreshStatus compares it with
    /// ProcessQueryUrl to tell the normal query from the manual one, and closeBtn treats an empty
    /// value as no payment in progress.
    /// </summary>
    private string tempUrl = string.Empty;

    private void Awake()
    {
        closeBtn.onClick.AddListener(() =>
        {        
            // With no QR session (_tempIndex at -1) or no poll sent yet, closing gives up at once;
            // otherwise the last reported status text is shown with the confirmation panel, which
            // closeTipBtn only hides again.
            if(_tempIndex<= -1||string.IsNullOrEmpty(tempUrl))
            {
                giveUpBtn.onClick.Invoke();
                contentText.text = "";
                return;
            }
            ShowText();         
            closePanel.SetActive(true);          
        });//关闭

        closePanel.SetActive(false);

        // All exits end here: both pollers are removed before StopAllCoroutines so Updater cannot
        // start another request afterwards, and the Open callback runs before Close clears it.
        giveUpBtn.onClick.AddListener(() => {
            Updater.Instance.RemoveFun(UpdateStatus);
            Updater.Instance.RemoveFun(UpdateSecondStatus);
            StopAllCoroutines();

            if (CloseCallBack != null)
            {
                CloseCallBack();
            }
            Close();

        });//支付失败,或者放弃支付

        compleBtn.onClick.AddListener(() => {
            
            // LoadUrl runs only up to its request before yielding, so the null check below sees
            // the status stored by earlier polls, not the reply to the manual query started here.
            // Both branches end by invoking giveUpBtn, directly or through CallBack(false).
            if (_tempIndex!= -1)
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey( "没有完成付款,已退出"), 1.5f);
            }

            Coroutines.Add(LoadUrl(QCResult.ProcessManualQueryUrl));
            StartCoroutine(Coroutines[Coroutines.Count - 1]);
            if (qcReponseData == null)//没用获取到其他信息
            {
                giveUpBtn.onClick.Invoke();
                return;
            }
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey( "没有完成付款,已退出"), 1.5f);
            CallBack(false);
            
        });//我支付完成
        openBtn.onClick.AddListener(() =>
        {
            // Index 0 marks a live QR session; the request uses the first fee configuration's
            // PeriodType and the license code parsed from the stored login JSON, so Result must
            // already hold at least one entry.
            _tempIndex = 0;
            MutilDeviceLoginReponseResultData result = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
            PCController.pcController.personMemberShipQCUrl(
                 ZFTools.GetCustomerID(),
                 result.LicenseCode,
                 Result[0].PeriodType,
                 QCCallBackNew
                );
        });//点击下面的图片,获取二维码
        closeTipBtn.onClick.AddListener(() => {
            closePanel.SetActive(false);
        });//取消交易
    }
    /// <summary>
    /// Fee configurations from the last successful personGetFeeConfs reply, indexed by position in
    /// both layouts.
    /// </summary>
    private List<GetUpgradeFeeConfsReponseData> Result { get;  set; }
    /// <summary>
    /// QR reply whose normal and manual query URLs the pollers and compleBtn read.
    /// </summary>
    private MemberShipGetQCUrlReponseData QCResult { get; set; }
    /// <summary>
    /// Only false has an effect, giving up and closing; true returns without doing anything.
    /// </summary>
    private void CallBack(bool state)
    {
        if (!state)
        {
            giveUpBtn.onClick.Invoke();
            return;
        }
    }
    private void ShowText()
    {
        // Leaves the previous text in place when no status has been received yet.
        if(qcReponseData != null)
        {
            contentText.text = qcReponseData.StatusDescription;
        }
        
    }
    public void Open(System.Action callback)
    {
        // Resets the visible state and waits for the fee reply; openBtn stays hidden until the
        // title image has loaded.
        CloseCallBack = callback;
        closePanel.SetActive(false);
        QcGame.SetActive(false);
        gameObject.SetActive(true);
        ShowImage.gameObject.SetActive(true);
        openBtn.gameObject.SetActive(false);
        contentText.text = "";
        PCController.pcController.personGetFeeConfs(
            ZFTools.GetCustomerID(),
           GetFeeConfsCallBackNew);
    }
    /// <summary>
    /// Shows one pooled item per configuration, each with its title image and a click handler that
    /// requests that entry's QR code; nothing is shown if CreatePool returns false.
    /// </summary>
    [Obsolete("多个的")]
    private void GetFeeConfsCallBack(bool state, GetUpgradeFeeConfsReponseResultData data)
    {

        if (data.IsOperationSuccess)
        {
            Result = data.Result;
            if (CreatePool(data.Result.Count))
            {
                for (int i = 0; i < data.Result.Count; i++)
                {
                    _listNode[i].item.SetActive(true);
                    _listNode[i].image.gameObject.SetActive(true);
                    _listNode[i].button.gameObject.SetActive(true);
                    _listNode[i].qcImage.gameObject.SetActive(false);
                    StartCoroutine(LoadTitleImage(data.Result[i].TitleImageUrl, _listNode[i].image));
                    EventTriggerListener.Get(_listNode[i].button.gameObject).onClick = OpenButtonClick;  
                    
                }
            }
            

        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 2.5f);
        }
    }
    private void GetFeeConfsCallBackNew(bool state, GetUpgradeFeeConfsReponseResultData data)
    {
        if (data.IsOperationSuccess)
        {
            Result = data.Result;
            // Only the first configuration is shown; an empty list leaves ShowImage and openBtn as
            // Open set them.
            if(data.Result.Count >= 1)
            {
                StartCoroutine(LoadTitleImage(data.Result[0].TitleImageUrl,ShowImage));
            }
            

        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 2.5f);
        }
    }
    private IEnumerator Load (string url ,Image image)
    {
        // Waits for the shared sprite loader to fill the image; used here for QR codes.
        yield return StartCoroutine(RoomStyleAndType.Instance.LoadSprite(url, image));//加载
    }
    private void OpenButtonClick(GameObject go)
    {
        int i = -1;
        // Recovers the index from the item's name, which CreatePool sets to its position, so
        // clicking item "2" requests Result[2]; a non-numeric name does nothing.
        if ( int.TryParse(go.transform.parent.name,out i) )
        {
            _tempIndex = i;
            MutilDeviceLoginReponseResultData result = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
            PCController.pcController.personMemberShipQCUrl(
                    ZFTools.GetCustomerID(),
                    result.LicenseCode,
                    Result[i].PeriodType,
                   QCCallBack
                   );
        }
    }
    #region 获得二维码
    private void QCCallBackNew(bool state, MemberShipGetQCUrlReponseResultData data)
    {
        // Stops the polls of any earlier QR code and unregisters UpdateStatus before handling the
        // reply; on failure only a tip is shown and the panel stays as it was.
        for (int i = 0; i < Coroutines.Count; i++)
        {
            StopCoroutine(Coroutines[i]);
        }
        Coroutines.Clear();
        Updater.Instance.RemoveFun(UpdateStatus);
        if (data.IsOperationSuccess)
        {

            QCResult = data.Result;

            QcGame.SetActive(true);
            QcGame.transform.GetComponentInChildren<Text>().text = MultilingualController.GetLocalizationStringByKey("请使用支付宝或微信进行扫码够买");
            ShowImage.gameObject.SetActive(false);
            openBtn.gameObject.SetActive(false);
            StartCoroutine(Load(data.Result.QCUrl, QCImage));
            Updater.Instance.AddFun(UpdateStatus);

        }
        else
        {
            ZFTools.AlertTips(data.ErrorMessage, 1F);
        }
    }
    [Obsolete("多个显示的")]
    private void QCCallBack(bool state,MemberShipGetQCUrlReponseResultData data)
    {
        for (int i = 0; i < Coroutines.Count; i++)
        {
            StopCoroutine(Coroutines[i]);
        }
        Coroutines.Clear();
        Updater.Instance.RemoveFun(UpdateStatus);
        if (data.IsOperationSuccess)
        {
            QCResult = data.Result;
            for (int i=0;i< _listNode.Count; i++)
            {
                if(i == _tempIndex)
                {
                    _url = data.Result.ProcessQueryUrl;
                    _listNode[i].button.gameObject.SetActive(false);
                    _listNode[i].image.gameObject.SetActive(false);
                    _listNode[i].qcImage.gameObject.SetActive(true);             
                    StartCoroutine(Load(data.Result.QCUrl, _listNode[i].qcImage));

                }
                else
                {
                    _listNode[i].image.gameObject.SetActive(true);
                    _listNode[i].qcImage.gameObject.SetActive(false);
                    _listNode[i].button.gameObject.SetActive(true);
                }
            }
            Updater.Instance.AddFun(UpdateStatus);

        }
        else
        {
            ZFTools.AlertTips(data.ErrorMessage, 1F);
        }
    }
    #endregion
    private void UpdateStatus(float timer)
    {
        // Adds each passed-in time to _elpise and polls once the total exceeds 1; with steps of
        // 0.4 the third call reaches 1.2, polls and restarts from zero. LoadUrl also zeroes
        // _elpise on each successful reply, so the next poll is counted from that reply.
        _elpise += timer;
        if(_elpise > 1F)
        {
            _elpise = 0F;
            tempUrl = QCResult.ProcessQueryUrl;
            Coroutines.Add(LoadUrl(QCResult.ProcessQueryUrl));
            StartCoroutine(Coroutines[Coroutines.Count -1]);
        }
       
    }
    private void UpdateSecondStatus(float timer)//人工服务的忽略
    {
        // Same timing as UpdateStatus but against the manual query URL; both share _elpise, which
        // RefreshStatus zeroes when switching between them.
        _elpise += timer;
        if (_elpise > 1F)
        {
            _elpise = 0F;
            tempUrl = QCResult.ProcessManualQueryUrl;
            Coroutines.Add(LoadUrl(QCResult.ProcessManualQueryUrl));
            StartCoroutine(Coroutines[Coroutines.Count - 1]);
        }

    }
    private QCReponseData qcReponseData;
    private float _elpise;
    private IEnumerator LoadUrl(string url)
    {
        // An empty URL ends at once; failed requests and replies that fail to deserialize are
        // dropped without notice, and the next tick polls again.
        if(string.IsNullOrEmpty(url))
        {
           yield break;
        }
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
                {
                try
                {
                    _elpise = 0F;
                    var objs = JsonConvert.DeserializeObject<QCReponseResultData>(request.downloadHandler.text);
                    RefreshStatus(objs);
                }
                catch(Exception)
                {
                }
                
            }
        }

    }
    private void RefreshStatus(QCReponseResultData data)
    {
        // Replies with IsSuccess false or no JsonResult leave qcReponseData unchanged; statuses 2,
        // 3 and 4 change nothing, so polling continues.
        if(data.IsSuccess)
        {
            if (data.JsonResult == null)
            {
                return;
            }          
            qcReponseData = data.JsonResult;            
            
            switch(data.JsonResult.Status)
            {
                case 0://在等待支付
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("扫码完成"), 2.5f);
                    break;
                case 1://支付完成,对于等待支付的订单或仍在支付中的订单可进行撤单操作。
                    // Status 1 from the normal query does not finish the purchase; it hands over
                    // to the manual poller, and the purchase completes only when the manual query
                    // also reports 1.
                    if (tempUrl.Equals(QCResult.ProcessQueryUrl))//普通的获取
                    {
                        Updater.Instance.RemoveFun(UpdateStatus);
                        _elpise = 0F;
                        Updater.Instance.AddFun(UpdateSecondStatus);
                        
                    }
                    else//人工的获取
                    {
                            
                        // Clearing tempUrl and _tempIndex before the closeBtn invoke below makes
                        // it take its give-up branch, which unregisters pollers, runs the Open
                        // callback and closes instead of showing the confirmation panel.
                        _elpise = 0F;
                        Updater.Instance.RemoveFun(UpdateSecondStatus); 

                        string str = MultilingualController.GetLocalizationStringByKey("付款完成,会员到期时间") + ": "+data.JsonResult.TransResult.MemberShipExpriedOn;
                        AlertGlobalTipPanel.Instance.ShowTipsMessgae(str, 2f);
                        qcReponseData = null;
                        tempUrl = string.Empty;
                        _tempIndex = -1;
                        ZFTools.SetYZAppMemberShipState(data.JsonResult.TransResult.MemberShipExpriedOn,false);
                        
                        closeBtn.onClick.Invoke();//不重新获取吧
                    }
                    break;
                case 2://支付失败
                    break;
                case 3://不支持扫描中的支付类型
                    break;
                case 4://不支持撤销
                    break;
                case 5://请求有错误
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("请求有错误"), 2.5f);
                    break;


            }
        }
    }

    /// <summary>
    /// Pooled items of the older layout; list position equals the index in each item's name.
    /// </summary>
    private List<MemberNode> _listNode = new List<MemberNode>();
    public class MemberNode
    {
        public GameObject item;
        public Button button;
        public Image image;
        public Image qcImage;
        public Image mask;
    }
    /// <summary>
    /// Grows the pool to at least count items and never shrinks it, then hides every item so the
    /// caller re-enables only the first count. Returns false only when memberPrefab is missing. The
    /// prefab must contain Button, Image (with a Mask child) and QC children.
    /// </summary>
    private bool CreatePool(int count)
    {
        if (memberPrefab == null)
        {
            return false;
        }
        if (_listNode == null)
        {
            _listNode = new List<MemberNode>();

        }
        for (int i = _listNode.Count; i < count; i++)
        {
            GameObject go = Instantiate(memberPrefab);
            go.name = i.ToString();
            go.transform.SetParent(memberParent);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;

            MemberNode node = new MemberNode();
            node.item = go;
            node.button = go.transform.Find("Button").GetComponent<Button>();
            node.image = go.transform.Find("Image").GetComponent<Image>();
            node.qcImage = go.transform.Find("QC").GetComponent<Image>();
            node.mask = node.image.transform.Find("Mask").GetComponent<Image>();
            _listNode.Add(node);
        }
        for (int i = 0; i < _listNode.Count; i++)
        {
            _listNode[i].item.SetActive(false);
        }
        return true;
    }
    public void Close()
    {
        // The sprite and texture destroyed below were created by LoadTitleImage, so reopening
        // loads a fresh title image.
        ResetInfo();
        CloseCallBack = null;
        QcGame.SetActive(false);
        if (ShowImage.sprite != null)
        {
            Destroy(ShowImage.sprite.texture);
            Destroy(ShowImage.sprite);
        }
        ShowImage.sprite = null;
        gameObject.SetActive(false);
    }
    private void ResetInfo()
    {
        // Returns the panel to the no-session state that closeBtn checks for.
        tempUrl = string.Empty;
        _tempIndex = -1;
        if(qcReponseData != null)
        {
            qcReponseData = null;
        }
        if (qcReponseData != null)
        {
            qcReponseData = null;
        }
    }
    /// <summary>
    /// -1 means no QR session; openBtn sets 0 and the older layout sets the clicked item's index.
    /// </summary>
    private int _tempIndex = -1;
    //图片的加载
    private IEnumerator LoadTitleImage(string url, Image image)
    {
        if (string.IsNullOrEmpty(url)) yield break;
        if (image == null) yield break;

        // 显示遮罩
        Transform maskTransform = image.transform.Find("Mask");
        // The image's Mask child, if present, is shown while loading and hidden only on success,
        // so after a failed load it stays visible beside the warning tip.
        if (maskTransform != null) maskTransform.gameObject.SetActive(true);

        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // 隐藏遮罩
                maskTransform = image.transform.Find("Mask");
                if (maskTransform != null) maskTransform.gameObject.SetActive(false);
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // Uses the whole texture with a centred pivot; success also reveals openBtn, so
                // the purchase button appears only after an image has loaded.
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                if (image != null)
                {
                    image.sprite = sprite;
                    if (openBtn != null)
                    {
                        openBtn.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                string errorMsg = "加载图片失败: " + request.error;
                Debug.LogWarning(errorMsg);
                if (AlertGlobalTipPanel.Instance != null)
                {
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(errorMsg, 2.5f);
                }
            }
        }
    }
}
