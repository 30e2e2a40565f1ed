/*
 * Wraps GetPermissionCtl in a panel. CheckOpen opens it, hands the completion callback to the
 * controller and generates a fresh puzzle. The refresh button regenerates the puzzle; cancel and
 * Close clear the callback and play the close animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetPermissionPanel : UIView {
    public Button CancelBtn;
    public Button RefreshBtn;

    public GetPermissionCtl ctr;

    public override void Init() {
        this.CancelBtn.onClick.AddListener(() => {
            this.Close();
        });

        this.RefreshBtn.onClick.AddListener(() => { 
            this.ctr.SetValue(); 
        });
    }

    public override void Open() {
        base.Open();
    }

    public void CheckOpen(System.Action<bool> completeAction) {
        this.Open();
        this.ctr.CompleteAction = completeAction;
        this.ctr.SetValue();
    }

    public override void Close() {
        // Clearing the callback keeps a later success from calling a handler left over from an
        // earlier opening.
        this.ctr.CompleteAction = null;
        base.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
    }
}
