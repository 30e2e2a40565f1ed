using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 3D 产品物体的信息；点击打开产品弹框
/// </summary>
public class FurnitureInfo3D : MonoBehaviour, IPointerClickHandler
{
    public string myProGUID;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (PanelManger.IsClickOnUGUI)
            return;
        RoomProductDto product = ShareMethods.currentProgramData.RoomProductDtoList.Find(p => p.gUID == myProGUID);
        CUserInterface.userInterface.curProductGUID = myProGUID;
        UIBaseManger.GetWindow<HouseChick3DEventPanel>().Open(JsonConvert.SerializeObject(new DoubleClickProduct { RoomProduct = product }));
    }
}
