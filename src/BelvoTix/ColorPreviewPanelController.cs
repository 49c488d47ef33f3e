/*
 * Shows a preview of a tank tinted in one colour and lets the player buy that colour. showPanel
 * must run first, because it stores the tank, colour id, price and list item that the buttons
 * later act on. The unlock button opens a confirm dialog. Accepting it runs tryToUnlockColor,
 * which checks gold, records the colour, charges and saves, then closes the panel and notifies
 * both the onUnlocked listener and the item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CnControls;
using DG.Tweening;
using RangerNet;
using System;

namespace BelvoTix
{
    //颜色预览面板控制器
    public class ColorPreviewPanelController : UIPanelBase
    {
        GameObject tankDisplayObj;
        int colorId;
        int price;
        ColorSelectItem target;
        public Action onCanceled;
        public Action<int> onUnlocked;

        public Text costText;
        public Button btnBack;
        public Text title;
        public void showPanel(GameObject tank, Color color, int colorId, int price, ColorSelectItem target)
        {
            Show(true);
            this.tankDisplayObj = tank;
            this.colorId = colorId;
            this.price = price;
            this.target = target;
            // Only the display tank is tinted here; no purchase or saved data changes until the
            // unlock is accepted.
            tankDisplayObj.GetComponent<TankDisplay>().SetTankColor(color);
            costText.text = this.price.ToString();
            title.text=GameData.getText("65");
            btnBack.transform.Find("Text").GetComponent<Text>().text= GameData.getText("62");
		}
        public void onCancelClicked()
        {
            Hide(false);
            if (onCanceled != null)
            {
                onCanceled();
            }
        }
        public void onUnlockClicked()
        {
            this.ShowConifrmPanel(string.Format(GameData.getText("104"), price), () =>
            {
                tryToUnlockColor();
            }, null, true);
        }
        void tryToUnlockColor()
        {
            UserData ud = GlobalManager.getUserData();
            if (ud.Gold < price)
            {
                TipsManager.Show(GameData.getText("60"), null);
                return;
            }
            if (ud.Colors == null)
                ud.Colors = new List<int>();
            // The id is appended without checking whether it is already in the list, and the user
            // record is saved only after both this and the gold change.
            ud.Colors.Add(colorId);
            GlobalManager.AddGold(-price);
            GlobalManager.saveUserData(ud);
            Hide(true);
            if (onUnlocked != null)
            {
                onUnlocked(colorId);
            }
            TipsManager.Show(GameData.getText("61"), null);
            target.showAsUnlock();

        }
    }

}
