/*
 * Lets the user pick a customer identity from a set of clickable nodes and submit it to the
 * server. Init builds an IdentityNode for each object in initGame and wires every click to
 * OnClickGame. OnClickGame turns on the mask of the clicked node, clears the others and stores its
 * numeric name in selectedIdentity. Open clears that choice and disables the complete button until
 * a node is clicked. On a successful submit the panel closes, saves the identity and opens
 * PersonHomePanel, which is told the civil/office choice unless SetLoginState passed 4.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择身份 - 设备页面，视角：客户端
/// </summary>
public class CustomerIdentityPanel : UIView
{
    /// <summary>
    /// Each entry's name must parse as an integer, and each entry must have a child called "Mask".
    /// </summary>
    public List<GameObject> initGame = new List<GameObject>();

    /// <summary>
    /// 按钮
    /// </summary>
    public Button completeBtn;

    public GameObject tips;

    /// <summary>
    /// 当前选中ID
    /// </summary>
    private int selectedIdentity = 0;
    /// <summary>
    /// Set by SetLoginState after Open, since Open resets it to 0; a value of 4 skips the
    /// civil/office choice on the home screen.
    /// </summary>
    private int loginValue = 0;

    /// <summary>
    /// 显示隐藏
    /// </summary>
    public GameObject ContentFirst, ContentSecond;
    /// <summary>
    /// 游戏结点的列表
    /// </summary>
    private List<IdentityNode> node = new List<IdentityNode>();
    /// <summary>
    /// Pairs a clickable identity object with its mask overlay.
    /// </summary>
    public class IdentityNode
    {
        /// <summary>
        /// 当前游戏节点
        /// </summary>
        public GameObject item;
        public int Index
        {
            get
            {
                // The name is parsed again on every read, and int.Parse throws FormatException for
                // a name that is not a number.
                return int.Parse(item.name);
            }
        }
        /// <summary>
        /// 遮罩
        /// </summary>
        public GameObject mask;
    }

    
    public override void Init()
    {
        tips.SetActive(false);
        completeBtn.onClick.AddListener(() =>
        {
            // Open resets selectedIdentity to 0 and OnClickGame only stores parsed names, so this branch runs
            // only if a node name is negative.
            if (selectedIdentity < 0)
            {
                ContentFirst.SetActive(false);
                ContentSecond.SetActive(true);
            }
            else
            {
                ZFTools.OpenLoadingPanel("");
                PCController.pcController.personIdentityType(selectedIdentity, CallBackPersonHandle);
            }

            // A local function, so the server callback can read selectedIdentity and loginValue.
            void CallBackPersonHandle(bool isSuccess, defaultAddData data)
            {
                ZFTools.CloseLoadingPanel();
                if (isSuccess && data.IsOperationSuccess)
                {
                    // The callback comes after a network round trip, so this skips the navigation
                    // if the panel was destroyed or hidden in the meantime.
                    if (this != null && this.gameObject != null && this.gameObject.activeSelf)
                    {
                        Close();
                        // Close does not reset selectedIdentity, so the chosen value is still here
                        // after the panel closes.
                        ZFTools.SetCustomerIdentity(selectedIdentity); 
                        CustomerIdentity identityType = (CustomerIdentity)selectedIdentity;
                        UIManger.Instance.OpenPanel<PersonHomePanel>().Open();
                        if (loginValue != 4)
                        {
                            // YeZhu and Home map to 0, and every other identity maps to 1.
                            UIManger.Instance.OpenPanel<PersonHomePanel>().SetCivleOrOffice(
                            identityType == CustomerIdentity.YeZhu || identityType == CustomerIdentity.Home ? 0 : 1);
                        }
                    }
                }
                else
                {
                   
                    PCController.pcController.showAlertMessage(data.ErrorMessage);
                    PCExampleClass pce = new PCExampleClass();
                    pce.UploadAppDiagnosisForError("CustomerIdentityPanel - Init ErrorMessage: " + data.ErrorMessage);
                }
            }
        });

        for (int i = 0; i < initGame.Count; i++)
        {
            IdentityNode identityNode = new IdentityNode();
            // Find returns null when the "Mask" child is missing, so .gameObject would throw here.
            GameObject mask = initGame[i].transform.Find("Mask").gameObject;
            identityNode.item = initGame[i];
            identityNode.mask = mask;

            node.Add(identityNode);
            EventTriggerListener.Get(initGame[i]).onClick += this.OnClickGame;
        }
    }

    public void SetLoginState(int loginValue)
    {
        this.loginValue = loginValue;
    }

    /// <summary>
    /// Example: clicking the node named "2" hides the tips, turns on node 2's mask, turns the
    /// others off, enables the button and sets selectedIdentity to 2.
    /// </summary>
    private void OnClickGame(GameObject go)
    {
        int newId = int.Parse(go.name);

        if (newId == 10)
        {
            tips.gameObject.SetActive(true);
        }
        else
        {
            tips.SetActive(false);
        }

        foreach (IdentityNode item in node)
        {
            if (item.Index == newId)
            {
                // Clicking the node that is already selected changes nothing.
                if (selectedIdentity != newId)
                {
                    item.mask.SetActive(true);
                    completeBtn.interactable = true;
                    selectedIdentity = newId;
                }
            }
            else
            {
                item.mask.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// 打开界面
    /// </summary>
    public override void Open()
    {
        base.Open();
        // Every opening starts with no selection, and the button stays disabled until OnClickGame
        // runs.
        selectedIdentity = 0;
        loginValue = 0;
        for (int i = 0; i < node.Count; i++)
        {
            node[i].mask.SetActive(false);
        }
        
        completeBtn.interactable = false;
        ContentFirst.SetActive(true);
        ContentSecond.SetActive(false);
    }

    public override void Close()
    {
        base.Close();
        ContentFirst.SetActive(false);
        ContentSecond.SetActive(false);
    }
}
