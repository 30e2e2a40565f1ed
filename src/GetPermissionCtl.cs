/*
 * Runs a slider puzzle check. SetValue picks a random image, places a gap square at a random spot,
 * and parks a masked copy of that square at the left edge. Dragging the slider moves the copy
 * sideways, and releasing it within 3 units of the gap counts as success. ShowTip then shows a
 * tip: on success it invokes CompleteAction with true and closes GetPermissionPanel; on failure
 * the slider, mask and hint are reset for another try. SetValue must run before any drag so the
 * gap and the mask start out matched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GetPermissionCtl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    //滑动条
    public Slider DragSlider;
    //滑动图片的文本
    public Transform SliderTextTip;
    public Transform FailTipTrans;
    public Transform SucessTipTrans;
    public Transform SuceessPanelTrans;

    //底图图片
    public Transform PhotoTrans;
    //底图方块
    public Transform PhotoSquare;

    //滑动是遮罩
    public Transform MaskParent;
    public Transform MaskTrans;
    public Transform MaskSquareTrans;
    public Transform MaskPhotoTrans;


    /// <summary>
    /// Image width and height in local units. Positions are measured from the image centre, so half
    /// of this is subtracted to reach the left or bottom edge.
    /// </summary>
    Vector3 ImageSize = new Vector3(430, 270);

    float SquareSize = 100;

    public List<Sprite> images = new List<Sprite>();

    /// <summary>
    /// Gap's horizontal place as a percentage of the 330-unit travel range (430 - 100); SetValue
    /// overwrites it every round.
    /// </summary>
    int widthRate = 50;

    public System.Action<bool> CompleteAction;

    public void SetValue() {
        System.Random random = new System.Random();
        //底图滑动条初始化
        this.DragSlider.value = 0;
        //初始化图片的坐标
        int imageIndex = random.Next(0, images.Count);
        // The base image and the masked copy get the same sprite, so the copy's content matches
        // the hole.
        PhotoTrans.GetComponent<Image>().sprite = images[imageIndex];
        MaskPhotoTrans.GetComponent<Image>().sprite = images[imageIndex];

        //生成30%-100%的空位
        this.widthRate = random.Next(30, 100);
        //空位纵坐标随机生成
        int heightRate = random.Next(0, 100);
        // Example: widthRate 50 and heightRate 0 give x = 330 * 0.5 - 215 = -50 and y = 0 - 135 =
        // -135, so the gap stays inside the 430 x 270 image.
        var gapPosition = new Vector3((ImageSize.x - SquareSize) * (this.widthRate / 100.0f), (ImageSize.y - SquareSize) * (heightRate / 100.0f), 0) - ImageSize / 2;
        //实际的空位生成
        this.PhotoSquare.localPosition = gapPosition;
        //初始化遮罩
        this.MaskPhotoTrans.SetParent(this.MaskParent);
        this.MaskPhotoTrans.localPosition = Vector3.zero;
        this.MaskTrans.localPosition = gapPosition;
        this.MaskPhotoTrans.SetParent(this.MaskSquareTrans);
        // The mask starts at the left edge (x = -215) at the gap's height; only x changes while
        // dragging.
        this.MaskTrans.localPosition = new Vector3(-ImageSize.x / 2, gapPosition.y, gapPosition.z);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // The hint text is hidden as soon as a drag starts and is shown again only after a failed
        // release.
        this.SliderTextTip.gameObject.SetActive(false);
    }

    public void OnDrag(PointerEventData eventData) {
        // Slider value times the 330-unit travel, shifted by -215. For example, value 0.5 gives
        // 165 - 215 = -50, the gap x produced when widthRate is 50.
        var value = this.DragSlider.value * (ImageSize.x - SquareSize);
        this.MaskTrans.localPosition = new Vector3(value - ImageSize.x / 2, this.MaskTrans.transform.localPosition.y, this.MaskTrans.transform.localPosition.z);
    }

    public void OnEndDrag(PointerEventData eventData) {
        // The check is an open interval of ±3 units around the gap's x. For a gap at -50, a mask x
        // strictly between -53 and -47 passes.
        if(this.MaskTrans.localPosition.x > this.PhotoSquare.localPosition.x - 3 &&
            this.MaskTrans.localPosition.x < this.PhotoSquare.localPosition.x + 3) {
            this.StartCoroutine(this.ShowTip(true));
        } else {
            // The fail tip coroutine runs on its own while the slider, mask and hint are reset
            // right away, so the user can drag again during the 1.5 s tip.
            this.StartCoroutine(this.ShowTip(false));
            //滑动条初始化
            this.DragSlider.value = 0;
            //遮罩初始化
            this.MaskTrans.localPosition = new Vector3(-ImageSize.x / 2, this.MaskTrans.transform.localPosition.y, this.MaskTrans.transform.localPosition.z);
            //滑动提示初始化
            this.SliderTextTip.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The success path shows the tip for 1.5 s, then the success panel, fires the callback, and
    /// after 1 s more hides that panel and closes the permission panel. The failure path only shows
    /// the fail tip for 1.5 s.
    /// </summary>
    IEnumerator ShowTip(bool success) {
        if(success) {
            this.SucessTipTrans.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            this.SucessTipTrans.gameObject.SetActive(false);
            this.SuceessPanelTrans.gameObject.SetActive(true);
            // The callback is null-conditional, so an opening without a handler still completes;
            // GetPermissionPanel.Close clears it right after.
            this.CompleteAction?.Invoke(true);

            yield return new WaitForSeconds(1f);
            this.SuceessPanelTrans.gameObject.SetActive(false);
            UIManger.Instance.OpenPanel<GetPermissionPanel>().Close();
        } else {
            this.FailTipTrans.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            this.FailTipTrans.gameObject.SetActive(false);
        }
    }
}
