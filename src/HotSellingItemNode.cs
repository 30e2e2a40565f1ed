/*
 * Holds one product card's image, name and price texts, and its detail and buy buttons, for
 * HotSellingPanel to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotSellingItemNode : MonoBehaviour
{
    public RawImage image; 
    public Text NameText;   
    public Text PriceText;

    public Button DetailBtn;
    public Button BuyBtn;
}
