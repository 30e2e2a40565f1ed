/*
 * One editable row of a quotation list, holding name, size, quantity, price and description
 * inputs. Ending an edit of quantity or price recomputes Amount as quantity times price. The
 * Amount setter reports only the difference from its previous value through AmountCallBack, so a
 * parent can keep a running total. Every edit and Delete calls ChangedCallback(true), and
 * AddShoppingOrder merges the row into a WriteData order by room GUID, product ID and price ID.
 * FileDialogResult takes a JSON file description, loads that file as a texture and passes it to
 * parentNode.UploadImageCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class QuotationButtonNode : MonoBehaviour
{
    public QuotationProductNode parentNode;
    public int index;
    public GameObject item;

    public int productID;
    public string imagePath;

    public Text orderText;
    public InputField nameInput;
    public InputField sizeInput;
    public Image image;
    public Button ImageBtn;
    public Text unitText;
    public InputField numberInput;
    public InputField priceInput;
    public double originPrice;
    public Text amountText;
    public InputField describInput;
    public string priceID;
    //作用是用来累计 count
    public double totalCount;
    public Transform ToggleParent;
    public Transform OrderParent;
    public Toggle SelectToggle;
    public GameObject DragObj; //拖拽按钮的GameObject
    public RawImage Logoimage;
    public Action<double> AmountCallBack;

    public Button ContactButton;
    public RectTransform descriptionRT;
    public RectTransform descriptionSubRT;

    public UnityEngine.Events.UnityAction<string> EditorEnd;
    public UnityEngine.Events.UnityAction<string> deleteCallBack;
    public System.Action<bool> ChangedCallback; 
    private bool editorState = false;

    /// <summary>
    /// Setting this switches all five input states at once; Awake sets it to true, so every field
    /// starts editable.
    /// </summary>
    public bool EditorState
    {
        get { return editorState; }
        set
        {
            NameState = value;
            SizeState = value;
            NumberState = value;
            PriceState = value;
            DescribState = value;
            editorState = value;
        }
    }

    private bool toggleState = false;

    public bool ToggleState
    {
        get { return toggleState; }
        set
        {
            toggleState = value;
            ToggleParent.gameObject.SetActive(value);
        }
    }


    private bool nameState;

    /// <summary>
    /// Each field state below follows the same pattern: false hides the input's background Image
    /// and blocks interaction, while a null input only records the flag.
    /// </summary>
    public bool NameState
    {
        get { return nameState; }
        private set
        {
            if (nameInput != null)
            {
                nameInput.GetComponent<Image>().enabled = value;
                nameInput.interactable = value;
            }
            nameState = value;
        }
    }
    private bool sizeState;

    public bool SizeState
    {
        get { return sizeState; }
        private set
        {
            if (sizeInput != null)
            {
                sizeInput.GetComponent<Image>().enabled = value;
                sizeInput.interactable = value;
            }
            sizeState = value;
        }
    }
    private bool numberState;

    public bool NumberState
    {
        get { return numberState; }
        private set
        {
            if (numberInput != null)
            {
                numberInput.GetComponent<Image>().enabled = value;
                numberInput.interactable = value;
            }

            numberState = value;
        }
    }
    private bool priceState;

    public bool PriceState
    {
        get { return priceState; }
        private set
        {
            if (priceInput != null)
            {
                priceInput.GetComponent<Image>().enabled = value;
                priceInput.interactable = value;
            }

            priceState = value;
        }
    }

    private bool describState;

    public bool DescribState
    {
        get { return describState; }
        private set
        {
            if (describInput != null)
            {
                describInput.GetComponent<Image>().enabled = value;
                describInput.interactable = value;
            }

            describState = value;
        }
    }

    /// <summary>
    /// Returns 0 when the text is not an integer, for example "" or "2.5".
    /// </summary>
    public int NumberCount
    {
        get
        {
            int count;
            if (int.TryParse(numberInput.text,out count))
            {
                return count;
            }
            else
            {
                return 0;
            }
        }
    }

    public double Price
    {
        get
        {
            double price;
            if (double.TryParse(priceInput.text, out price))
            {
                return price;
            }
            else
            {
                return 0;
            }
        }
    }

    private double amount;

    public string imageUrl;
    public string SolutionGuid;
    public string RoomGuid;
    public string RoomName;
    public string CompanyName;
    public int CompanyID;
    public double Amount
    {
        get
        {
            return amount;
        }
        set
        {
            // The text shows two decimals, so 12.5 displays as "12.50". The change is computed
            // before totalCount is overwritten.
            amount = value;
            amountText.text = value.ToString("F2");
            double change = value - totalCount; //求出改变值
            totalCount = value;
            if (AmountCallBack != null)
            {
                AmountCallBack(change);
            }
        }
    }
    // Use this for initialization
    private void Awake()
    {
        EditorState = true;
        // ChangedCallback is called without a null check here and in Delete, so it must be
        // assigned before the user edits or deletes the row.
        nameInput.onEndEdit.AddListener((a) =>
        {
            ChangedCallback(true);
        });

        sizeInput.onEndEdit.AddListener((a) =>
        {
            ChangedCallback(true);
        });
        numberInput.onEndEdit.AddListener((n) =>
        {
            ChangedCallback(true);
            int count;
            // A non-integer quantity is reset to "0", which makes Amount 0. Example: quantity "3"
            // with price "12.5" gives Amount 37.5.
            if (!int.TryParse(n, out count))
            {
                numberInput.text = "0";
                count = 0;
            }
            Amount = count * double.Parse(priceInput.text);
        });

        priceInput.onEndEdit.AddListener((n) =>
        {
            ChangedCallback(true);
            double price;
            if (!double.TryParse(n, out price))
            {
                priceInput.text = "0";
                price = 0;
            }
                // Mirrors the quantity handler: the new price times the current quantity text.
                Amount = price * int.Parse(numberInput.text);
        });
        describInput.onEndEdit.AddListener((a) =>
        {
            ChangedCallback(true);

        });

        describInput.onValueChanged.AddListener((a) =>
        {
            // When the description input has exactly two children, the first child is moved and
            // resized to match the second on every text change.
            if (describInput.transform.childCount == 2)
            {
                describInput.transform.GetChild(0).GetComponent<RectTransform>().position = describInput.transform.GetChild(1).GetComponent<RectTransform>().position;
                describInput.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = describInput.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta;
            }
        });
    }

    public void Delete()
    {
        ChangedCallback(true);
        gameObject.SetActive(false);
        if (deleteCallBack != null)
        {
            // The key joins product and price IDs, so 15 and "p2" give "15_p2". Hiding the object
            // first triggers OnDisable, which removes this row's amount from the parent total.
            string deleteKey = string.Format("{0}_{1}", productID, priceID);
            deleteCallBack(deleteKey);
        }
    }

    /// <summary>
    /// 将本结点数据添加到购物车列表中
    /// </summary>
    /// <param name="orderData"></param>
    public void AddShoppingOrder(ref WriteData orderData)
    {
        //如果存在产品是同款
        bool isFindSameProduct = false;
        // Entries are matched by room GUID first, and then by product ID and price ID within
        // that room.
        if (orderData.info.Count > 0)
        {
            for (int i = 0; i < orderData.info.Count; i++)
            {
                // Every entry in the same room has its RoomName rewritten to
                // "programName_roomName" whenever program data exists, whether or not it matches
                // this product.
                if (orderData.info[i].RoomGUID == this.RoomGuid)
                {
                   if (ShareMethods.currentProgramData != null && orderData.info[i].RoomName != ShareMethods.currentProgramData.name +"_"+this.RoomName)
                   {
                       orderData.info[i].RoomName = ShareMethods.currentProgramData.name +"_"+this.RoomName;
                   }
                    // Only the first matching product and price in the room is merged: its quantity is
                    // added to and its other fields are overwritten. Later duplicates are not touched.
                    if (!isFindSameProduct && orderData.info[i].ID == productID.ToString() && orderData.info[i].PriceID == priceID)
                    {
                        orderData.info[i].Name = nameInput.text;
                        orderData.info[i].GuiGe = sizeInput.text;
                        orderData.info[i].Description = describInput.text;
                        orderData.info[i].unit = unitText.text;
                        orderData.info[i].price = double.Parse(priceInput.text);
                        orderData.info[i].count = orderData.info[i].count + int.Parse(numberInput.text);
                        if(ShareMethods.currentProgramData != null && !string.IsNullOrEmpty(ShareMethods.currentProgramData.name))
                        {
                            // Example: program "A" and room "Kitchen" give "A_Kitchen"; without
                            // program data or with an empty program name, the plain room name is
                            // used.
                            orderData.info[i].RoomName = ShareMethods.currentProgramData.name + "_" + RoomName;
                        }
                        else
                        {
                            orderData.info[i].RoomName = RoomName;
                        }
                        orderData.info[i].imageurl = imageUrl;
                        isFindSameProduct = true;
                    }
                }
            }
        }

        if (!isFindSameProduct)
        {
            // A new entry also carries the solution, room and company fields, which the merge path
            // never updates.
            DetailsInfo info = new DetailsInfo();
            info.ID = productID.ToString();
            info.Name = nameInput.text;
            info.GuiGe = sizeInput.text;
            info.Description = describInput.text;
            info.unit = unitText.text;
            info.price = double.Parse(priceInput.text);
            info.PriceID = priceID;
            info.count = int.Parse(numberInput.text);
            info.imageurl = imageUrl;
            info.SolutionGuid = this.SolutionGuid;
            info.RoomGUID = this.RoomGuid;
            info.CompanyID = CompanyID;
            info.CompanyName = CompanyName;
            if (ShareMethods.currentProgramData != null && !string.IsNullOrEmpty(ShareMethods.currentProgramData.name))
            {
                info.RoomName = ShareMethods.currentProgramData.name + "_" + RoomName;
            }
            else
            {
                info.RoomName = RoomName;
            }
            orderData.info.Add(info);
        }
       
    }

    private void CallBack(Texture2D texture, string path, bool state)
    {

    }

    private void OnDisable()
    {
        // Setting Amount to 0 reports minus the row's total through AmountCallBack, so a hidden
        // row drops out of the parent sum.
        Amount = 0;
        totalCount = 0;
    }

    public void FileDialogResult(string JsFileInfoStr)
    {
        // The Path is used as the URL for the texture request, and FileName only supplies the
        // extension.
        JSFileInfo jsFileInfo = JsonConvert.DeserializeObject<JSFileInfo>(JsFileInfoStr);
        StartCoroutine(LoadLocalImageData(jsFileInfo));
    }

    private IEnumerator LoadLocalImageData(JSFileInfo jsFileInfo)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(jsFileInfo.Path);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(request);
            // The uploaded name is a new GUID plus the original extension, so "photo.png" becomes
            // "<guid>.png".
            parentNode.UploadImageCallback(texture, Guid.NewGuid().ToString() + Path.GetExtension( jsFileInfo.FileName), true);
        }
        else
        {
            // On failure the error is only logged and parentNode is not called.
            Debug.Log(request.error);
        }
        request.Dispose();
    }

}
