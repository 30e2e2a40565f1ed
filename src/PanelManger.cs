/*
 * Manages the UI root "MobileCanvas" and the panels under it. GetRoot finds the root, ensures it
 * has a Canvas and a CanvasScaler, and sets scaling to a 1920 by 1080 reference, caching the root
 * in a static field. LoadPanel uses that cached root to activate a child panel and stretch it over
 * its parent. CombineInfo serializes drawing options to JSON for CSencesController, and the two
 * properties test whether the pointer is over UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 管理预制体，实例化预制体管理类
/// </summary>
public class PanelManger
{
	//根节点
	static GameObject root;
	//画布组件
	static Canvas canvas;
	//画布缩放组件
 	public static CanvasScaler scaler;

    /// <summary>
    /// GameObject.Find only returns active objects; each call re-applies the scaler settings and
    /// refreshes the cached root, and a missing root leaves it null.
    /// </summary>
    public static GameObject GetRoot()
    {
        //找到根节点
        root = GameObject.Find("MobileCanvas");
        if (root == null)
        {
            return null;
        }
        //获取画布组件
        canvas = root.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = root.AddComponent<Canvas>();
        }
		//获取适配组件
		scaler = canvas.GetComponent<CanvasScaler>();
		if(scaler==null)
			scaler = canvas.transform.gameObject.AddComponent<CanvasScaler>();

		//设置根据屏幕大小缩放模式
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		//设置标准分辨率
		scaler.referenceResolution = new Vector2(1920, 1080);
        return root;
    }

    //用于实例化预制体的方法
    public static GameObject LoadPanel(string path)
    {
        // GetRoot runs only while no root is cached; if "MobileCanvas" cannot be found the root
        // stays null and the next line throws.
        if (root == null)
        {
            GetRoot();
        }
        // Transform.Find also finds inactive children and accepts a slash-separated path; a
        // missing panel throws a NullReferenceException.
        GameObject panel = root.transform.Find(path).gameObject;
        panel.SetActive(true);
		//对节点进行锚点方式的伸缩和添加
		RectTransform panelTransform = panel.GetComponent<RectTransform>();
		// Zero inset and size followed by anchors 0 to 1 leaves every offset at zero, so the panel
		// fills its parent exactly.
		panelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
		panelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
		panelTransform.anchorMin = Vector2.zero;
		panelTransform.anchorMax = Vector2.one;
		panel.transform.localEulerAngles = Vector3.zero;
		panel.transform.localScale = Vector3.one;
        return panel;
    }

    /// <summary>
    /// 合成Json
    /// </summary>
    public static void CombineInfo(int drawWay = (int)EDrawWay.P2D, string scanJson = null, int mobileIndex = -1,string scanJsonID = null)
	{
        // The defaults give a 2D drawing, no scan JSON or ID, and -1 as the mobile draw type.
        DesignHouseLayoutInfoData designHouseLayout = new DesignHouseLayoutInfoData()
        {
            /// <summary>
            /// 0: 不支持 VR ／ 1: 2D ／ 2: 3D / （只支持一种方式）
            /// </summary>
            ProvideVersion = drawWay,
            /// <summary>
            /// 点云或常规（URL为空时,则为注入客户手机相册照片）
            /// </summary>
            ScanningJsonUrl = scanJson,
            /// <summary>
            /// 手机绘图选择方式
            /// </summary>
            mobileSelectDrawType= mobileIndex,
            ScanningID = scanJsonID,
        };
        string designHouseInfoJson = Newtonsoft.Json.JsonConvert.SerializeObject(designHouseLayout);

        #region 官方修改
        CSencesController.Instance.uiSelectDesignHouseLayoutInfo(designHouseInfoJson);
        #endregion

    }

    /// <summary>
    /// 判断鼠标是否点击到UGUI
    /// </summary>
    public static bool IsClickOnUGUI
    {
        get
        {
            // Requires an EventSystem in the scene, since EventSystem.current is used directly.
            return EventSystem.current.IsPointerOverGameObject();
        }
    }

    public static string IsClickOnUGUI_old
    {
        get
        {
            // Raycasts all UI at the mouse position and returns the name of the first hit, then
            // the selected object's name, or null when there is neither.
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            Vector2 pos = Vector2.zero;
            pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            eventData.position = pos;
            List<RaycastResult> list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, list);
            if (list.Count > 0)
            {
                return list[0].gameObject.name;
            }
            if(EventSystem.current.currentSelectedGameObject != null)
            {
                return EventSystem.current.currentSelectedGameObject.name;
            }
            return null;
        }
    }
}
