/*
 * Fills one product's price detail card. SetPriceDetail clears the old generated lines, stores the
 * unit, adds one bold line per description feature and an optional red price line, then assigns
 * PriceData. The PriceData setter writes the material, code, unit, volume, package and weight
 * texts, so unit must be stored before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PriceDetailNode : MonoBehaviour
{
    public Transform detailParent;
    public GameObject txtPrefab;
    public Text mMaterialDesTxt;
    public RectTransform MaterialTrans;
    public Text mCodeTxt;
    public Text mUnitTxt;
    public Text mVolumeTxt;
    public Text mNumberUnitTxt;
    public Text mKgTxt;
    public GameObject Sizeobj;
    public Text mSizeTxt;



    private string unit;

    private void Awake()
    {
        // The prefab serves only as a template; each clone is activated after it is made.
        txtPrefab.SetActive(false);

    }

    /// <summary>
    /// 设置产品的价格详情
    /// </summary>
    public void SetPriceDetail(ServiceResponseProductPriceData data, string unit, string size, bool isHotSelling)
    {
        // Old lines are removed even when data is null, so a null call leaves an empty list and
        // the other texts unchanged.
        DestroyTxtParentChild();

        this.unit = unit;

        if (data == null) { return; }

        // 将产品的特性做分行处理，加入到界面上
        string[] descriptionParts = data.Description.Split(' ');
        // The last space-separated part is skipped, and each other part shows the text after its
        // first colon; a part with no colon is shown whole. For "Color:Red Size:L x", the lines
        // are " Red" and " L".
        for (int i = 0; i < descriptionParts.Length - 1; i++)
        {
            int colonIndex = descriptionParts[i].IndexOf(":");
            string optionValue = descriptionParts[i].Remove(0, colonIndex + 1);

            GameObject go = Instantiate(txtPrefab);
            go.transform.SetParent(detailParent, true);
            go.gameObject.SetActive(true);
            go.transform.localScale = Vector3.one;
            go.GetComponent<Text>().text = string.Format(" {0}", optionValue);
            go.GetComponent<Text>().fontStyle = FontStyle.Bold;
        }

        // 将产品的促销价格处理，加入到界面上
        if (!isHotSelling)
        {
            // The price line appears only for items that are not hot-selling, with a positive
            // price and a non-zero range type; 12.5 shows as "￥:12.50".
            if (data.FinallyPrice > 0 && PCController.CurrentRangeType != 0)
            {
                GameObject go = Instantiate(txtPrefab);
                go.transform.SetParent(detailParent, true);
                go.gameObject.SetActive(true);
                go.transform.localScale = Vector3.one;
                go.GetComponent<Text>().alignment = TextAnchor.MiddleRight;
                go.GetComponent<Text>().text = string.Format("<color=red>￥:{0:F2}</color>  ", data.FinallyPrice);
                go.GetComponent<Text>().fontStyle = FontStyle.Bold;
            }
        }
        PriceData = data;
    }

    ServiceResponseProductPriceData PriceData
    {
        set
        {
            mMaterialDesTxt.text = string.Format("{0}", value.MaterialDescription);
            string[] descriptionLines = mMaterialDesTxt.text.Split("\n"[0]);
            int allLength = 0;
            foreach (var item in descriptionLines)
            {
                // Each line counts as ceil(length / 23) rows; lines of 30 and 10 characters give 2
                // + 1 = 3 rows, so the height is 60, while a single row gives 35.
                allLength += Mathf.CeilToInt(item.Length / 23.0f);
            }
            MaterialTrans.sizeDelta = new Vector2(MaterialTrans.sizeDelta.x, allLength > 1 ? 20 * allLength : 35);

            mCodeTxt.text = string.Format("{0}", value.ProductCode);
            mUnitTxt.text = string.Format("{0}", unit);
            mVolumeTxt.text = string.Format("{0}", value.VolumeCubicMeter);
            mNumberUnitTxt.text = string.Format("{0}", value.PackageCount);
            mKgTxt.text = string.Format("{0}", value.WeightKG);
            if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
            {
                // Outside simplified Chinese, the row two levels above the unit text is hidden,
                // and nothing here shows it again.
                mUnitTxt.gameObject.transform.parent.parent.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 删除除了第一个之外的所有子对象
    /// </summary>
    private void DestroyTxtParentChild()
    {
        // Child 0 is kept. Destroy takes effect at the end of the frame.
        for (int i = detailParent.childCount - 1; i >= 1; i--)
        {
            Destroy(detailParent.GetChild(i).gameObject);
        }
    }
}
