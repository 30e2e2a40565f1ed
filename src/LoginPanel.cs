/*
 * Handles phone-number login with an SMS code. Asking for a code needs a valid phone number and a
 * passed slider check in GetPermissionPanel; only then does a 60-second countdown disable the code
 * button and the code request go out. The login button sends phone and code. On success the
 * customer ID and login JSON are stored, and once callAPIGetIsLogEnabled replies, that stored data
 * drives category and menu loading and opens either the identity panel or the personal home panel.
 * Closing clears the inputs, stops the countdown and restores the code button.
 */
using UnityEngine.UI;


using Launch;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;

public class LoginPanel : UIView
{
    Button closeBtn;

    InputField phoneInput;
    InputField checkInput;
    Button veriCodeBtn;
    Button loginBtn;
    Text veriCodeTxt;
    public Text versionText;

    /// <summary>
    /// Button caption restored after the countdown and on reset; Init replaces it with the
    /// localized text.
    /// </summary>
    private string oldText = "获取验证码";

    bool coolState;

    public override void Init()
    {
        oldText = MultilingualController.GetLocalizationStringByKey("获取验证码");
        versionText.text = MultilingualController.GetLocalizationStringByKey("喜云  ") + ZFTools.Version;
        closeBtn = transform.Find("Top/CloseBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            Close();
            UIManger.Instance.OpenPanel<HomePanel>().Open();
        });

        phoneInput = transform.Find("Center/PhoneInput").GetComponent<InputField>();
        phoneInput.onEndEdit.AddListener(OnCheckPhoneNumber);

        checkInput = transform.Find("Center/Check/CheckInput").GetComponent<InputField>();
        veriCodeBtn = transform.Find("Center/Check/VeriCodeBtn").GetComponent<Button>();
        // The first Text under the code button, rewritten each second by CoolDown.
        veriCodeTxt = veriCodeBtn.GetComponentInChildren<Text>();
        veriCodeBtn.onClick.AddListener(() =>
        {
            if (IsPhoneValid)
            {
                // 先通过滑块验证，成功后才发送验证码
                UIManger.Instance.OpenPanel<GetPermissionPanel>().CheckOpen(success =>
                {
                // 倒计时60秒
                StartCoroutine(CoolDown(60, veriCodeTxt));
                // The button stays disabled until CoolDown finishes or ResetInfo runs.
                veriCodeBtn.interactable = false;
                PCController.pcController.personDeviceSendVerifyCode(phoneInput.text, SendCodeType.YZAPP_DesignerLogin, AppIDType.YZAapp, VerifyNewCallBack);
                });
            }
        });

