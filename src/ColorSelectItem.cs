/*
 * One color swatch in a color picker. setData fills the swatch and shows the price and lock
 * overlay only when the color is locked. A click plays a sound and reports the id, the unlock
 * state and the item itself through doChangeColor, and showAsUnlock removes the lock later.
 */
using BelvoTix;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorSelectItem : MonoBehaviourBase
{

    public Text priceText;

    public Image colorImage;

    public GameObject lockPanel;

    int colorId;
    int colorPrice;

    public Action<int, bool, ColorSelectItem> doChangeColor;

    bool isUnLocked;
    
    // Use this for initialization
    void Start()
    {
        // Start replaces any inspector value with this object's own Image.
        colorImage = GetComponent<Image>();
    }

    public void setData(int colorId, string hexColor, int price, bool isUnLocked = false)
    {
        this.isUnLocked = isUnLocked;
        this.colorId = colorId;

        colorPrice = price;

        colorImage.color = ColorUtils.hexToColor(hexColor);
        if (isUnLocked)
        {
            lockPanel.SetActive(false);
        }
        else
        {
            priceText.text = price.ToString();
            lockPanel.SetActive(true);
        }

    }

    public void onButtonClick()
    {
        this.playSoundEffect("sound-ui-opera");
        // Passing the item itself lets the receiver act on it, for instance by calling
        // showAsUnlock.
        if (doChangeColor != null) doChangeColor(colorId, isUnLocked, this);
    }

    public void showAsUnlock()
    {
        this.lockPanel.SetActive(false);
        this.isUnLocked = true;
    }

}
