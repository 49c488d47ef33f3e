/*
 * Ties one ability category of the local player's tank to a UI button. LevelUpClick raises the
 * tank's stored level for the category, swaps the tank's Ability object for one at the new level,
 * and hides the level-up buttons of all sibling buttons, so each offer spends one level. Click
 * releases the ability if it was never used or its cooldown has passed, and starts the cooldown
 * display.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 技能按钮：Click释放技能（冷却中无效），LevelUpClick提升技能等级
    /// </summary>
    public class AbilityButton : MonoBehaviourBase
    {
        public Image icon;
        public Text txtTitle;
        public Text txtLevel;
        public GameObject levelUpButton;
        public CoolingImage coolingImage;
        [System.NonSerialized] public int ID;

        private Ability ability;

        public void LevelUpClick()
        {
            Tank tank = Tank.LocalPlayerInstance.GetComponent<Tank>();
            int level = tank.abilityDic[ID] + 1;
            tank.abilityDic[ID] = level;
            // The old object is removed first so the tank keeps one ability per category; ability
            // stays null until the first level-up, so Click does nothing before then.
            tank.Abilitys.Remove(ability);
            ability = Ability.getSingle(ID, level);
            ability.ReleaseUnit = tank;
            tank.Abilitys.Add(ability);
            txtLevel.text = level.ToString();
            foreach (AbilityButton button in transform.parent.GetComponentsInChildren<AbilityButton>())
            {
                button.levelUpButton.SetActive(false);
            }
            playSoundEffect("sound-ui-opera");
        }

        public void Click()
        {
            // ReleaseTime 0 means never released; with CoolingTime 8 and a release at 10, the next
            // release needs Time.time above 18.
            if (ability != null && (ability.ReleaseTime == 0 || Time.time - ability.ReleaseTime > ability.CoolingTime))
            {
                ability.ReleaseTime = Time.time;
                ability.execute();
                coolingImage.coolingTime = (float)ability.CoolingTime;
                coolingImage.Show();
            }
        }
    }
}
