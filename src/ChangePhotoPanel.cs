/*
 * Shows one photo, lets the user adjust brightness, contrast, saturation and gamma with a shader,
 * and uploads the adjusted image. SetTexture loads the image through LoadPictureTexture. Every
 * slider move goes through UpdateShader, which renders the cached source RenderTexture (RTpic[0])
 * through the material into a fresh temporary texture held in RTs and sets IsChanged. Confirm
 * reads RTs[0] back into JPG files, uploads them, and UpdateImageCallback reloads the saved image.
 * Share and Download either act on the current URL or texture, or set a flag, trigger Confirm and
 * finish after the upload. Close releases all temporary textures and clears the per-photo state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using System;
public class ChangePhotoPanel : MonoBehaviour
{
    /// <summary>
    /// Lazily created singleton: the first access instantiates the panel prefab from Resources. It
    /// is parented to "PCCanvas" in the Design scene and to "Canvas" elsewhere, and stays null if
    /// that canvas is not found.
    /// </summary>
    private static ChangePhotoPanel instance = null;
    public static ChangePhotoPanel Instance
    {

        get
        {
            if (instance == null)
            {
                if (ZFTools.IsCurrentScene(MainScenceType.Design))
                {
                    if (GameObject.Find("PCCanvas") != null)
                        instance = Instantiate(Resources.Load<GameObject>("PC/3D/ChangePotoPanel"), GameObject.Find("PCCanvas").transform).GetComponent<ChangePhotoPanel>();
                }
                else
                {
                    if (GameObject.Find("Canvas") != null)
                        instance = Instantiate(Resources.Load<GameObject>("PC/3D/ChangePotoPanel"), GameObject.Find("Canvas").transform).GetComponent<ChangePhotoPanel>();
                }
            }
            return instance;
        }

    }
    /// <summary>
    /// Stored from the RoomImage overload of SetTexture; nothing in this class invokes it.
    /// </summary>
    public System.Action<List<string>, int> DeleteCallBack;
    public Button CloseBtn, BiggerBtn,PhotoBtn,ShareBtn, DownloadBtn;
    public RawImage Photo;
    public Button ResetBtn, ConfirmBtn;
    public Slider LightSlider, ContrastSlider, SaturabilitySlider, GradationSlider;
    public InputField LightValue, ContrastValue, SaturabilityValue, GradationValue;
    [HideInInspector]
    public Texture PhotoTexture;

    /// <summary>
    /// Source RenderTextures, one inserted at index 0 for each successful load, so RTpic[0] is
    /// always the newest. UpdateShader renders from it, and Close releases every entry.
    /// </summary>
    private List<RenderTexture> RTpic = new List<RenderTexture>();

    public Shader ProcessShader;

    /// <summary>
    /// Holds at most the one filtered temporary texture currently shown in Photo. UpdateShader
    /// releases the old entry before adding a new one, and confirmBtnClick reads pixels from
    /// RTs[0].
    /// </summary>
    private List<RenderTexture> RTs = new List<RenderTexture>();

    private string url;

    private string smallurl;
    private int Solutionid;
    /// <summary>
    /// IsChanged gates the Confirm upload and decides whether Share or Download act directly.
    /// IsShareBtn and IsDownloadBtn carry a pending action across the asynchronous upload, and
    /// IsIn3d selects the RoomImage flow over the solution-detail flow.
    /// </summary>
    private bool IsChanged, IsShareBtn,IsDownloadBtn,IsIn3d;

    /// <summary>
    /// Each access revalidates the cached material, so a missing or unsupported ProcessShader
    /// yields null rather than throwing here.
    /// </summary>
    private Material ChangeMat
    {
        get
        {
            processMaterial = CheckShaderAndCreateMaterial(ProcessShader, processMaterial);
            return processMaterial;
        }
    }

    private Material processMaterial;

    /// <summary>
    /// Largest display size for Photo. LoadPictureTexture fits the image inside this box while
    /// keeping its aspect ratio.
    /// </summary>
    private Vector2 maxVec = new Vector2(1268, 858);

    /// <summary>
    /// Identifies the image for uploads and resets. It is the node passed in, or one built from IDs
    /// by the string overload, and Close sets it to null.
    /// </summary>
    private RoomImage PicNode;

    /// <summary>
    /// Slider listeners re-render the image and write the value back to the field. Field listeners
    /// validate the text and move the slider, which in turn fires the slider listener.
    /// </summary>
    public void Awake()
    {
        CloseBtn.onClick.AddListener(closeBtnClick);
        BiggerBtn.onClick.AddListener(biggerBtnClick);
        ShareBtn.onClick.AddListener(shareBtnClick);
        DownloadBtn.onClick.AddListener(downloadBtnClick);
        ResetBtn.onClick.AddListener(resetBtnClick);
        ConfirmBtn.onClick.AddListener(confirmBtnClick);
        LightSlider.onValueChanged.AddListener(lightSliderChange);
        ContrastSlider.onValueChanged.AddListener(contrastSliderChange);
        SaturabilitySlider.onValueChanged.AddListener(saturabilitySliderChange);
        GradationSlider.onValueChanged.AddListener(gradationSliderChange);
        LightValue.onEndEdit.AddListener(LightValueEnd);
        ContrastValue.onEndEdit.AddListener(contrastValueEnd);
        SaturabilityValue.onEndEdit.AddListener(saturabilityValueEnd);
        GradationValue.onEndEdit.AddListener(gradationValueEnd);

    }
    private void gradationValueEnd(string str)
    {
        int i = 0;
        // Gamma accepts a decimal such as "0.5" or a whole number. The other three fields accept
        // whole numbers only, so "12.5" is rejected for them.
        if (IsFloat(GradationValue.text) || int.TryParse(GradationValue.text, out i))
        {
            SetSliderValueWithOne(GradationSlider, GradationValue);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("输入有误请重新输入"), 2.5f);
        }
    }

    private void saturabilityValueEnd(string str)
    {
        int i = 0;
        if (int.TryParse(SaturabilityValue.text, out i))
        {
            SetSliderValueWithPer(SaturabilitySlider, SaturabilityValue);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("输入有误请重新输入"), 2.5f);
        }
    }

    private void contrastValueEnd(string str)
    {
        int i = 0;
        if (int.TryParse(ContrastValue.text, out i))
        {
            SetSliderValueWithPer(ContrastSlider, ContrastValue);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("输入有误请重新输入"), 2.5f);
        }
    }

    private void LightValueEnd(string str)
    {
        int i = 0;
        if (int.TryParse(LightValue.text, out i))
        {
            SetSliderValueWithPer(LightSlider, LightValue);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("输入有误请重新输入"), 2.5f);
        }
    }

    /// <summary>
    /// The field shows half the slider value, so the default slider 1 reads as 0.5.
    /// </summary>
    private void gradationSliderChange(float value)
    {
        UpdateShader();
        SetFieldValueWithOne(GradationSlider, GradationValue);
    }

    /// <summary>
    /// The field shows the offset from 1 as a percentage; slider 1.2 reads as 20.
    /// </summary>
    private void saturabilitySliderChange(float value)
    {
        UpdateShader();
        SetFieldValueWithPer(SaturabilitySlider, SaturabilityValue);
    }

    private void contrastSliderChange(float value)
    {
        UpdateShader();
        SetFieldValueWithPer(ContrastSlider, ContrastValue);
    }

    private void lightSliderChange(float value)
    {
        UpdateShader();
        SetFieldValueWithPer(LightSlider, LightValue);
    }

    /// <summary>
    /// Uploads only after a slider has changed the image. The bitmap comes from the filtered
    /// render, not the downloaded original.
    /// </summary>
    private void confirmBtnClick()
    {
        if (!IsChanged || Photo == null || Photo.texture == null)
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("请先修改图片属性")
            , 2.5f);
            return;
        }
        if (PicNode == null)
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("图片数据错误,请重新打开图片再次尝试修改")
            , 2.5f);
            return;
        }
        Texture2D _photoTexture = new Texture2D(Photo.texture.width, Photo.texture.height, TextureFormat.RGBA32, false);
        // ReadPixels copies from whatever RenderTexture is active, so the filtered result must be
        // made active first.
        if(RTs.Count>0){
            RenderTexture.active = RTs[0];
        }
        _photoTexture.ReadPixels(new Rect(0, 0, Photo.texture.width, Photo.texture.height), 0, 0);
        _photoTexture.Apply();
        // Restores the default target so later rendering is not redirected into the filtered
        // texture.
        RenderTexture.active = null;
        List<string> PicPaths = new List<string>();
        PicPaths.Add(ZFTools.GetWindowsSaveFilePath() + "BigImage.jpg");
        PicPaths.Add(ZFTools.GetWindowsSaveFilePath() + "SmallImage.jpg");
        byte[] BigImageBytes = _photoTexture.EncodeToJPG(100);
        ZFTools.FileWrite(PicPaths[0], BigImageBytes);
        // The thumbnail is 608 pixels wide with the height scaled to keep the aspect ratio, e.g.
        // 2000×1000 gives 608×304.
        Texture2D smallTexture = ZFTools.ScaleTexture(_photoTexture, 608, (int)(_photoTexture.height * 608f / _photoTexture.width), true);
        byte[] smallImageBytes = smallTexture.EncodeToJPG(100);
        ZFTools.FileWrite(PicPaths[1], smallImageBytes);
        // Both textures are only needed for encoding and are destroyed once the bytes are written
        // to disk.
        Destroy(_photoTexture);
        Destroy(smallTexture);
        LoadingPanel.loadingPanel.openLoading(MultilingualController.GetLocalizationStringByKey("正在保存..."));
        // The server names the files from the image ID plus ".jpg" or "_s.jpg".
        // UpdateImageCallback deletes the local copies and closes the loading panel.
        PCController.pcController.personUpdateImageWithFilter(PicNode.HouseGUID, PicNode.imageID, PicNode.imageID + ".jpg", PicNode.imageID + "_s.jpg", PicPaths, UpdateImageCallback);
    }

    /// <summary>
    /// Asks the server for the render record by CloudRenderID. resetImageCallback then restores the
    /// exported original.
    /// </summary>
    private void resetBtnClick()
    {
        if (PicNode != null)
        {
            List<int> ImageIDs = new List<int>();
            ImageIDs.Add(PicNode.CloudRenderID);
            LoadingPanel.loadingPanel.openLoading(MultilingualController.GetLocalizationStringByKey("正在重置，请稍候..."));
            PCController.pcController.personRenderStatus(ZFTools.GetCustomerID(), ImageIDs, resetImageCallback);
        }
    }

    /// <summary>
    /// With no edits, the loaded texture is saved directly, on Windows and WebGL only. With edits,
    /// the edited image is uploaded first and LoadPictureTexture saves it after reloading it.
    /// </summary>
    private void downloadBtnClick()
    {
        if (!IsChanged)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                SelectPicturePanel.Instance.SavePicture(PhotoTexture as Texture2D);
            }
            else
            {
                PCController.pcController.showAlertMessage(MultilingualController.GetLocalizationStringByKey("该功能暂时不能使用"), 3f);
            }
            return;
        }
        IsDownloadBtn = true;
        ConfirmBtn.onClick.Invoke();
    }

    /// <summary>
    /// With no edits, the current URL is shown as a QR code. With edits, the image is uploaded
    /// first and UpdateImageCallback shows the QR code for the new URL.
    /// </summary>
    private void shareBtnClick()
    {
        if (!IsChanged)
        {
            if (!string.IsNullOrEmpty(url))
            {
                QrCodeManger.Instance.InitializeQC(url, "");
            }
            else
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("地址有误,请重试"), 2.5f);
            }
            return;
        }
        IsShareBtn = true;
        ConfirmBtn.onClick.Invoke();


    }

    /// <summary>
    /// 点击按钮放大
    /// </summary>
    private void biggerBtnClick()
    {
        ChangePhotoBigShowPanel.Instance.ShowImage(Photo.texture as Texture2D, -1, "", "");
    }

    /// <summary>
    /// PicNode.HouseGUID is read here before Close() sets PicNode to null, so the detail request
    /// has to come first.
    /// </summary>
    private void closeBtnClick()
    {
        if (IsIn3d)
        {
            UIBaseManger.GetWindow<PictureLibraryPanel>().Open("");
        }
        else
        {
            UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().CloseWithActive();
            PCController.pcController.personGetHouseLayoutSolutionDetails(ZFTools.GetCustomerID(), PicNode.HouseGUID, GetCallBack);
        }
        Close();
    }

    /// <summary>
    /// Requires digits on both sides of one dot: "0.5" matches, while ".5", "1." and "-0.5" do not.
    /// </summary>
    private bool IsFloat(string str)
    {
        return Regex.IsMatch(str, @"^\d+\.\d+$");
    }

    /// <summary>
    /// Runs after both a Confirm upload and a re-upload from LoadResetPictureTexture.
    /// </summary>
    private void UpdateImageCallback(bool IsSuccess, UpdateImageWithFilterResponseData data)
    {
        if (data.IsOperationSuccess)
        {
            if (gameObject.activeSelf)
            {
                // Reloading the saved image resets the sliders and clears IsChanged. A pending
                // download is completed there.
                StartCoroutine(LoadPictureTexture(data.Result.ImageURL));
            }
            // In the 3D flow, every solution texture whose gUID matches the image ID gets the new
            // URLs, and the 2D and 3D undo records are flagged.
            if (IsIn3d)
            {
               foreach(var item in ShareMethods.currentProgramData.solutionTextures){
                    if(item.gUID == PicNode.imageID){
                        item.SmallImageUrl = data.Result.SmallImageURL;
                        item.downLoadAllUrl = data.Result.ImageURL;
                        item.downLoadUrl = data.Result.ImageURL;
                        if(ClickPhotoPanel.Instance!=null){
                            ClickPhotoPanel.Instance.updateMyURL(data.Result.ImageURL);
                        }
                    }
                }
                CHouse2D_UndoAndRedo.isRecordHave2D = true;
                CHous3D_UndoAndRedo.isRecordHave3D = true;
            }
            // These URLs become the source of later Share clicks and are passed to ClickPhotoPanel
            // on Close.
            url = data.Result.ImageURL;
            smallurl = data.Result.SmallImageURL;
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("保存成功"), 2.5f);
            if (IsShareBtn)
            {
                IsShareBtn = false;
                if (!string.IsNullOrEmpty(url))
                {
                    QrCodeManger.Instance.InitializeQC(url, "");
                }
                else
                {
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("地址有误,请重试"), 2.5f);
                }
            }
        }
        else
        {
            // A failed save consumes the share and download requests too.
            IsShareBtn = false;
            IsDownloadBtn = false;
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("保存失败"), 2.5f);
        }
        // The temporary JPG files are deleted and the loading panel closed whether the upload
        // succeeded or failed.
        ZFTools.DeleteAssetsFile(ZFTools.GetWindowsSaveFilePath() + "BigImage.jpg");
        ZFTools.DeleteAssetsFile(ZFTools.GetWindowsSaveFilePath() + "SmallImage.jpg");
        LoadingPanel.loadingPanel.closeLoading();
    }

    /// <summary>
    /// Only the first result entry is used.
    /// </summary>
    private void resetImageCallback(bool state, GetRenderProejctStatusReponseResultData data)
    {
        if (data.IsOperationSuccess)
        {
            if (data.Result[0] != null)
            {
                IsChanged = false;
                // The 3D flow only reloads the export image and patches matching solution
                // textures. The other flow downloads it and uploads it again as this image's file.
                if (IsIn3d)
                {
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine(LoadPictureTexture(data.Result[0].ExportImageUrl));
                    }
                   foreach(var item in ShareMethods.currentProgramData.solutionTextures){
                        if(item != null && item.gUID == PicNode.imageID){
                            item.SmallImageUrl = data.Result[0].ExportSmallImageUrl;
                            // Replaces downLoadAllUrl when it is already set and otherwise fills
                            // downLoadUrl, so only one of the two fields changes.
                            if(item.downLoadAllUrl != null && item.downLoadAllUrl.Length>0){
                                item.downLoadAllUrl = data.Result[0].ExportImageUrl;
                            }else{
                                item.downLoadUrl = data.Result[0].ExportImageUrl;
                            }
                        }
                    }
                    CHouse2D_UndoAndRedo.isRecordHave2D = true;
                    CHous3D_UndoAndRedo.isRecordHave3D = true;
                    LoadingPanel.loadingPanel.closeLoading();
                }
                else
                {
                    // The loading panel stays open here; UpdateImageCallback closes it after the
                    // re-upload.
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine(LoadResetPictureTexture(data.Result[0].ExportImageUrl));
                    }
                }
                ResetPhotoValue();
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("已恢复至原图"), 2.5f);

            }
            else
            {
                LoadingPanel.loadingPanel.closeLoading();
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("重置失败,请重试"), 2.5f);
            }
            
        }
        else
        {
            LoadingPanel.loadingPanel.closeLoading();
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("重置失败,请重试"), 2.5f);
        }
    }



    /// <summary>
    /// Handles the solution-detail request made when closing outside the 3D flow, and reopens the
    /// details panel with the stored solution ID.
    /// </summary>
    private void GetCallBack(bool state, GetHouseLayoutSolutionDetailReponseResultData data)
    {
        if (data.IsOperationSuccess)
        {
            if (data.Result == null)
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"), 2);
                return;
            }
            ViewSolutionsDetailsPanel panel = UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>();
            // OpenPanel can return null, in which case the panel is not initialized.
            if (panel != null)
                panel.Initialize(data.Result, Solutionid, true, false, false);
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 3);
        }
        ZFTools.CloseLoadingPanel();
    }

    /// <summary>
    /// Maps a percentage field onto the slider range 0–2 with 1 as neutral: 50 gives 1.5, -30 gives
    /// 0.7, and values outside ±100 clamp to 0 or 2. float.Parse throws on text the callers have
    /// not checked.
    /// </summary>
    public void SetSliderValueWithPer(Slider slider, InputField Field)
    {
        float value = float.Parse(Field.text);
        if (value >= -100 && value <= 100)
        {
            slider.value = value > 0 ? 1 + value / 100 : 1 - (-value / 100);
        }
        else
        {
            if (value < -100)
                slider.value = 0;
            else
                slider.value = 2;
        }
    }

    /// <summary>
    /// Maps a 0–1 field onto the slider by doubling it: 0.5 gives 1. Values outside the range clamp
    /// to 0.02 below zero and to 1.98 above one.
    /// </summary>
    public void SetSliderValueWithOne(Slider slider, InputField Field)
    {
        float value = float.Parse(Field.text);
        if (value >= 0 && value <= 1)
        {
            slider.value = value * 2;
        }
        else
        {
            // By this point the value is below 0 or above 1, so the 0.01 test only separates
            // negative from too-large input.
            if (value < 0.01f)
                slider.value = 0.02f;
            else
                slider.value = 1.98f;
        }
    }


    /// <summary>
    /// Inverse of SetSliderValueWithPer: slider 1.5 gives "50", slider 0.7 gives (1-0.7)×-100 =
    /// "-30", rounded to a whole number.
    /// </summary>
    public void SetFieldValueWithPer(Slider slider, InputField Field)
    {
        float value = slider.value > 1 ? (slider.value - 1) * 100 : (1 - slider.value) * (-100);
        Field.text = Math.Round(value, 0).ToString();
    }

    /// <summary>
    /// Inverse of SetSliderValueWithOne, rounded to two decimals: slider 1.37 gives "0.69".
    /// </summary>
    public void SetFieldValueWithOne(Slider slider, InputField Field)
    {
        float value = slider.value / 2;
        Field.text = Math.Round(value, 2).ToString();
    }

    /// <summary>
    /// Slider value 1 is neutral for all four shader inputs. Each change fires the slider listeners
    /// and so UpdateShader, which is why callers clear IsChanged afterwards.
    /// </summary>
    public void ResetPhotoValue()
    {
        LightSlider.value = 1;
        ContrastSlider.value = 1;
        SaturabilitySlider.value = 1;
        GradationSlider.value = 1;
        LightValue.text = "0";
        ContrastValue.text = "0";
        SaturabilityValue.text = "0";
        GradationValue.text = "0.5";
    }

    /// <summary>
    /// The four slider values are sent to the shader unchanged, with 1 as neutral for each.
    /// </summary>
    public void UpdateShader()
    {
        
        if (!IsChanged)
        {
            IsChanged = true;
        }
        ChangeMat.SetFloat("_Brightness", LightSlider.value);
        ChangeMat.SetFloat("_Saturation", SaturabilitySlider.value);
        ChangeMat.SetFloat("_Contrast", ContrastSlider.value);
        ChangeMat.SetFloat("_Gamma", GradationSlider.value);
        // Only one filtered texture is kept, so the previous one is released before rendering a
        // new one.
        for (int i = 0; i < RTs.Count; i++)
        {
            RenderTexture.ReleaseTemporary(RTs[i]);
        }
        RTs.Clear();
        if (RTpic != null && RTpic.Count > 0)
        {
            // Renders the unfiltered source through the material. Adjustments never stack on an
            // earlier filtered result.
            RenderTexture rt = RenderTexture.GetTemporary(RTpic[0].width, RTpic[0].height, 24);
            Graphics.Blit(RTpic[0], rt, ChangeMat);
            RTs.Add(rt);
            Photo.texture = rt;
        }
    }

    /// <summary>
    /// Reuses the cached material when it already uses the given shader. Otherwise it creates a new
    /// one marked DontSave, and returns null for a missing or unsupported shader.
    /// </summary>
    protected Material CheckShaderAndCreateMaterial(Shader shader, Material material)
    {
        if (shader == null)
            return null;

        if (shader.isSupported && material && material.shader == shader)
            return material;

        if (!shader.isSupported)
        {
            return null;
        }
        else
        {
            material = new Material(shader);
            material.hideFlags = HideFlags.DontSave;
            if (material)
                return material;
            else
                return null;
        }
    }

    /// <summary>
    /// Opens the panel for an image from the 3D flow. Sliders and the download button stay disabled
    /// until LoadPictureTexture succeeds.
    /// </summary>
    public void SetTexture(RoomImage node,System.Action<List<string>, int> callback)
    {
        IsIn3d= true;
        // Activated before StartCoroutine, which needs an active GameObject.
        gameObject.SetActive(true);
        LightSlider.enabled = false;
        ContrastSlider.enabled = false;
        SaturabilitySlider.enabled = false;
        GradationSlider.enabled = false;
        DownloadBtn.enabled = false;
        ResetPhotoValue();
        url = node.imagepath;
        PicNode = node;
        if (gameObject.activeSelf)
        {
            StartCoroutine(LoadPictureTexture(url));
        }
        DeleteCallBack = callback;
    }

    /// <summary>
    /// Opens the panel from solution details, building a RoomImage from the given IDs. Solutionid
    /// is kept for reopening the details panel.
    /// </summary>
    public void SetTexture(string imageUrl, string guid, int cloudrenderid, string solutionGuid, int solutionid)
    {
        IsIn3d= false;
        gameObject.SetActive(true);
        LightSlider.enabled = false;
        ContrastSlider.enabled = false;
        SaturabilitySlider.enabled = false;
        GradationSlider.enabled = false;
        DownloadBtn.enabled = false;
        ResetPhotoValue();
        url = imageUrl;
        PicNode = new RoomImage();
        PicNode.imageID = guid;
        PicNode.CloudRenderID = cloudrenderid;
        PicNode.HouseGUID = solutionGuid;
        Solutionid = solutionid;
        if (gameObject.activeSelf)
        {
            StartCoroutine(LoadPictureTexture(url));
        }
    }

    /// <summary>
    /// Only URLs starting with "http", in any case, are requested. Others wait one frame, then show
    /// an alert and upload a diagnostic string.
    /// </summary>
    private IEnumerator LoadPictureTexture(string url)
    {
        if(!string.IsNullOrEmpty(url) && url.ToLower().StartsWith("http"))
        {
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                // IsChanged is cleared after the reset, because the slider reset itself marks the
                // photo as edited.
                ResetPhotoValue();
                IsChanged = false;
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                PhotoTexture = tex;
                if (Photo != null)
                {
                    Photo.texture = PhotoTexture;
                    RenderTexture rt = RenderTexture.GetTemporary(PhotoTexture.width, PhotoTexture.height, 0, RenderTextureFormat.ARGB32);
                    RectTransform rect = Photo.transform.GetComponent<RectTransform>();
                    // Fits the image inside 1268×858. A 2000×1000 image gets 1268×634. A 2000×1800
                    // image first gets 1268×1141.2, which is too tall, so it becomes about
                    // 953×858. An 800×1200 image gets 572×858.
                    if (PhotoTexture.width > PhotoTexture.height)
                    {
                        rect.sizeDelta = new Vector2(maxVec.x, PhotoTexture.height * maxVec.x / PhotoTexture.width);
                        if (rect.sizeDelta.y > maxVec.y)
                        {
                            rect.sizeDelta = new Vector2(rect.sizeDelta.x * maxVec.y / rect.sizeDelta.y, maxVec.y);
                        }
                    }
                    else
                    {
                        rect.sizeDelta = new Vector2(PhotoTexture.width * maxVec.y / PhotoTexture.height, maxVec.y);
                        if (rect.sizeDelta.x > maxVec.x)
                        {
                            rect.sizeDelta = new Vector2(maxVec.x, rect.sizeDelta.y * maxVec.x / rect.sizeDelta.x);
                        }
                    }
                    if (ChangeMat != null)
                    {
                        // Caches the source in RTpic[0] for UpdateShader. If the material is null,
                        // the temporary texture is neither stored nor released here.
                        Graphics.Blit(PhotoTexture, rt, ChangeMat);

                        RTpic.Insert(0, rt);
                    }
                }
                LightSlider.enabled = true;
                ContrastSlider.enabled = true;
                SaturabilitySlider.enabled = true;
                GradationSlider.enabled = true;
                DownloadBtn.enabled = true;
                // Finishes a Download requested before the upload by saving the freshly reloaded
                // image.
                if (IsDownloadBtn)
                {
                    IsDownloadBtn = false;
                    SelectPicturePanel.Instance.SavePicture(PhotoTexture as Texture2D);
                }
                ZFTools.CloseLoadingPanel();
            }
            else
            {
                string str = "图片加载失败,请重试";
                PCController.pcController.showAlertMessage(str, 3);
                PCExampleClass example = new PCExampleClass();
                str = str + " ChangePhotoPanel - LoadPictureTexture - url: " + url;
                str = str + " UnityWebRequest error: " + request.error;
                example.UploadAppDiagnosisForError(str);
            }
            request.Dispose();
        }
        else
        {
            yield return null;
            string str = "图片加载失败,请重试";      
            PCController.pcController.showAlertMessage(str, 3);
            PCExampleClass example = new PCExampleClass();
            str = str + " PC ERROR - ChangePhotoPanel - LoadPictureTexture - url: " + url;
            example.UploadAppDiagnosisForError(str);
        }
    }

    /// <summary>
    /// Used by reset outside the 3D flow: downloads the exported original, shows it, writes the big
    /// and small JPGs and uploads them. The server copy is then replaced by the original.
    /// </summary>
    private IEnumerator LoadResetPictureTexture(string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D tex = DownloadHandlerTexture.GetContent(request);
            PhotoTexture = tex;
            if (Photo != null)
            {
                Photo.texture = PhotoTexture;
            }
            RenderTexture rt = RenderTexture.GetTemporary(PhotoTexture.width, PhotoTexture.height, 0);
            if (ChangeMat != null)
            {
                Graphics.Blit(PhotoTexture, rt, ChangeMat);
                RTpic.Insert(0, rt);
            }
            LightSlider.enabled = true;
            ContrastSlider.enabled = true;
            SaturabilitySlider.enabled = true;
            GradationSlider.enabled = true;
            byte[] BigImageBytes = tex.EncodeToJPG(100);
            List<string> PicPaths = new List<string>();
            PicPaths.Add(ZFTools.GetWindowsSaveFilePath() + "BigImage.jpg");
            PicPaths.Add(ZFTools.GetWindowsSaveFilePath() + "SmallImage.jpg");
            ZFTools.FileWrite(PicPaths[0], BigImageBytes);
            // Same 608-pixel-wide thumbnail rule as confirmBtnClick.
            byte[] smallImageBytes = ZFTools.ScaleTexture(tex, 608, (int)(tex.height * 608f / tex.width), true).EncodeToJPG(100);
            ZFTools.FileWrite(PicPaths[1], smallImageBytes);
            PCController.pcController.personUpdateImageWithFilter(PicNode.HouseGUID, PicNode.imageID, PicNode.imageID + ".jpg", PicNode.imageID + "_s.jpg", PicPaths, UpdateImageCallback);
        }
        else
        {
            string str = "图片加载失败,请重试";
            PCController.pcController.showAlertMessage(str, 3);
            PCExampleClass example = new PCExampleClass();
            str = str + " ChangePhotoPanel - LoadResetPictureTexture - url: " + url;
            str = str + " UnityWebRequest error: " + request.error;
            example.UploadAppDiagnosisForError(str);
        }
        request.Dispose();
    }


    /// <summary>
    /// Ends any running loads so they cannot write into the state cleared below. ClickPhotoPanel
    /// gets the latest URLs before they are set to null.
    /// </summary>
    public void Close()
    {
        StopAllCoroutines();
        transform.GetComponent<PanelMoveXEvent>().CloseWithAnmi();
        ClickPhotoPanel.Instance.RefreshImage(smallurl,url);
        // The sliders are reset first: moving them renders into RTs and marks the photo edited,
        // and both are cleared below.
        ResetPhotoValue();
        for (int i = 0; i < RTs.Count; i++)
        {
            RenderTexture.ReleaseTemporary(RTs[i]);
            RTs.Clear();
        }
        IsChanged = false;
        IsShareBtn = false;
        IsIn3d = false;
        Photo.texture = null;
        PhotoTexture = null;
        url = null;
        smallurl = null;
        PicNode = null;
        Solutionid = 0;
        // Releases every cached source texture, not just RTpic[0], since each load inserts a new
        // one.
        for (int i = 0; i < RTpic.Count; i++)
        {
            RenderTexture.ReleaseTemporary(RTpic[i]);
        }
        RTpic.Clear();
        RTs.Clear();
    }
}
