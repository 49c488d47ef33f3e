/*
 * One selectable decoration in a shop list, driven by a UI Toggle. setData must come before
 * toggleLock or setAsUnlock, because the locked branch reads data.Price. Selecting shows the
 * highlight and reports the decoration ID, the unlock state and the item through onItemSelected.
 */
using BelvoTix;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DecorationItem : MonoBehaviour
{
    public Image previewImage;

    public Text priceText;

    public GameObject lockPanel;

    //选中
    public Image selectedImage;

    private bool isUnlocked;

    private DecorationData data;

    public Action<int, bool, DecorationItem> onItemSelected;

    public void setAsUnlock()
    {
        isUnlocked = true;
        this.lockPanel.SetActive(false);

        toggleLock();
    }

    public void setData(DecorationData data,bool isUnlocked = false)
    {
        this.data = data;
        previewImage.sprite = Resources.Load<Sprite>(data.Image);
        this.isUnlocked = isUnlocked;
        toggleLock();
    }

    public void toggleLock()
    {
        if (isUnlocked)
        {
            lockPanel.SetActive(false);
        }
        else
        {
            // The price is written only while locked, since the lock panel that shows it is hidden
            // otherwise.
            priceText.text = data.Price.ToString();
            lockPanel.SetActive(true);
        }
    }

    public void onToggleValueChange(bool selected)
    {
        selectedImage.gameObject.SetActive(selected);
        // Only selection is reported; deselecting just hides the highlight. An item without data
        // reports ID -1.
        if (selected && onItemSelected != null)
        {
            int id = (data != null ? data.ID : -1);
            this.onItemSelected(id, isUnlocked, this);
        }
    }
}
