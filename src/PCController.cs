/*
 * Handles the server replies for loading, sharing and saving a house layout solution, and builds
 * the save request and the list of files to upload for a save. In a save, GetSaveRoomSolutionData
 * turns the solution dto into a request and uploadSolutionFilesBySolution gathers local image
 * paths plus a JSON dump of the dto. SaveSolutionCallBack then writes the returned file URLs back
 * into ShareMethods.currentProgramData, updates panels and the auto-save timer, and sends the log.
 * saveHouseLogToServerRequest carries text from request building through to that callback. Each
 * person* or checkVersion method stores the caller's callback in one field, calls UnityToService,
 * and forwards the deserialized reply with true or false, so a second call made before the first
 * replies replaces the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PCController : MonoBehaviour
{
	
	/// <summary>
	/// Reply handler for loading a solution's details. A successful reply with a Result opens
	/// ViewSolutionsDetailsPanel and fills it with that Result and the ID held by
	/// SaveWithSolutionPanel's Result. A successful reply with a null Result shows a tip and
	/// returns early, which skips the CloseLoadingPanel call at the end. The state argument is not
	/// read; only data.IsOperationSuccess picks the branch.
	/// </summary>
	void GetCallBack(bool state, GetHouseLayoutSolutionDetailReponseResultData data)
	{
		if (data.IsOperationSuccess)
		{
			if (data.Result == null)
			{
				// Shown for 2, in the same duration unit that showAlertMessage takes as showTimer.
				AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"), 2);
				return;
            }
			if (UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>()!=null)
			{
            // The ID comes from the Result of SaveWithSolutionPanel, so that panel's Result must
            // already be set when this reply arrives.
            UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Initialize(data.Result, UIManger.Instance.OpenPanel<SaveWithSolutionPanel>().Result.ID, true, false, false);
       
			}
			

        }
		else
		{
			// Failure branch: the server's own error text is shown for 3.
			AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage,3);
		}
		// Reached on success with a Result and on failure, so the loading panel is closed in both
		// of those cases.
		ZFTools.CloseLoadingPanel();
	}

	/// <summary>
	/// Reply handler for sharing a solution. The loading panel is closed first, so it is hidden
	/// whatever the outcome. Success needs both the transport state and IsOperationSuccess. The
	/// failure branch reads data.ErrorMessage even when state is false, so data must not be null
	/// here.
	/// </summary>
	void shareHouseCallBack(bool state, SaveRoomSolutionResponseData data)
	{

		ZFTools.CloseLoadingPanel();
		if (state && data.IsOperationSuccess)
		{
			//返回场景
			UIBaseManger.GetWindow<ShareHousePanel>().Close();
			// On success the share window is closed before the tip, and the early return keeps the
			// failure tip from also showing.
			showAlertMessage(MultilingualController.GetLocalizationStringByKey("分享成功"),3f);
			return; 
		}
		else
		{
			// The failure tip joins the localized prefix, a colon and the server message, for
			// example prefix + ":" + "timeout".
			showAlertMessage(MultilingualController.GetLocalizationStringByKey("分享失败")+":" + data.ErrorMessage,3f);
		}
	}

	/// <summary>
	/// Reply handler for a save. CallerEndTime is stamped before any UI work, so the logged time
	/// stops when the reply arrives. The success branch updates membership and device state, maps
	/// uploaded URLs back onto the textures, and shows the success tip. The failure branch logs the
	/// error. The tail after both branches always re-enables the save button, may end the process,
	/// sends the log, restarts the auto-save countdown, and handles the fac-hard tip.
	/// </summary>
	void SaveSolutionCallBack(bool state, SaveRoomSolutionResponseData data)
	{
		saveHouseLogToServerRequest.CallerEndTime = System.DateTime.Now;
		if (state && data.IsOperationSuccess)
		{
            // The edit dialog is closed only for a manual save with saveStatus 1 in the Design
            // scene. An auto-save leaves whatever dialog the user has open.
            if (saveStatus == 1 && ZFTools.IsCurrentScene(MainScenceType.Design) && !AutoSave.autoSaving)
            {
                if (UIBaseManger.GetWindow<SaveWithEditPanel>() != null)
                {
					UIBaseManger.GetWindow<SaveWithEditPanel>().Close();
                }
            }
            //设置到期状态
            ZFTools.IsMemberShipOn = data.Result.IsYZAppMemberShipExpired;

            //是否显示房间面积不足
            if (!ZFTools.IsMemberShipOn)
            {
                // When the flag just set from the reply is false, any open RoomFullTipPanel is
                // closed.
                if (UIBaseManger.GetWindow<RoomFullTipPanel>() != null)
                {
                    UIBaseManger.GetWindow<RoomFullTipPanel>().Close();
                }
            }


            // When the account is not bound to this device, the logoff request and the alert start
            // together. The method does not return here, so the rest of the success steps still
            // run behind the alert. NewDeviceLogoffCallback clears the stored login data once the
            // logoff succeeds.
            if (!data.Result.isBindCurDevice)
            {
                // The flag stays true while the alert is open and is set back to false only by the
                // alert's button callback below.
                showUnBindCurDeviceAlert = true;
                //绑定其他设备提示相应
                pcController.PersonNewDeviceLogoff(AppIDType.YZAapp, NewDeviceLogoffCallback);
                //提示框
                GlobalAlterPanel.Instance.Open(@MultilingualController.getMultilingualByKey("您的账户在另一个电脑登录") + "\n<color=#FF0000><size=18>" + @MultilingualController.getMultilingualByKey("请勿把账号借于他人使用，避免系统判定为盗号，导致账号冻结") + "</size></color>",
                    null, MultilingualController.GetLocalizationStringByKey("我知道了"), "", (bool isConfirm) =>
                    {
                        // Confirming the alert clears the flag, marks backExitDesign and leaves
                        // the 3D design for the homepage.
                        showUnBindCurDeviceAlert = false;
                        backExitDesign = true;
                        CUserInterface.userInterface.fnClickHomepageLeave3D();
                    });

            }
            // A client that exists only locally has ID 0. When its GUID matches the SolutionUser
            // the server returned, the server's SolutionUserID is stored locally. Example: local
            // GUID g1 with ID 0, reply SolutionUser GUID g1 with SolutionUserID 57, so the stored
            // ID becomes 57. The next GetSaveRoomSolutionData call then stops attaching the full
            // client record, because it does that only when the ID is 0.
            var localClientData = ZFTools.GetCurSelectClientDataJsonStr();
			if (localClientData != null && localClientData.ID == 0 && data.Result.SolutionUser != null && localClientData.ID == 0 && localClientData.GUID == data.Result.SolutionUser.GUID)
			{
				localClientData.ID = data.Result.SolutionUser.SolutionUserID;
				ZFTools.SetCurSelectClientDataJsonStr(localClientData);
			}
			// Writes uploaded file URLs back onto the current program's textures. A key equal to
			// the texture gUID sets both full-image URLs, and a key of gUID + "_s" sets the
			// thumbnail. These are the same keys GetSaveRoomSolutionData sends as ImageFileKey and
			// SmallImageFileKey. Example: for gUID abc, key abc sets downLoadUrl and key abc_s
			// sets SmallImageUrl. Entries with an empty Url are skipped, so the texture keeps its
			// previous value.
			foreach (var item in ShareMethods.currentProgramData.solutionTextures)
			{
				if (item == null)
					continue;
				// Thumbnail key built the same way as SmallImageFileKey in
				// GetSaveRoomSolutionData.
				var thumbnailKey = item.gUID + "_s";
				foreach (var uploadTexture in data.Result.UploadedFileUrls)
				{
					if (uploadTexture.Key == item.gUID && !string.IsNullOrEmpty(uploadTexture.Url))
					{
						// If the returned URL begins with http, the next save sends it as ImageUrl
						// and does not list the file for upload again.
						item.downLoadUrl = uploadTexture.Url;
						item.downLoadAllUrl = uploadTexture.Url;
					}
					else if (uploadTexture.Key == thumbnailKey && !string.IsNullOrEmpty(uploadTexture.Url))
					{
						item.SmallImageUrl = uploadTexture.Url;
					}
				}
			}

			CUserInterface.userInterface.fnSaveProgramDataSuccess();
			addLogMessage("SaveSolutionCallBack end IsRenderSave = " + IsRenderSave + " AutoSave.autoSaving = " + AutoSave.autoSaving);

            // A render-triggered save shows no tip and only clears IsRenderSave. An auto-save
            // shows a short tip with duration 1. A manual save uses showAlertMessage's default of
            // 3.
            if (IsRenderSave)
            {
                IsRenderSave = false;
            }
            else
            {
                if (AutoSave.autoSaving)
                {
                    showAlertMessage(MultilingualController.GetLocalizationStringByKey("保存成功"), 1);
                }
                else
                {
                    showAlertMessage(MultilingualController.GetLocalizationStringByKey("保存成功"));
                }
            }
			// 关闭转圈           
			if (LoadingPanel.loadingPanel != null && !AutoSave.autoSaving && LoadingPanel.loadingPanel.gameObject.activeSelf)
				LoadingPanel.loadingPanel.closeLoading();
			// Parameters already holds text appended while the request was built, for example the
			// SolutionUserGUID, so the outcome is put in front of it.
			saveHouseLogToServerRequest.Parameters = "SaveSolutionCallBack Success ." + saveHouseLogToServerRequest.Parameters;
            addLogMessage("SaveSolutionCallBack end 222");
        }
		else
		{
			// toServerErrorAlert returns a string that goes into the log as the error code. Unlike
			// the success branch, this branch closes the loading panel even during an auto-save.
			string strError = toServerErrorAlert(data, "SaveHouseLayoutSolution");
			saveHouseLogToServerRequest.Parameters = "SaveSolutionCallBack error =" + data.ErrorMessage + " errorCode =  " + strError + " Parameters = " + saveHouseLogToServerRequest.Parameters;
			// 关闭转圈           
			if (LoadingPanel.loadingPanel != null && LoadingPanel.loadingPanel.gameObject.activeSelf)
				LoadingPanel.loadingPanel.closeLoading();
		}
		

		
		// The save button is re-enabled after both success and failure.
		if (UIBaseManger.GetWindow<TopOpratePanel>()!=null)
		{
            UIBaseManger.GetWindow<TopOpratePanel>().setSaveBtnStatus(true);

        }
		

		addLogMessage("SaveSolutionCallBack end 333");
		// When the build panel asks to exit, the process is killed right here, after the save
		// reply. The log send and the auto-save reset below then do not run.
		if (UIBaseManger.GetWindow<NewBuildPanel>() != null)
		{
			//是否退出应用
			if (UIBaseManger.GetWindow<NewBuildPanel>().IsExitPCApp)
				System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
		addLogMessage("SaveSolutionCallBack end 444");
		// The log is sent only when callAPISendLog is set. EndTime is stamped just before sending,
		// so it can differ from CallerEndTime by the time the UI steps took.
		if (UnityToService.unityToService != null && UnityToService.callAPISendLog)
		{
			saveHouseLogToServerRequest.EndTime = System.DateTime.Now;
			UnityToService.unityToService.SendLogToServer(saveHouseLogToServerRequest, SendLogToServerSuccessCallback, SendLogToServerFailCallback);
		}
		addLogMessage("SaveSolutionCallBack end 555");
		// Runs on both outcomes, so a failed save also restarts the auto-save countdown from 0.
		if (AutoSave.autoSaving)
			AutoSave.autoSaving = false;
		AutoSave.beginAutoSaveTime = true;
		AutoSave.autoSaveCurTimer = 0;
		addLogMessage("SaveSolutionCallBack end 666");
		// After a save as fac-hard, isDisplayFacHard is cleared. If the tip is still visible,
		// closeFacHardTip runs as a coroutine on this MonoBehaviour with argument 5.
		if (DrawRoomScript.drawRoomScript != null &&  DrawRoomScript.drawRoomScript.isSaveAsFacHard )
		{
            DrawRoomScript.drawRoomScript.isDisplayFacHard = false;
            if (UIBaseManger.GetWindow<TopOpratePanel>() != null && UIBaseManger.GetWindow<TopOpratePanel>().facHardTip.activeSelf)
            {
                StartCoroutine(UIBaseManger.GetWindow<TopOpratePanel>().closeFacHardTip(5));
            }
        }
        
    }
    /// <summary>
    /// Reply to the logoff that SaveSolutionCallBack requests when the account is bound elsewhere.
    /// On success it clears the selected client, sets the customer ID to 0, and empties the stored
    /// login JSON and login GUID. On failure it only shows the server message for 2.5, so the local
    /// login data stays in place.
    /// </summary>
    private void NewDeviceLogoffCallback(bool isSuccess, defaultAddData data)
    {
        if (isSuccess && data.IsOperationSuccess)
        {
            ZFTools.DeleteCurSelectClientData();
            ZFTools.SetCustomerID(0);
            ZFTools.SetCurSelectClientDataJsonStr(null);
            ZFTools.SetLoginD3UserDataJsonStr("");
            ZFTools.SetLoginGUID("");
            return;
        }
        AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 2.5f);
    }

	/// <summary>
	/// Passed to SendLogToServer. Its body is empty, so the result of sending the log is not acted
	/// on.
	/// </summary>
	void SendLogToServerSuccessCallback(string callBackStr, string userInfoStr = "")
	{
	}

	/// <summary>
	/// Failure counterpart passed to SendLogToServer, also with an empty body.
	/// </summary>
	void SendLogToServerFailCallback(string callBackStr, string userInfoStr = "")
	{
	}

	/// <summary>
	/// Builds the save request from the solution dto and the selected client. Textures whose
	/// RoomGUID names a live room go into that room's Images. All other textures go into the
	/// solution-level Images. One hasMainPhoto flag runs through both stages, so a forced main
	/// image is added at most once per request. Missing image fields in dto are set to empty
	/// strings along the way.
	/// </summary>
	private SaveHouseSolutionRequestData GetSaveRoomSolutionData(HouseLayoutSolutionDto dto, ClientsResponseData clientData)
	{
		SaveHouseSolutionRequestData saveHouseSolutionRequestData = new SaveHouseSolutionRequestData();

		saveHouseSolutionRequestData.SolutionUserGUID = clientData.GUID;

		// Appends to the log text that SaveSolutionCallBack later prefixes with the outcome.
		saveHouseLogToServerRequest.Parameters = saveHouseLogToServerRequest.Parameters + " SolutionUserGUID = " + clientData.GUID;

		//当只有GU为客联过来的CE数据，ID为0，需要调用接口保存客联数据。
		if (clientData.ID == 0)
			saveHouseSolutionRequestData.SolutionUser = clientData;
		// The customer ID is read from ZFTools, not from clientData.
		saveHouseSolutionRequestData.CutomerID = ZFTools.GetCustomerID();

		saveHouseSolutionRequestData.Authority = 0;
		saveHouseSolutionRequestData.DecorationStyle = dto.decorationStyleCode;
		saveHouseSolutionRequestData.GUID = dto.gUID;
		// The dto gUID is also the file name (gUID + ".txt") that uploadSolutionFilesBySolution
		// writes the JSON dump under.
		saveHouseSolutionRequestData.JsonFileKey = dto.gUID;

		saveHouseSolutionRequestData.Images = new List<SaveRoomRequesImagesData>();

		bool hasMainPhoto = false;
		// A room counts as live when it is not null and its DeleteStatus is not 1.
		List<string> liveRoomGUIDs = new List<string>();
		foreach (var mRoom in dto.RoomList)
		{
			if (mRoom != null && mRoom.DeleteStatus != 1)
			{
				liveRoomGUIDs.Add(mRoom.gUID);
			}
		}
		// Example: room A is live and room B has DeleteStatus 1. A texture in A is skipped here,
		// but its main flag is still counted. A texture in B, or one with an empty RoomGUID, goes
		// into the solution-level Images.
		for (int i = 0; i < dto.solutionTextures.Count; i++)
		{
			if (!string.IsNullOrEmpty(dto.solutionTextures[i].RoomGUID) && liveRoomGUIDs.Contains(dto.solutionTextures[i].RoomGUID))
			{
				if (dto.solutionTextures[i].isMainPhoto)
				{
					hasMainPhoto = true;
				}
				continue;
			}
			SaveRoomRequesImagesData saveRoomRequesImagesData = new SaveRoomRequesImagesData();
			saveRoomRequesImagesData.CloudRenderProgress = dto.solutionTextures[i].CloudRenderProgress;
			saveRoomRequesImagesData.GUID = dto.solutionTextures[i].gUID;
			saveRoomRequesImagesData.IsMainImage = dto.solutionTextures[i].isMainPhoto;
			if (saveRoomRequesImagesData.IsMainImage)
			{
				hasMainPhoto = true;
			}
			saveRoomRequesImagesData.Type = dto.solutionTextures[i].Type;
			saveRoomRequesImagesData.CloudRenderID = dto.solutionTextures[i].CloudRenderID;
			if (!string.IsNullOrEmpty(dto.solutionTextures[i].downLoadUrl))
			{
				if (dto.solutionTextures[i].downLoadUrl.ToLower().IndexOf("http") != 0 && !string.IsNullOrEmpty(dto.solutionTextures[i].downLoadUrl))
				{
					saveRoomRequesImagesData.ImageFileKey = dto.solutionTextures[i].gUID;
					saveRoomRequesImagesData.ImageUrl = "";
				}
				else
				{
					saveRoomRequesImagesData.ImageFileKey = "";
					saveRoomRequesImagesData.ImageUrl = dto.solutionTextures[i].downLoadUrl;
				}
			}
			else
			{
				saveRoomRequesImagesData.ImageFileKey = "";
				saveRoomRequesImagesData.ImageUrl = "";
				dto.solutionTextures[i].downLoadUrl = "";
			}
			// Same split for the thumbnail, but the file key is gUID + "_s". SaveSolutionCallBack
			// looks up that same key.
			if (!string.IsNullOrEmpty(dto.solutionTextures[i].SmallImageUrl))
			{
				int smallUrlHttpIndex = dto.solutionTextures[i].SmallImageUrl.ToLower().IndexOf("http");
				saveRoomRequesImagesData.SmallImageFileKey = "";
				if (smallUrlHttpIndex != 0 && !string.IsNullOrEmpty(dto.solutionTextures[i].SmallImageUrl))
				{
					saveRoomRequesImagesData.SmallImageFileKey = dto.solutionTextures[i].gUID + "_s";
					saveRoomRequesImagesData.SmallImageUrl = "";
				}
				else
				{
                    saveRoomRequesImagesData.SmallImageFileKey = "";
                    saveRoomRequesImagesData.SmallImageUrl = dto.solutionTextures[i].SmallImageUrl;
				}
			}
			else
			{
				saveRoomRequesImagesData.SmallImageFileKey = "";
				saveRoomRequesImagesData.SmallImageUrl = "";
				dto.solutionTextures[i].SmallImageUrl = "";
			}

			saveHouseSolutionRequestData.Images.Add(saveRoomRequesImagesData);
		}
		// If no texture anywhere, including room-attached ones, was marked main, the first
		// solution-level image is flagged as main. Only the request is changed; the dto flag stays
		// false.
		if (!hasMainPhoto && saveHouseSolutionRequestData.Images.Count > 0)
		{
			hasMainPhoto = true;
			saveHouseSolutionRequestData.Images[0].IsMainImage = true;
		}
        saveHouseSolutionRequestData.Introduction = MultilingualController.GetLocalizationStringByKey("方案简介");

        saveHouseSolutionRequestData.CADJsonFileKey = "";

		// An empty name takes the default from ShareMethods. A given name is also stored in
		// effectName, which is left untouched in the default case.
		if (string.IsNullOrEmpty(dto.name))
        {
            saveHouseSolutionRequestData.Name = ShareMethods.GetHouseLayoutSolutionDefName(); 
        }
		else
		{
			effectName = dto.name;
            saveHouseSolutionRequestData.Name = effectName;
        }

		saveHouseSolutionRequestData.ProviderType = dto.ProviderType;
        saveHouseSolutionRequestData.ProviderVersion = dto.ProviderVersion;
        saveHouseSolutionRequestData.IntentStatus = 1;
		saveHouseSolutionRequestData.SolutionRangeType = CurrentRangeType;
		saveHouseSolutionRequestData.Rooms = new List<SaveRoomRequestRoomsData>();
		// Every RoomList entry is sent here, without the DeleteStatus filter used above. So a
		// texture of a room with DeleteStatus 1 appears both in the solution-level Images and in
		// that room's Images.
		foreach (var item in dto.RoomList)
		{
			SaveRoomRequestRoomsData roomRequestRoomsData = new SaveRoomRequestRoomsData();
			roomRequestRoomsData.GUID = item.gUID;
			roomRequestRoomsData.StyleID = item.roomStyleID;
			roomRequestRoomsData.ProductIDs = item.Products;
			roomRequestRoomsData.ProductGroups = new List<SaveRoomRequestProductGroupsData>();
			roomRequestRoomsData.Images = new List<SaveRoomRequesImagesData>();
			// Room images use the same local-or-remote split as the solution-level images, matched
			// by RoomGUID.
			foreach (var itemImage in dto.solutionTextures)
			{
				if (itemImage.RoomGUID == roomRequestRoomsData.GUID)
				{

					SaveRoomRequesImagesData saveRoomRequesImagesData = new SaveRoomRequesImagesData();
					saveRoomRequesImagesData.CloudRenderProgress = itemImage.CloudRenderProgress;
					saveRoomRequesImagesData.GUID = itemImage.gUID;
					saveRoomRequesImagesData.IsMainImage = itemImage.isMainPhoto;
					if (saveRoomRequesImagesData.IsMainImage)
					{
						hasMainPhoto = true;
					}
					saveRoomRequesImagesData.Type = itemImage.Type;
					saveRoomRequesImagesData.CloudRenderID = itemImage.CloudRenderID;
					if (!string.IsNullOrEmpty(itemImage.downLoadUrl))
					{
						if (itemImage.downLoadUrl.ToLower().IndexOf("http") != 0 && !string.IsNullOrEmpty(itemImage.downLoadUrl))
						{
							saveRoomRequesImagesData.ImageFileKey = itemImage.gUID;
							saveRoomRequesImagesData.ImageUrl = "";
						}
						else
						{
							saveRoomRequesImagesData.ImageFileKey = "";
							saveRoomRequesImagesData.ImageUrl = itemImage.downLoadUrl;
						}
					}
					else
					{
						saveRoomRequesImagesData.ImageFileKey = "";
						saveRoomRequesImagesData.ImageUrl = "";
						itemImage.downLoadUrl = "";
					}
					if (!string.IsNullOrEmpty(itemImage.SmallImageUrl))
					{
						int smallUrlHttpIndex = itemImage.SmallImageUrl.ToLower().IndexOf("http");
						saveRoomRequesImagesData.SmallImageFileKey = "";
						if (smallUrlHttpIndex != 0 && !string.IsNullOrEmpty(itemImage.SmallImageUrl))
						{
							saveRoomRequesImagesData.SmallImageFileKey = itemImage.gUID + "_s";
							saveRoomRequesImagesData.SmallImageUrl = "";
						}
						else
						{
							saveRoomRequesImagesData.SmallImageFileKey = "";
							saveRoomRequesImagesData.SmallImageUrl = itemImage.SmallImageUrl;
						}
					}
					else
					{
						saveRoomRequesImagesData.SmallImageFileKey = "";
						saveRoomRequesImagesData.SmallImageUrl = "";
						itemImage.SmallImageUrl = "";
					}
					roomRequestRoomsData.Images.Add(saveRoomRequesImagesData);
				}
			}
			// hasMainPhoto carries over from earlier stages, so only the first room that has
			// images can receive a forced main. Example: no main anywhere, no solution-level
			// images, room 1 with 0 images and room 2 with 2. Room 2's first image becomes main,
			// and room 3 is left as it is.
			if (!hasMainPhoto && roomRequestRoomsData.Images.Count > 0)
			{
				hasMainPhoto = true;
				roomRequestRoomsData.Images[0].IsMainImage = true;
			}
			roomRequestRoomsData.UploadTextureColorsReplacementResults = new List<SaveRoomRequesTextrueResultData>();
			// Each room gets one result for every entry in dto.roomProSubTexs, not only the
			// entries for that room.
			foreach (var itemTexture in dto.roomProSubTexs)
			{
				SaveRoomRequesTextrueResultData roomRequesTextrueResultData = new SaveRoomRequesTextrueResultData();
				roomRequesTextrueResultData.GUID = itemTexture.gUID;
				roomRequesTextrueResultData.TargetGUIDs = itemTexture.roomProductGUID;
				// If MakeupID does not parse, TryParse leaves TextureID at 0.
				int.TryParse(itemTexture.MakeupID, out roomRequesTextrueResultData.TextureID);
				roomRequestRoomsData.UploadTextureColorsReplacementResults.Add(roomRequesTextrueResultData);
			}
			roomRequestRoomsData.Products = new List<SaveRoomRequestProductsData>();
			foreach (var itemProducts in dto.ProductsList)
			{
				if (itemProducts.RoomGUID == roomRequestRoomsData.GUID)
				{
					SaveRoomRequestProductsData saveRoomRequestProductsData = new SaveRoomRequestProductsData();
                    saveRoomRequestProductsData.Count = itemProducts.count;
                    saveRoomRequestProductsData.GUID = "";
                    int priceID = 0;
                    // PriceID is set only for a positive integer. For example "15" gives 15, while
                    // "0", "" or "abc" give null.
                    if (int.TryParse(itemProducts.productPriceID, out priceID) && priceID > 0)
                    {
                        saveRoomRequestProductsData.PriceID = priceID;
                    }
                    else
                    {
                        saveRoomRequestProductsData.PriceID = null;
                    }

					saveRoomRequestProductsData.ProductID = itemProducts.productID;
					roomRequestRoomsData.Products.Add(saveRoomRequestProductsData);
				}
			}
			roomRequestRoomsData.Name = item.name;
            if (string.IsNullOrEmpty(roomRequestRoomsData.Name))
            {
                roomRequestRoomsData.Name = MultilingualController.GetLocalizationStringByKey("未命名");
            }
			// Same value as set at the top of the loop; both come from item.gUID.
			roomRequestRoomsData.GUID = item.gUID;
			roomRequestRoomsData.JsonFileKey = "";

			saveHouseSolutionRequestData.Rooms.Add(roomRequestRoomsData);
		}

        saveHouseSolutionRequestData.AIRooms = new List<SaveRoomRequestAIRoomsData>();
		// The AIRooms list is always sent, empty when dto has none.
		if (dto.AiRooms != null&& dto.AiRooms.Count>0)
		{
			foreach (var item in dto.AiRooms)
			{
				SaveRoomRequestAIRoomsData ai = new SaveRoomRequestAIRoomsData();
				ai.ProRelationJson = item.ProRelationJson;
				ai.GUID = item.GUID;
				ai.StyleID = item.StyleID;
				ai.RoomType = item.RoomType;
				ai.Products = item.ProductIDs;
				bool isMain = false;
				// The first image whose isMainPhoto is the string "1" supplies both URLs.
				// Otherwise the first image does. With no images the URL fields stay unset, and
				// item.Images must not be null.
				foreach (var img in item.Images)
				{
					if (img.isMainPhoto == "1")
					{
						isMain = true;
						ai.ImageUrl = img.downLoadUrl;
						ai.SmallImageUrl = img.SmallImageUrl;
						break;
					}
				}
				if (!isMain && item.Images.Count > 0)
				{
					ai.ImageUrl = item.Images[0].downLoadUrl;
					ai.SmallImageUrl = item.Images[0].SmallImageUrl;
				}
				ai.SolutionGUID = item.SolutionGUID;
				saveHouseSolutionRequestData.AIRooms.Add(ai);
			}
		}

		saveHouseSolutionRequestData.SolutionLayoutType = dto.solutionLayoutTypeCode;
        // The upload type is always sent as 1 from this builder.
        saveHouseSolutionRequestData.SolutionUploadType = 1;
        return saveHouseSolutionRequestData;
	}

	/// <summary>
	/// Lists the paths to upload for a save. It takes texture and thumbnail URLs that do not start
	/// with http, which are local files, then writes the whole dto as JSON to gUID + ".txt" and
	/// adds that path. On the macOS editor and player the path comes from ReturnPanoramaChoosePath
	/// instead.
	/// </summary>
	private List<string> uploadSolutionFilesBySolution(HouseLayoutSolutionDto dto)
	{
		List<string> fileList = new List<string>();
		foreach (var item in dto.solutionTextures)
		{
			if (!string.IsNullOrEmpty(item.downLoadUrl) && item.downLoadUrl.ToLower().IndexOf("http") != 0)
			{
				fileList.Add(item.downLoadUrl);
			}
			if (!string.IsNullOrEmpty(item.SmallImageUrl) && item.SmallImageUrl.ToLower().IndexOf("http") != 0)
			{
				fileList.Add(item.SmallImageUrl);
			}
		}
		// The JSON captures dto as it is at this moment, including any fields
		// GetSaveRoomSolutionData has already reset to "".
		string roomData = Newtonsoft.Json.JsonConvert.SerializeObject(dto);
		string dataPath = ShareMethods.ReturnChoosePath(dto.gUID + ".txt", ShareMethods.currentProgramData.id.ToString());
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			dataPath = ShareMethods.ReturnPanoramaChoosePath(dto.gUID + ".txt", ShareMethods.currentProgramData.id.ToString());
		}
		ShareMethods.CreateU3dLogFile(dataPath, roomData);
		fileList.Add(dataPath);

		foreach (var item in dto.roomProSubTexs)
		{
			// Here an entry is added when its URL does begin with http, the reverse of the texture
			// test above. Entries with DeleteStatus 1 and null entries are skipped.
			if (item != null && item.DeleteStatus != 1 && !string.IsNullOrEmpty(item.GuiZaoNiTuAnImageURL) && item.GuiZaoNiTuAnImageURL.ToLower().IndexOf("http") == 0)
			{
				fileList.Add(item.GuiZaoNiTuAnImageURL);
			}
		}
		return fileList;
	}




	/// <summary>
	/// 获取APP 简介
	/// </summary>
	/// <param name="callback"></param>
	public void personGetIntroduction(PCController.personGetIntroductionCallback callback)
	{
		// The callback is kept in a field until the service answers. The success and fail handlers
		// below read that field, not this argument.
		mypersonGetIntroductionCallback = callback;
		UnityToService.unityToService.GetIntroducitonService(PersonalGetIntroductionSuccessCallback, PersonalGetIntroductionFailCallback);
	}
	/// <summary>
	/// When no callback is stored, the reply is dropped without being parsed.
	/// </summary>
	void PersonalGetIntroductionSuccessCallback(string str, string userInfoStr = "")
	{
		if (mypersonGetIntroductionCallback != null)
		{
			GetIntroductionReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetIntroductionReponseData>(str);
			mypersonGetIntroductionCallback(true, data);
		}
	}
	/// <summary>
	/// The failure text is parsed as the same response type, so the service is expected to return
	/// JSON on failure too. Invalid JSON makes DeserializeObject throw before the callback runs.
	/// </summary>
	void PersonalGetIntroductionFailCallback(string str, string userInfoStr = "")
	{
		if (mypersonGetIntroductionCallback != null)
		{
			GetIntroductionReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetIntroductionReponseData>(str);
			mypersonGetIntroductionCallback(false, data);
		}
	}


	/// <summary>
	/// Shared tip helper; the duration defaults to 3.
	/// </summary>
	public void showAlertMessage(string alert, float showTimer = 3)
	{
          AlertGlobalTipPanel.Instance.ShowTipsMessgae(alert, showTimer);
     }

    /// <summary>
    /// Marks reminder remindID as read. Both reply paths parse defaultData and differ only in the
    /// bool they pass on.
    /// </summary>
    public void personReadReminder(int remindID, PCController.personReadReminderCallback callback)
    {
        mypersonReadReminderCallback = callback;
        UnityToService.unityToService.ReadReminderService(remindID, PersonalReadReminderSuccessCallback, PersonalReadReminderFailCallback);
    }

    void PersonalReadReminderSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonReadReminderCallback != null)
        {
            defaultData readReminderReponseData = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonReadReminderCallback(true, readReminderReponseData);
        }
    }
    void PersonalReadReminderFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonReadReminderCallback != null)
        {
            defaultData readReminderReponseData = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonReadReminderCallback(false, readReminderReponseData);
        }
    }





	/// <summary>
	/// Asks the service for version data. Both reply paths forward a CheckVersionReposneData.
	/// </summary>
	public void checkVersion(checkVersionCallback callback)
	{
		myCheckVersionCallback = callback;
		UnityToService.unityToService.checkVersionService(checkVersionSuccessCallback, checkVersionFailCallback);
	}
	void checkVersionSuccessCallback(string str, string userInfoStr = "")
	{
		if (myCheckVersionCallback != null)
		{
			CheckVersionReposneData dataRes = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckVersionReposneData>(str);
			myCheckVersionCallback(true, dataRes);
		}
	}
	void checkVersionFailCallback(string str, string userInfoStr = "")
	{
		if (myCheckVersionCallback != null)
		{
			CheckVersionReposneData dataRes = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckVersionReposneData>(str);
			myCheckVersionCallback(false, dataRes);
		}
	}


	/// <summary>
	/// 点击发送客户咨询接口
	/// </summary>
	public void personOMCustomerEnquiry(string phoneNumber, string Name, personOMCustomerEnquiryCallback callback)
	{
		// Sends the phone number and name through as given, with no checks here.
		mypersonOMCustomerEnquiryCallback = callback;
		UnityToService.unityToService.OMCustomerEnquiryService(phoneNumber, Name, personOMCustomerEnquirySuccessCallback, personOMCustomerEnquiryFailCallback);
	}
	void personOMCustomerEnquirySuccessCallback(string str, string userInfoStr = "")
	{
		if (mypersonOMCustomerEnquiryCallback != null)
		{
			defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
			mypersonOMCustomerEnquiryCallback(true, data);
		}
	}
	void personOMCustomerEnquiryFailCallback(string str, string userInfoStr = "")
	{
		if (mypersonOMCustomerEnquiryCallback != null)
		{
			defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
			mypersonOMCustomerEnquiryCallback(false, data);
		}
	}

    /// <summary>
    /// 获取绑定设备列表
    /// </summary>
    public void personGetAllBindDeviceList(personGetAllBindDeviceListCallback callback)
    {
        // Both reply paths forward a GetAllBindDeviceListReponseData, with true only on the
        // success path.
        mypersonGetAllBindDeviceListCallback = callback;
        UnityToService.unityToService.GetAllBindDeviceListService(personGetAllBindDeviceListSuccessCallback, personGetAllBindDeviceListFailCallback);
    }
    void personGetAllBindDeviceListSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetAllBindDeviceListCallback != null)
        {
            GetAllBindDeviceListReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetAllBindDeviceListReponseData>(str);
            mypersonGetAllBindDeviceListCallback(true, data);
        }
    }
    void personGetAllBindDeviceListFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetAllBindDeviceListCallback != null)
        {
            GetAllBindDeviceListReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetAllBindDeviceListReponseData>(str);
            mypersonGetAllBindDeviceListCallback(false, data);
        }
    }


    /// <summary>
    /// 解绑设备客
    /// </summary>
    public void personUnbindingDevice(string UnbindingDeviceID, personUnbindingDeviceCallback callback)
    {
        // The device ID string is passed to the service unchanged.
        mypersonUnbindingDeviceCallback = callback;
        UnityToService.unityToService.UnbindingDeviceService(UnbindingDeviceID, personUnbindingDeviceSuccessCallback, personUnbindingDeviceFailCallback);
    }
    void personUnbindingDeviceSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonUnbindingDeviceCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUnbindingDeviceCallback(true, data);
        }
    }
    void personUnbindingDeviceFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonUnbindingDeviceCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUnbindingDeviceCallback(false, data);
        }
    }

    //实时获取方案分类

    public void personCategoryMeta(int purpose, bool CanUseIn3D, int? clientMenuData, persontCategoryMetaCallback callback)
    {
        // purpose, CanUseIn3D and the nullable clientMenuData go to the service as given. A null
        // clientMenuData is not replaced here.
        mypersontCategoryMetaCallback = callback;
        UnityToService.unityToService.CategoryMetaService(purpose, CanUseIn3D, clientMenuData, PersonalCategoryMetaSuccessCallback, PersonalCategoryMetaFailCallback);
    }
    void PersonalCategoryMetaSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersontCategoryMetaCallback != null)
        {
            CategoryMetaReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<CategoryMetaReponseData>(str);
            mypersontCategoryMetaCallback(true, data);
        }
    }
    void PersonalCategoryMetaFailCallback(string str, string userInfoStr = "")
    {
        if (mypersontCategoryMetaCallback != null)
        {
            CategoryMetaReponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<CategoryMetaReponseData>(str);
            mypersontCategoryMetaCallback(false, data);
        }
    }
    //更新资料喜好分类偏好
    public void personUpdateRangeType(int rangeType, personUpdateRangeTypeCallback callback)
    {
        // rangeType is sent as given. CurrentRangeType, which the save request uses, is not
        // changed here.
        mypersonUpdateRangeTypeCallback = callback;
        UnityToService.unityToService.UpdateRangeTypeSerivece(rangeType, PersonalUpdateRangeTypeSuccessCallback, PersonalUpdateRangeTypeFailCallback);
    }
    void PersonalUpdateRangeTypeSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonUpdateRangeTypeCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUpdateRangeTypeCallback(true, data);
        }
    }
    void PersonalUpdateRangeTypeFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonUpdateRangeTypeCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUpdateRangeTypeCallback(false, data);
        }
    }
    //实时更新设计中心设置

    public void personUpdateCustomerPreference(int DisplayLogoOnBrochure, int DisplayLogoOnDesign, int DisplayLogoOnQuotation, int dontDisplayProductPrice,personUpdateCustomerPreferenceCallback callback)
    {
        // The four int settings are forwarded in the same order to UpdateCustomerPreference.
        mypersonUpdateCustomerPreferenceCallback = callback;
        UnityToService.unityToService.UpdateCustomerPreference(DisplayLogoOnBrochure, DisplayLogoOnDesign, DisplayLogoOnQuotation, dontDisplayProductPrice, PersonalUpdateCustomerPreferenceSuccessCallback, PersonalUpdateCustomerPreferenceFailCallback);
    }
    void PersonalUpdateCustomerPreferenceSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonUpdateCustomerPreferenceCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUpdateCustomerPreferenceCallback(true, data);
        }
    }
    void PersonalUpdateCustomerPreferenceFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonUpdateCustomerPreferenceCallback != null)
        {
            defaultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<defaultData>(str);
            mypersonUpdateCustomerPreferenceCallback(false, data);
        }
    }

    //获取客户设计中心设置接口

    public void personGetCustomerPreference(personGetCustomerPreferenceCallback callback)
    {
        // Both reply paths forward a GetCustomerPreferenceResponseData.
        mypersonGetCustomerPreferenceCallback = callback;
        UnityToService.unityToService.GetCustomerPreference(PersonalGetCustomerPreferenceSuccessCallback, PersonalGetCustomerPreferenceFailCallback);
    }
    void PersonalGetCustomerPreferenceSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetCustomerPreferenceCallback != null)
        {
            GetCustomerPreferenceResponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetCustomerPreferenceResponseData>(str);
            mypersonGetCustomerPreferenceCallback(true, data);
        }
    }
    void PersonalGetCustomerPreferenceFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetCustomerPreferenceCallback != null)
        {
            GetCustomerPreferenceResponseData data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetCustomerPreferenceResponseData>(str);
            mypersonGetCustomerPreferenceCallback(false, data);
        }
    }

    /// <summary>
    /// 获取AI配图的房间类型
    /// </summary>
    public void personGetAIRoomTypes(personGetAIRoomTypesCallback callback)
    {
        // Both reply paths parse AIRoomTypeReponseResultData, and only the bool differs.
        mypersonGetAIRoomTypesCallback = callback;
        UnityToService.unityToService.GetAIRoomTypeService(PersonalGetAIRoomTypesSuccessCallback, PersonalGetAIRoomTypesFailCallback);
    }
    void PersonalGetAIRoomTypesSuccessCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetAIRoomTypesCallback != null)
        {
            AIRoomTypeReponseResultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<AIRoomTypeReponseResultData>(str);
            mypersonGetAIRoomTypesCallback(true, data);
        }
    }
    void PersonalGetAIRoomTypesFailCallback(string str, string userInfoStr = "")
    {
        if (mypersonGetAIRoomTypesCallback != null)
        {
            AIRoomTypeReponseResultData data = Newtonsoft.Json.JsonConvert.DeserializeObject<AIRoomTypeReponseResultData>(str);
            mypersonGetAIRoomTypesCallback(false, data);
        }
    }
}
