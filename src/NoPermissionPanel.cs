/*
 * Shows a modal limit notice built from a prefab that is loaded on first access to Instance and
 * kept across scene loads. Open hides every content block, shows the main panel, and then enables
 * at most one block and its localized title according to the alert type. Close plays the closing
 * animations of the panel and the form, and hides the main panel and the loading image. The
 * confirm button closes this panel and hands off to PayOrderPanel, while OpenOnlyForm closes it
 * and opens an enquiry page in the system browser. OnlyShowForm is shared between Open, Close and
 * the form's close button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NoPermissionPanel : MonoBehaviour
{
    private static NoPermissionPanel instance;
    /// <summary>
    /// Lazily instantiates the prefab from Resources on first access; later accesses return the
    /// same stored component.
    /// </summary>
    public static NoPermissionPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = Instantiate(Resources.Load<GameObject>("PC/3D/NoPermissionPanel"));
                instance = obj.GetComponent<NoPermissionPanel>();
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }
    public Button closeBtn;                  //关闭面板

    public Button SureBtn;                   //点击确定设置

    public GameObject MainPanel;             //弹窗面板 

    public GameObject FormPanel;           //填写表格

    public Button CloseFormBtn;             //关闭表格

    public GameObject SolutionFullContent;   //方案已满显示内容

    public GameObject TimeOutContent;        //试用的免费功能到期显示内容

    public GameObject AddLicenceContent;     //添加工厂增授权码

    public GameObject UnUseContent;          //套型限制

    public GameObject FullRoomContent;       //房间数满

    public GameObject Loadimage;

    public Text SetText1;

    public Text SetText2;
    public Text SetText3;

    public Text TitleText;

    /// <summary>
    /// When true, the form's close button closes the whole panel instead of only animating the form
    /// away; Open and Close both reset it to false.
    /// </summary>
    private bool OnlyShowForm;

    /// <summary>
    /// Listeners are added once here, so calling Open repeatedly does not stack duplicate handlers.
    /// </summary>
    public void Awake()
    {
        closeBtn.onClick.AddListener(() =>
        {
            Close();
        });
        SureBtn.onClick.AddListener(() =>
        {
            Close();
            // PayOrderPanel is opened with null, and only after this panel's Close has run.
            PayOrderPanel.Instance.Open(null);
        });
        CloseFormBtn.onClick.AddListener(() =>
        {
            // Clicks are ignored while the form is hidden.
            if (FormPanel.activeSelf)
            {
                if (OnlyShowForm)
                {
                    Close();
                }
                else
                {
                    //关闭表格
                    FormPanel.GetComponent<PanelMoveYEvent>().CloseWithAnmi();
                }
            }
        });
    }

    /// <summary>
    /// AlertType picks the block to show: 0 SolutionFullContent, 1 TimeOutContent, 2
    /// AddLicenceContent, 3 UnUseContent, 4 FullRoomContent; any other value leaves every block
    /// hidden and the title unchanged.
    /// </summary>
    public void Open(int AlertType = 0)
    {
        OnlyShowForm = false;

        // Every block is hidden first so that content from an earlier call never stays visible
        // next to the new one.
        if (TimeOutContent != null && TimeOutContent.gameObject != null)
        {
            TimeOutContent.gameObject.SetActive(false);
        }
        if (SolutionFullContent != null && SolutionFullContent.gameObject != null)
        {
            SolutionFullContent.gameObject.SetActive(false);
        }

        if(AddLicenceContent != null && AddLicenceContent.gameObject != null)
        {
            AddLicenceContent.gameObject.SetActive(false);
        }
        if (UnUseContent != null && UnUseContent.gameObject != null)
        {
            UnUseContent.gameObject.SetActive(false);
        }
        if (FullRoomContent != null && FullRoomContent.gameObject != null)
        {
            FullRoomContent.gameObject.SetActive(false);
        }
        if (MainPanel!=null)
        {
            MainPanel.SetActive(true);
        }

        if (this!=null && this.gameObject!=null)
        {
            this.gameObject.SetActive(true);
        }

       

        switch (AlertType)
        {
            //方案数为0 ，提示显示要升级才能再新建方案
            case 0:
                if(SolutionFullContent!=null && SolutionFullContent.gameObject!=null)
                {
                    SolutionFullContent.gameObject.SetActive(true);
                }
                // The comparison lowercases the language, so "zh-Hans" also takes the Chinese
                // branch. Any other language gets a single English string in SetText1, resized to
                // 400 by 200, and SetText2 and SetText3 are hidden.
                if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
                {
                    //非中文语言情况下显示EN文本进行替换显示
                    SetText1.text = MultilingualController.GetLocalizationStringByKey("非会员方案数量限制EN");
                    SetText1.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 200);
                    SetText2.gameObject.SetActive(false);
                    SetText3.gameObject.SetActive(false);
                }
                else
                {
                    // Example: with PersonIdentity equal to YeZhu, SetText2 reads the localized
                    // prefix, then " 10 ", then the localized suffix; any other identity gives " 1
                    // ".
                    int freeNum = ZFTools.PersonIdentity == CustomerIdentity.YeZhu ? 10 : 1;
                    if (SetText2 != null)
                    {
                        SetText2.text = MultilingualController.GetLocalizationStringByKey("当前为免费版，最多支持") + " " + freeNum + " " + MultilingualController.GetLocalizationStringByKey("个项目");
                    }
                }

                if (TitleText != null)
                {
                    TitleText.text = MultilingualController.GetLocalizationStringByKey("升级扩容2");
                }


                break;
            case 1:
                if (TimeOutContent != null && TimeOutContent.gameObject != null)
                {
                    TimeOutContent.gameObject.SetActive(true);
                }
                if (TitleText != null)
                {
                    TitleText.text = MultilingualController.GetLocalizationStringByKey("升级扩容2");
                }
                break;
            case 2:
                if (AddLicenceContent != null && AddLicenceContent.gameObject != null)
                {
                    AddLicenceContent.gameObject.SetActive(true);
                }
                if (TitleText != null)
                {
                    TitleText.text = MultilingualController.GetLocalizationStringByKey("添加工厂授权码2");
                }
                break;
            case 3:
                if (UnUseContent != null && UnUseContent.gameObject != null)
                {
                    UnUseContent.gameObject.SetActive(true);
                }
                if (TitleText != null)
                {
                    TitleText.text = MultilingualController.GetLocalizationStringByKey("会员专享2");
                }
                break;
            case 4:
                if (FullRoomContent != null && FullRoomContent.gameObject != null)
                {
                    FullRoomContent.gameObject.SetActive(true);
                }
                if (TitleText != null)
                {
                    TitleText.text = MultilingualController.GetLocalizationStringByKey("房间已满");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Closes the panel first, then opens the enquiry URL built from OrderUrl and the customer ID
    /// as a new process.
    /// </summary>
    public void OpenOnlyForm()
    {
        Close();
        try
        {
            System.Diagnostics.Process.Start(UnityToService.unityToService.OrderUrl + "/pagehtml/enquiryform.aspx?customerID=" + ZFTools.GetCustomerID());
        }
        catch (Exception)
        {
            // If starting the process throws, the failure is reported through AlertTips with a
            // localized retry message and 1f.
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("浏览器打开失败，请重试"), 1f);
        }
    }

    /// <summary>
    /// Triggers the closing animation of the panel and of the form even if the form was never
    /// shown, and clears the form-only mode.
    /// </summary>
    public void Close()
    {
        this.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
        MainPanel.SetActive(false);
        //关闭表格
        FormPanel.GetComponent<PanelMoveYEvent>().CloseWithAnmi();
        OnlyShowForm = false;

        // Loadimage is optional; it is hidden only when it is assigned and currently active.
        if (Loadimage != null)
        {
            if (Loadimage.activeSelf)
            {
                Loadimage.SetActive(false);
            }
        }

    }

}
