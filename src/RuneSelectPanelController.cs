/*
 * Lists every rune type for one rune slot, each row showing its description, owned count and
 * sprite, and lets the player equip, swap or unequip. Equipping or unequipping moves one rune
 * between the slot list and the owned counts. It then saves user data, shows a tip, raises
 * onUpdated and hides the panel.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class RuneSelectPanelController : UIPanelBase
{
    public GameObject RuneSelectPrefab;
    public GameObject layoutPanel;
    public Button unequipButton;
    public Action onUpdated;

    private List<RuneData> _runeDatas;

    /// <summary>
    /// Rune data is loaded once and cached. On later calls the earlier rows are removed first, then
    /// one row per rune is rebuilt.
    /// </summary>
    public void Init(Dictionary<RuneCategory, string> runeImages, int index)
    {
        if (_runeDatas == null)
        {
            this._runeDatas = GameData.getAllData<RuneData>();
        }
        else
        {
            layoutPanel.RemoveAllChildren();
        }
        var userData = GlobalManager.getUserData();
        var userRune = userData.Runes.FirstOrDefault(r => r.Index == index);
        foreach (var data in this._runeDatas)
        {
            var go = UnityEngine.Object.Instantiate(RuneSelectPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(layoutPanel.transform, false);
            var item = go.GetComponent<RuneSelectItem>();

             item.descText.text = data.Description;
             // First throws if the owned counts have no entry for this rune ID.
             var count = userData.RunesAvaiable.First(r => r.RuneID == data.ID).Count;
             item.countText.text = "x " + count;
            item.runeImage.sprite = Resources.Load<Sprite>(runeImages[(RuneCategory)data.Category]);
            // The rune already in this slot gets only an unequip button. Every other rune gets a
            // select button, disabled when none are owned.
            var currentUsing = userRune != null && userRune.RuneID == data.ID;
            if (currentUsing)
            {
                item.selectButton.gameObject.SetActive(false);
                item.unequipButton.gameObject.SetActive(true);
                item.unequipButton.onClick.RemoveAllListeners();
                item.unequipButton.onClick.AddListener(() =>
                    {
                        this.unequipRune(index);
                    });
            }
            else
            {
                item.selectButton.gameObject.SetActive(true);
                item.unequipButton.gameObject.SetActive(false);
                if (count > 0)
                {
                    item.selectButton.interactable = true;
                    item.selectButton.onClick.RemoveAllListeners();
                    // Each listener captures its own data and index, because a foreach variable is
                    // fresh on every iteration.
                    item.selectButton.onClick.AddListener(() =>
                        {
                            this.onRuneSelected(data, index);
                        });
                }
                else
                {
                    item.selectButton.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// Swapping returns the old rune to the owned counts. For example, switching a slot from rune 1
    /// to rune 3 raises rune 1's count by one and lowers rune 3's by one, so the total stays the
    /// same.
    /// </summary>
    private void onRuneSelected(RuneData data, int index)
    {
        var userData = GlobalManager.getUserData();
        var oldRune = userData.Runes.Find(r => r.Index == index);
        if (oldRune != null)
        {
            userData.Runes.Remove(oldRune);
            var oldCount = userData.RunesAvaiable.FirstOrDefault(r => r.RuneID == oldRune.RuneID);
            if (oldCount != null)
            {
                oldCount.Count += 1;
            }
        }
        userData.Runes.Add(new UserRune()
            {
                Index = index,
                RuneID = data.ID
            });
        userData.RunesAvaiable.First(r => r.RuneID == data.ID).Count -= 1;
        GlobalManager.saveUserData(userData);
        TipsManager.Show(GameData.getText("101"));
        if (this.onUpdated != null)
        {
            this.onUpdated();
        }

        this.Hide();
    }

    /// <summary>
    /// The slot is expected to hold a rune, since the unequip button is shown only on the equipped
    /// row. That rune's owned count goes up by one.
    /// </summary>
    private void unequipRune(int index)
    {
        var userData = GlobalManager.getUserData();
        var userRune = userData.Runes.Find(r => r.Index == index);
        userData.Runes.Remove(userRune);
        userData.RunesAvaiable.First(r => r.RuneID == userRune.RuneID).Count += 1;
        GlobalManager.saveUserData(userData);
        TipsManager.Show(GameData.getText("102"));
        if (this.onUpdated != null)
        {
            this.onUpdated();
        }
        this.Hide();
    }
}
