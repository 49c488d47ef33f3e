/*
 * Holds the image, price, description and buy button of one rune for sale, and sets the buy
 * button's label from localized text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneBuyItem : MonoBehaviour
{

    public Image runeImage;

    public Text priceText;

    public Text descText;

    public Button buyButton;

    // Use this for initialization
    void Start()
    {
        buyButton.transform.GetComponentInChildren<Text>().text = GameData.getText("112");
    }
}
