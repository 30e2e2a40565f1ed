using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DestMath;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class DrawRoomScript : MonoBehaviour
{
    public static DrawRoomScript drawRoomScript;

    /// <summary>
    /// 当前保存是否为另存为工厂硬装
    /// </summary>
    [HideInInspector]
    public bool isSaveAsFacHard = false;

    /// <summary>
    /// 是否显示工厂硬装提示
    /// </summary>
    [HideInInspector]
    public bool isDisplayFacHard = false;

    /// <summary>
    /// 2D 户型的父节点
    /// </summary>
    public GameObject houseParent;

    /// <summary>
    /// 几何计算
    /// </summary>
    public ShareMath shareMathD = new ShareMath();

    /// <summary>
    /// 读取方案文件的协程
    /// </summary>
    public Coroutine readJsonCoroutine;

    private void Awake()
    {
        drawRoomScript = this;
    }

    /// <summary>
    /// 进入设计场景：新建设计画空户型，打开已有方案时读取方案文件
    /// </summary>
    private void Start()
    {
        if (PCController.isNewBuildBtnClick)
            Draw2DHouse();
        else
            readJsonCoroutine = StartCoroutine(ReadHouseJson(PCController.openExistingSolution.JsonUrl));
    }

    /// <summary>
    /// 读取方案文件与其用到的产品，然后画 2D 户型
    /// </summary>
    IEnumerator ReadHouseJson(string jsonUrl)
    {
        UnityWebRequest request = UnityWebRequest.Get(jsonUrl);
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("没有正确加载到样板间");
            yield break;
        }
        ShareMethods.currentProgramData = JsonConvert.DeserializeObject<HouseLayoutSolutionDto>(request.downloadHandler.text);
        HouseLayoutSolutionDto house = ShareMethods.currentProgramData;
        List<string> productIDs = house.RoomProductDtoList.Select(product => product.productID)
            .Concat(house.RoomList.Select(room => room.floorTextureID))
            .Concat(house.WallList.SelectMany(wall => wall.WallDoorList.Select(door => door.doorProductID).Concat(wall.WallWindowList.Select(win => win.doorProductID)).Concat(wall.WallHoleList.Select(hole => hole.doorProductID))))
            .Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
        if (productIDs.Count > 0)
            yield return PCController.pcController.GetProductDetailController(productIDs, false, (isSuccess, data) =>
            {
                if (isSuccess && data.IsOperationSuccess)
                    PCDatabase.pcDatabase.insertProductByServiceResponseDatas(data.Result.Products);
            });
        readJsonCoroutine = null;
        Draw2DHouse();
    }

    /// <summary>
    /// 2D 户型：每个房间一个节点（以 GUID 命名），点击选中
    /// </summary>
    void Draw2DHouse()
    {
        foreach (RoomDto room in ShareMethods.currentProgramData.RoomList.Where(room => room != null && room.DeleteStatus != 1))
        {
            GameObject roomObj = new GameObject(room.gUID);
            roomObj.transform.SetParent(houseParent.transform, false);
            roomObj.AddComponent<Button>().onClick.AddListener(() => TapSelectRoom(room));
        }
    }

    /// <summary>
    /// 选中房间
    /// </summary>
    public void TapSelectRoom(RoomDto room)
    {
        ShareMethods.currentClickRoomGUID = room.gUID;
    }

    /// <summary>
    /// 可在四周摆椅子的桌子分类（餐桌）
    /// </summary>
    public List<string> aroundTableCategorys = new List<string> { "13" };

    /// <summary>
    /// 客户额外合作的公司（其产品在搭配页显示新标记）
    /// </summary>
    public List<int> CustomerExtraCompanyIDs = new List<int>();
}
