/*
 * Creates one button per ability category for the local tank and decides which ones may level up.
 * LoadButtons fills each button's title and icon from AbilityCategoryData. ShowLevelUpButtons
 * offers a level-up on each button whose category is still below level 3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 技能面板：坦克的每个技能一个按钮，每升三级可以提升一个技能
    /// </summary>
    public class AbilityPanel : MonoBehaviour
    {
        public GameObject abilityButtonPrefabs;

        public void LoadButtons(List<int> abilityCategoryIDs)
        {
            Tank tank = Tank.LocalPlayerInstance.GetComponent<Tank>();
            foreach (int ID in abilityCategoryIDs)
            {
                // Level 0 means not learned; ShowLevelUpButtons and LevelUpClick index abilityDic
                // by the button's ID, so the entry must exist first.
                tank.abilityDic[ID] = 0;
                AbilityCategoryData acd = GameData.getSingleData<AbilityCategoryData>(ID);
                AbilityButton button = Instantiate(abilityButtonPrefabs, transform).GetComponent<AbilityButton>();
                button.ID = ID;
                button.txtTitle.text = acd.Title;
                button.icon.sprite = Resources.Load<Sprite>(acd.PicName);
                button.coolingImage.gameObject.SetActive(false);
            }
        }

        public void ShowLevelUpButtons()
        {
            Tank tank = Tank.LocalPlayerInstance.GetComponent<Tank>();
            foreach (AbilityButton button in GetComponentsInChildren<AbilityButton>())
            {
                // Levels 0 to 2 can still rise, so a category tops out at 3.
                button.levelUpButton.SetActive(tank.abilityDic[button.ID] < 3);
            }
        }
    }
}