        loginBtn = transform.Find("Center/LoginBtn").GetComponent<Button>();
        loginBtn.onClick.AddListener(() =>
        {
            // Phone and code are sent as typed, with no local check on this path.
            PCController.pcController.personMultiDeviceAutoLogin(0, phoneInput.text, checkInput.text, AppIDType.YZAapp, null, LoginNewCallBack);
        });
    }

    /// <summary>
    /// 验证码发送回调
    /// </summary>
    private void VerifyNewCallBack(bool state, DeviceSendPhoneVerifyCodeReposneData data)
    {
        if (state && data.IsOperationSuccess)
        {
            // For a result marked IsFake, the server returns the code and it is filled in for the
            // user.
            if (data.Result.IsFake)
            {
                checkInput.text = data.Result.VerificationCode;
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("测试账号,验证码自动输入"), 2.5f);
            }
        }
        else
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 2.5f);
    }

    /// <summary>
    /// 判断客户是否需要填写身份信息
    /// </summary>
    private void myCallAPIGetIsLogEnabledCallback()
    {
        // Reads the login JSON saved by LoginNewCallBack, so this must run after that callback has
        // stored it.
        MutilDeviceLoginReponseResultData LoginData = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        UIManger.Instance.OpenPanel<PersonHomePanel>().ReceivePersonInfo(LoginData);
        PCController.pcController.personProductCategoryABCs(LoginData.ID, 0, "", CategorySuccessCallBack);
        PCController.pcController.GetClientMenuData();
        PCController.pcController.personGetCategory(getCategoryConfigCallback);
        Close();
        // A missing IdentityType opens the identity panel in login state 1; the gift-pack call
        // then gets 0 as its third argument, against 2 on the other branch.
        if (!LoginData.IdentityType.HasValue) {
            UIManger.Instance.OpenPanel<CustomerIdentityPanel>().SetLoginState(1);
            UIManger.Instance.OpenPanel<CustomerIdentityPanel>().Open();
            UIManger.Instance.openXiyunGiftPack(!LoginData.IsReadRegisterXiyunGiftPack, LoginData.RegisterfromSource, 0);

        } else {
            UIManger.Instance.openXiyunGiftPack(!LoginData.IsReadRegisterXiyunGiftPack, LoginData.RegisterfromSource, 2);
            ZFTools.SetCustomerIdentity(LoginData.IdentityType);
            UIManger.Instance.OpenPanel<PersonHomePanel>().Open();
        }
    }

    private void LoginNewCallBack(bool isSuccess, MutilDeviceLoginReponseData resultData)
    {
        if (isSuccess)
        {
            if (resultData.IsOperationSuccess)
            {

                // The ID and login JSON are stored before callAPIGetIsLogEnabled because its
                // callback reads them back.
                ZFTools.SetCustomerID(resultData.Result.ID);
                ZFTools.SetLoginD3UserDataJsonStr(JsonConvert.SerializeObject(resultData.Result));
                PCController.SetCurrentRangeType(resultData.Result);
                PCController.pcController.callAPIGetIsLogEnabled(myCallAPIGetIsLogEnabledCallback);

            }
            else
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(resultData.ErrorMessage, 2.5f);
            }
        }
        else
        {
            // A transport failure also clears the inputs and stops the countdown through
            // ResetInfo.
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(resultData.ErrorMessage, 2.5f);
            ResetInfo();
        }
    }
    private void getCategoryConfigCallback(bool isSuccess, CategoryConfigResponseData data)
    {
        // Category properties are stored only when the result string equals "Success".
        if (data.ActionResult.Result == "Success")
        {
            PCDatabase.pcDatabase.insertCategoryProperties(data.CategoryConfig);
        }
    }

    private void CategorySuccessCallBack(bool state, ProductCategoryABCsReposneData data)
    {
        if (data.IsOperationSuccess)
        {
            // An empty category list skips the database insert.
            if (data.Result.Count > 0)
            {
                PCDatabase.pcDatabase.insertProductCategoryByResponseDatas(data.Result);             
            }
        }
        else
        {
            PCController.pcController.showAlertMessage(data.ErrorMessage, 3f);

            PCExampleClass PCE = new PCExampleClass();
            PCE.UploadAppDiagnosisForError($"LoginPanel - CategorySuccessCallBack ErrorMessage: {data.ErrorMessage}");
        }
    }

    /// <summary>
    /// Shows the remaining seconds as 60S, 59S and so on. With timer 1 it shows "1S", waits, drops
    /// to 0, restores the caption and re-enables the button, and the loop ends.
    /// </summary>
    IEnumerator CoolDown(int timer, Text text)
    {
        while (timer > 0)
        {
            text.text = string.Format("{0}S", timer.ToString());

            yield return new WaitForSeconds(1f);

            if (--timer <= 0)
            {
                text.text = oldText;
                veriCodeBtn.interactable = true;
            }
        }
    }



    bool IsPhoneValid
    {
        get
        {
            // Input shorter than two characters fails before the format check.
            if (phoneInput.text.Length < 2)
            {
                return false;
            }

            return ZFTools.IsValidPhone(phoneInput.text);
        }
    }

    void OnCheckPhoneNumber(string value)
    {
        // Runs when phone editing ends and only shows a warning; it blocks nothing by itself.
        if (!IsPhoneValid)
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("请输入正确的手机号"), 1.5f);
        }
    }

    public override void Close()
    {
        // ResetInfo after base.Close stops the countdown coroutine and re-enables the code button
        // for the next opening.
        base.Close();
        ResetInfo();
    }

    private void ResetInfo()
    {
        phoneInput.text = "";
        checkInput.text = "";
        veriCodeTxt.text = oldText;
        StopAllCoroutines();
        veriCodeBtn.interactable = true;
    }

    public void OnPionterDownEvent()
    {
    }
}
