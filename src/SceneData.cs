/*
 * Sets up layout that other code depends on. ApplyHome arranges panels under the home canvas and
 * registers ApplyPrefab as the hook run for each loaded prefab. ApplyDesign builds placeholder
 * objects, cameras, colliders and toggle groups in the design scene. Each panel is found as a
 * child named after its component type and is deactivated first. Child names must match exactly,
 * because the lookups are used without null checks.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 场景与预制件数据：编辑器里摆好、代码依赖的布局（只有这些）。启动时应用于首页场景，预制件在从 Resources 加载时应用
/// </summary>
public static class SceneData
{
    /// <summary>
    /// 首页场景：MobileCanvas 下各界面的布局（界面先关闭，由 UIManger 初始化）
    /// </summary>
    public static void ApplyHome(Transform canvas)
    {
        // 选择身份：服务器接受的每个身份一块，以身份ID命名，带遮罩
        CustomerIdentityPanel identity = Panel<CustomerIdentityPanel>(canvas);
        // Each ID must be a direct child of ContentFirst, and its tile object is added to initGame
        // in this fixed order.
        foreach (string id in new[] { "1", "2", "3", "4", "10" })
        {
            Transform tile = identity.ContentFirst.transform.Find(id);
            tile.Find("Mask");
            identity.initGame.Add(tile.gameObject);
        }

        // 产品：两个页签在同一行、同一组（单品页签先选中），各自切换单品与热销两个列表
        ProductsPanel products = Panel<ProductsPanel>(canvas);
        products.SingleItemTog.isOn = true;
        products.SingleItemPanel = Panel<ShowSingleProduct>(canvas).gameObject;
        products.HotSellingPanel = Panel<HotSellingPanel>(canvas).gameObject;
        // The Tabs child must carry the ToggleGroup. SetParent with false keeps each toggle's
        // local layout values rather than its world position.
        Transform tabs = products.transform.Find("Tabs");
        foreach (Toggle tog in new[] { products.SingleItemTog, products.HotSellingTog })
        {
            tog.transform.SetParent(tabs, false);
            tog.group = tabs.GetComponent<ToggleGroup>();
        }

        // 滑块验证：底图（美术缺失，空白）；提示先隐藏
        GetPermissionCtl check = Panel<GetPermissionPanel>(canvas).ctr;
        // Adds three blank 430 x 270 sprites with a bottom-left pivot. Each call appends, so
        // running ApplyHome twice leaves six.
        for (int i = 0; i < 3; i++)
            check.images.Add(Sprite.Create(new Texture2D(430, 270), new Rect(0, 0, 430, 270), Vector2.zero));
        foreach (Transform tip in new[] { check.FailTipTrans, check.SucessTipTrans, check.SuceessPanelTrans })
            tip.gameObject.SetActive(false);

        // 更新：说明文字在自己的区域里（下载时隐藏的是这个区域）
        UpdatePanel update = Panel<UpdatePanel>(canvas);
        // AlertContent must exist as a direct child of the UpdatePanel.
        update.AlertText.transform.SetParent(update.transform.Find("AlertContent"), false);

        // 单品详情：价格详情的文字模板是列表的第一个子节点
        PriceDetailNode priceDetail = Panel<SingleDetailItem>(canvas).PriceDetail;
        priceDetail.txtPrefab.transform.SetParent(priceDetail.detailParent, false);

        // Assigned last, so prefabs loaded after the home layout pass through ApplyPrefab. Plain
        // assignment replaces any earlier hook.
        Resources.prefabLoaded = ApplyPrefab;
    }

    /// <summary>
    /// 设计场景：硅藻泥素材的预制体（模型节点下带渲染器的 Furniture01 与带产品信息的 Furniture_XNT），平面图的相机与背景，产品弹框的页签
    /// </summary>
    public static void ApplyDesign(Transform design)
    {
        // Product code later searches this GuiZaoNiSuCai/Model/{Furniture01, Furniture_XNT}
        // hierarchy by name. The root is published through GlobalObject.GuiZaoNiSuCai.
        GameObject suCai = new GameObject("GuiZaoNiSuCai");
        suCai.transform.SetParent(design, false);
        GameObject model = new GameObject("Model");
        model.transform.SetParent(suCai.transform, false);
        GameObject furniture01 = new GameObject("Furniture01");
        furniture01.transform.SetParent(model.transform, false);
        furniture01.AddComponent<MeshRenderer>();
        GameObject xnt = new GameObject("Furniture_XNT");
        xnt.transform.SetParent(model.transform, false);
        xnt.AddComponent<FurnitureInfo3D>();
        GlobalObject.GuiZaoNiSuCai = suCai;

        // 平面图的相机（NGUI 的 UICamera 接收指针），线条层上接住指针的背景
        GameObject camera2D = new GameObject("Camera2D");
        camera2D.transform.SetParent(design, false);
        camera2D.AddComponent<Camera>();
        camera2D.AddComponent<UICamera>();
        // 背景在房间节点（z 0）之后
        BoxCollider background = GlobalObject.lines.AddComponent<BoxCollider>();
        background.size = new Vector3(100000, 100000, 0);
        background.center = new Vector3(0, 0, 10);
        // 3D 相机也以 NGUI 的 UICamera 接收指针（点选模型）
        GlobalObject.camera3D.AddComponent<UICamera>();
        // 占位框（平面图与门窗洞的、3D 产品的）：重下、删除按钮并排在框上，各带碰撞体，在框自身 y 向的两面凸出于框（平面图中朝向相机）
        foreach (GameObject prefab in new[] { CHouse2D.cHouse2D.ga2DBox, CHouse2D.cHouse2D.gaLoadingBox })
        {
            LoadingBoxButtons box = prefab.GetComponent<LoadingBoxButtons>();
            foreach (GameObject button in new[] { box.retryBtn, box.deleteBtn })
            {
                // Retry sits at local x -0.25 and delete at +0.25. A scale of 0.4 x 1.2 x 0.4
                // makes each button taller along the box's y than the box itself.
                button.transform.localPosition = new Vector3(button == box.retryBtn ? -0.25f : 0.25f, 0, 0);
                button.transform.localScale = new Vector3(0.4f, 1.2f, 0.4f);
                button.AddComponent<BoxCollider>();
            }
        }
        // 平板的材质面板在自己的画布上
        HouseUIManger.Instance.MiniMatNodePanel.gameObject.AddComponent<Canvas>();
        HouseUIManger.Instance.MiniMatNodePanel.gameObject.AddComponent<GraphicRaycaster>();

        // 产品弹框：按钮栏里编辑材质在摆椅子之下（弹框初始化前摆好）；微调与报价两个页签同一组，各显示自己的面板（报价选项行在报价面板里）
        HouseChick3DEventPanel pop = GameObject.Find("PCCanvas").transform.Find("HouseChick3DEventPanel").GetComponent<HouseChick3DEventPanel>();
        pop.putChiarBtn.transform.localPosition = new Vector3(0, -60, 0);
        pop.editMatBtn.transform.localPosition = new Vector3(0, -120, 0);
        // The popup is hidden right after GetWindow, so it starts closed.
        UIBaseManger.GetWindow<HouseChick3DEventPanel>();
        pop.gameObject.SetActive(false);
        // Both toggles share the popup's ToggleGroup. Each toggle's value drives its own panel's
        // SetActive, so switching tabs shows one panel and hides the other.
        pop.fineTog.group = pop.orderTog.group = pop.GetComponent<ToggleGroup>();
        pop.priceParent.SetParent(pop.orderPanel.transform, false);
        pop.fineTog.onValueChanged.AddListener(pop.finePanel.SetActive);
        pop.orderTog.onValueChanged.AddListener(pop.orderPanel.SetActive);
    }

    /// <summary>
    /// Finds the direct child named exactly like the component type, deactivates it and returns its
    /// component. A missing child throws on node.gameObject.
    /// </summary>
    static T Panel<T>(Transform canvas) where T : Component
    {
        Transform node = canvas.Find(typeof(T).Name);
        node.gameObject.SetActive(false);
        return node.GetComponent<T>();
    }

    /// <summary>
    /// 预制件：在根上生成的界面自带画布（与其射线检测）；修图界面的四个滑条范围 0 到 2（1 为原图）
    /// </summary>
    static void ApplyPrefab(string path, GameObject prefab)
    {
        // These four root-spawned prefabs get their own Canvas and GraphicRaycaster, so they draw
        // and take clicks without a parent canvas.
        if (path == "PC/3D/ClickPhotoPanel" || path == "PC/3D/NoPermissionPanel" || path == "PC/3D/PayOrderPanel" || path == "PC/3D/ProductContactPanel")
        {
            prefab.AddComponent<Canvas>();
            prefab.AddComponent<GraphicRaycaster>();
        }
        // Every other path stops here, because the path string is compared exactly.
        if (path != "PC/3D/ChangePotoPanel")
            return;
        ChangePhotoPanel photo = prefab.GetComponent<ChangePhotoPanel>();
        // Only maxValue changes, so minValue keeps whatever the prefab holds.
        foreach (Slider slider in new[] { photo.LightSlider, photo.ContrastSlider, photo.SaturabilitySlider, photo.GradationSlider })
            slider.maxValue = 2;
    }
}
