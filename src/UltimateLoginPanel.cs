/*
 * Drives a phone-number login screen where the user enters a phone number, requests a verification
 * code, then logs in with the code and an optional invite code. Requesting a code first checks the
 * phone format and opens GetPermissionPanel. Only inside that panel's callback does it start a
 * 60-second button cooldown and send the request. A successful login stores the result through
 * ZFTools, and a second call then reaches myCallAPIGetIsLogEnabledCallback, which reads that
 * stored data back, loads category data and opens the home panel. A failed login and Close both go
 * through ResetInfo, which clears the inputs and cancels any running cooldown.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UltimateLoginPanel : UIView
{
    public InputField phoneInput;
    public InputField checkInput;
    public InputField inviteInput;
    public Button veriCodeBtn;
    public Button loginBtn;
    public Text veriCodeTxt;
    public Text versionText;
    private bool coolState = false;

    /// <summary>
    /// Default label for the code button; Init replaces it with the localized text, and CoolDown
    /// and ResetInfo put the label back to it.
    /// </summary>
    string oldText = "获取验证码";
    public override void Init()
    {
        oldText = MultilingualController.GetLocalizationStringByKey("获取验证码");
        phoneInput.onEndEdit.AddListener(OnCheckPhoneNumber);
        veriCodeBtn.onClick.AddListener(() =>
        {
            if (!IsPhoneValid)
                return;
            UIManger.Instance.OpenPanel<GetPermissionPanel>().CheckOpen(success =>
            {
            StartCoroutine(CoolDown(60, veriCodeTxt));
            veriCodeBtn.interactable = false;
            PCController.pcController.personDeviceSendVerifyCode(phoneInput.text, SendCodeType.ZXB_SendPhoneCode, AppIDType.ZXB, VerifyNewCallBack);
            });
        });
        loginBtn.onClick.AddListener(() =>
        {
            // The invite field is passed exactly as typed, even when empty; the result arrives in
            // LoginNewCallBack.
            PCController.pcController.personMultiDeviceAutoLogin(1, phoneInput.text, checkInput.text, AppIDType.ZXB, inviteInput.text, LoginNewCallBack);
        });
        versionText.text = MultilingualController.GetLocalizationStringByKey("喜云工厂版  ") + ZFTools.Version;
    }

    public override void Open()
    {
        base.Open();
    }

    void myCallAPIGetIsLogEnabledCallback()
    {
        // Reads back the JSON that LoginNewCallBack stored just before making the call that leads
        // here, so that store has to happen first.
        MutilDeviceLoginReponseResultData loginResult = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        PCController.pcController.personProductCategoryABCs(loginResult.ID, 0, "", CategorySuccessCallBack);
        PCController.pcController.personGetCategory(getCategoryConfigCallback);
        PCController.pcController.GetClientMenuData();
        // Closing here also runs ResetInfo, so the form is cleared before the next panels open.
        Close();
        // A user with no IdentityType gets CustomerIdentityPanel in addition to the home panel.
        if (!loginResult.IdentityType.HasValue)
        {
            UIManger.Instance.OpenPanel<CustomerIdentityPanel>().Open();
        }
        UIManger.Instance.OpenPanel<PersonHomePanel>().ReceivePersonInfo(loginResult);
        UIManger.Instance.OpenPanel<PersonHomePanel>().Open();
    }

    void LoginNewCallBack(bool isSuccess, MutilDeviceLoginReponseData resultData)
    {
        // Success needs both the transport flag and the server's IsOperationSuccess; anything else
        // shows the error message and clears the form.
        if (isSuccess && resultData.IsOperationSuccess)
        {
            ZFTools.SetCustomerID(resultData.Result.ID);
            ZFTools.SetLoginD3UserDataJsonStr(JsonConvert.SerializeObject(resultData.Result));
            PCController.SetCurrentRangeType(resultData.Result);
            PCController.pcController.callAPIGetIsLogEnabled(myCallAPIGetIsLogEnabledCallback);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(resultData.ErrorMessage, 2.5F);
            ResetInfo();
        }
    }

    void getCategoryConfigCallback(bool isSuccess, CategoryConfigResponseData data)
    {
        if (data.ActionResult != null && data.ActionResult.Result == "Success")
        {
            PCDatabase.pcDatabase.insertCategoryProperties(data.CategoryConfig);
        }
    }

    void CategorySuccessCallBack(bool state, ProductCategoryABCsReposneData data)
    {
        if (data.IsOperationSuccess && data.Result.Count > 0)
        {
            PCDatabase.pcDatabase.insertProductCategoryByResponseDatas(data.Result);
        }
    }

    void VerifyNewCallBack(bool state, DeviceSendPhoneVerifyCodeReposneData data)
    {
        if (!state || !data.IsOperationSuccess)
        {
            ZFTools.AlertTips(data.ErrorMessage);
        }
        else
        {
            // A fake result carries the code itself, which is written into the field; other
            // successful results change nothing here.
            if (data.Result.IsFake)
            {
                checkInput.text = data.Result.VerificationCode;
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("测试账号,验证码自动输入"), 2.5F);
            }
        }
    }


    void OnCheckPhoneNumber(string value)
    {
        if (!IsPhoneValid)
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("手机号码格式不对，请重新输入"), 2.5F);
        }
    }

    bool IsPhoneValid
    {
        get
        {
            // Text shorter than two characters fails without calling ZFTools.IsValidPhone.
            if (phoneInput.text.Length < 2)
                return false;
            else
                return ZFTools.IsValidPhone(phoneInput.text);
        }
    }

    /// <summary>
    /// Counts down one second per step: with timer 60 it shows "60S", waits, shows "59S", and so
    /// on, and after the sixtieth wait it restores oldText and re-enables the button.
    /// </summary>
    IEnumerator CoolDown(int timer, Text text)
    {
        while (timer > 0)
        {
            text.text = string.Format("{0}S", timer.ToString());
            yield return new WaitForSeconds(1f);
            timer--;
            coolState = true;
            if (timer <= 0)
            {
                coolState = false;
                text.text = this.oldText;
                veriCodeBtn.interactable = true;
            }
        }
    }

    public override void Close()
    {
        base.Close();
        ResetInfo();
    }

    void ResetInfo()
    {
        phoneInput.text = "";
        checkInput.text = "";
        inviteInput.text = "";
        // Stopping coroutines cancels a running CoolDown, which is why the button state and label
        // are restored directly below.
        StopAllCoroutines();
        veriCodeBtn.interactable = true;
        veriCodeTxt.text = oldText;
    }
}
