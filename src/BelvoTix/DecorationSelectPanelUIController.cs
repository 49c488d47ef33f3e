/*
 * Lists every decoration as a toggle item, previews the chosen one on a display tank, and either
 * confirms the choice or sells a locked decoration. Item data loads once, lazily, from showPanel
 * or Start. Each item's selection event feeds onItemSelected, which sets the selected data, its
 * unlocked flag and the target item. On confirm, an unlocked choice closes the panel and is
 * reported through onConfirmed, while a locked one goes through a confirm dialog to be purchased.
 */
using UnityEngine;
using UnityEngine.UI;
using RangerNet;
using System;
using System.Linq;
using System.Collections.Generic;


namespace BelvoTix
{
    public class DecorationSelectPanelUIController : UIPanelBase
    {
        public Text txtTitle;
        public GameObject contentPanel;
        public GameObject itemPrefab;
        public GameObject unlockPanel;
        public Text priceText;
        public GameObject confirmText;
        GameObject tankDisplayObj;
        public Action onCanceled;
        public Button confirmButton;

        List<DecorationData> decorationDatas;

        DecorationData selectedDecorationData = null;
        bool selectedDecorationIsUnlocked = false;

        DecorationItem target;

        public Action<int> onConfirmed;
        public Text txtSelect;

        public void showPanel(GameObject tank, int defaultDecorationId)
        {
            // Data and items are built only once; later calls reuse them.
            if (decorationDatas == null)
                loadDataAndInit();
            Show(true);
            this.tankDisplayObj = tank;
            // A positive id is looked up with First, which throws if no loaded decoration has that
            // id. Zero or below means no decoration. Both cases count as unlocked, so confirm can
            // close the panel at once.
            if (defaultDecorationId > 0)
            {
                selectedDecorationData = decorationDatas.First(d => d.ID == defaultDecorationId);
                selectedDecorationIsUnlocked = true;
            }
            else
            {
                selectedDecorationData = null;
                selectedDecorationIsUnlocked = true;
            }


        }
        public void closePanel()
        {
            this.gameObject.SetActive(false);
            if (onCanceled != null)
            {
                onCanceled();
            }
        }


        // Use this for initialization
        void Start()
        {
            if (decorationDatas == null)
            {
                loadDataAndInit();
            }
			this.txtSelect.text = GameData.getText ("22");
			this.txtTitle.text = GameData.getText ("64");
        }

        public void onConfirmButtonClicked()
        {
            if (selectedDecorationIsUnlocked)
            {
                this.gameObject.SetActive(false);
                if (onConfirmed != null)
                {
                    // A null selection is reported as -1, meaning no decoration.
                    onConfirmed(selectedDecorationData != null ? selectedDecorationData.ID : -1);
                }
            }
            else
            {
                tryToUnlockDecoration();
            }
        }

        void loadDataAndInit()
        {
            UserData ud = GlobalManager.getUserData();

            decorationDatas = GameData.getAllData<DecorationData>();
            ToggleGroup tg = contentPanel.GetComponent<ToggleGroup>();
            // The first DecorationItem already under the content panel, inactive ones included, is
            // hooked up before new items are added, and it is given no data here.
            contentPanel.GetComponentsInChildren<DecorationItem>(true)[0].onItemSelected += onItemSelected;
            foreach (DecorationData dd in decorationDatas)
            {
                GameObject item = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
                item.transform.SetParent(contentPanel.transform, false);
                // An item counts as unlocked when the saved Decorations list contains its id; a
                // missing list means nothing is unlocked.
                bool isUnlocked = ud.Decorations == null ? false : ud.Decorations.Any(d => d == dd.ID);
                DecorationItem ci = item.GetComponent<DecorationItem>();
               
                ci.setData(dd, isUnlocked);
                ci.onItemSelected += onItemSelected;
                item.GetComponent<Toggle>().group = tg;
            }
        }

        void onItemSelected(int id, bool isUnlocked, DecorationItem target)
        {

            // An id of -1 clears the selection and removes the decoration from the display tank,
            // which needs no purchase.
            if (id == -1)
            {
                Debug.Log("remove decoration");
                selectedDecorationData = null;
                selectedDecorationIsUnlocked = true;
                this.target = target;
                unlockPanel.SetActive(false);
                confirmText.SetActive(true);
                tankDisplayObj.GetComponent<TankDisplay>().DetachTankDecoration();
                return;
            }
            DecorationData dd = decorationDatas.First(d => d.ID == id);
            selectedDecorationData = dd;
            selectedDecorationIsUnlocked = isUnlocked;
            this.target = target;
            if (isUnlocked)
            {
                unlockPanel.SetActive(false);
                confirmText.SetActive(true);
            }
            else
            {
                unlockPanel.SetActive(true);
                confirmText.SetActive(false);
                priceText.text = dd.Price.ToString();
            }
            // Locked decorations are still previewed on the tank; only the price panel differs.
            tankDisplayObj.GetComponent<TankDisplay>().SetTankDecoration(dd);
        }

        void tryToUnlockDecoration()
        {
            // The selection is captured now, so accepting the dialog buys this decoration even if
            // the selection changes first.
            DecorationData dd = selectedDecorationData;
            ShowConifrmPanel(string.Format(GameData.getText("104"), dd.Price), () =>
            {
                UserData ud = GlobalManager.getUserData();
                if (ud.Gold < dd.Price)
                {
                    TipsManager.Show(GameData.getText("60"), null);
                    return;
                }
                if (ud.Decorations == null)
                    ud.Decorations = new List<int>();
                // The id is appended without a duplicate check, and the user record is saved after
                // the gold change.
                ud.Decorations.Add(dd.ID);
                GlobalManager.AddGold(-dd.Price);
                GlobalManager.saveUserData(ud);

                selectedDecorationIsUnlocked = true;
                // After a purchase the panel stays open with the item shown as unlocked, and the
                // next confirm press reports it through onConfirmed.
                target.setAsUnlock();
                unlockPanel.SetActive(false);
                confirmText.SetActive(true);
                RewardContent rc = new RewardContent();
                rc.Title = GameData.getText("64");
                rc.Tip = GameData.getText("61");
                rc.Icon = Resources.Load<Sprite>(dd.Image);
                RewardsNotifyManager.Show(rc, null);
            }, null, true);
        }






    }
}
