/*
 * One choice button on the ability panel. Clicking it hides the panel, raises the controlled
 * tank's level for the ability in ID and applies it, plays a click sound, then slides the restore
 * panel back into view. BaseAbilityPanel fills in ID, title and icon when it creates the button,
 * and Start finds the UI and Controller objects by name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class BaseAbilityButton : MonoBehaviourBase
    {
        public Text txtTitle;
        public Image icon;
        [System.NonSerialized]public int ID;

        private UIControllerExtend uce;
        private ControllerBase cb;

        private void Start()
        {
            // The UI object must exist, but the Controller object is optional; without it Click
            // only hides panels and plays the sound.
            uce = GameObject.Find("UI").GetComponent<UIControllerExtend>();
            if(GameObject.Find("Controller"))
            {
                cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            }            
        }

        private void Update()
        {
        }

        //按钮被点击
        public void Click()
        {
            //隐藏面板
            uce.baseAbilityPanel.SetActive(false);
            //给予英雄技能属性
            if(cb!=null && cb.character!=null)
            {
                Tank tank = cb.character.GetComponent<Tank>();
                // Levels are kept per ability ID in baseAbilityDic; for example, a level of 1
                // becomes 2 before AbilityHandle applies it.
                tank.baseAbilityDic[ID] = tank.baseAbilityDic[ID] + 1;
                tank.AbilityHandle(ID);
            }    

            //按钮点击音效
            playSoundEffect("sound-ui-opera");

            GameObject go = GameObject.Find("UI");
            if(go!=null)
            {
                UIControllerExtend uce = go.GetComponent<UIControllerExtend>();
                if(uce!=null && uce.restorePanel!=null)
                {
                    // This undoes BaseAbilityPanel.Show, which hid the restore panel; the slide
                    // runs from y -110 to 110 over 0.5 seconds.
                    uce.restorePanel.SetActive(true);
                    //揭示特效
                    AnimSystem.UguiMove(
                        uce.restorePanel,
                        new Vector3(0, -110, 0),
                        new Vector3(0, 110, 0),
                        0.5f,
                        0);
                }
            }
        }

    }
}
