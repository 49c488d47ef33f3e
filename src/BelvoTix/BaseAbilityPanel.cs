/*
 * Offers up to three random ability upgrades for the controlled tank. Show slides the panel in,
 * rebuilds its buttons and hides the restore panel. Each button's click later hides this panel and
 * brings the restore panel back, so the two panels take turns. Abilities already at level 3 are
 * never offered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    public class BaseAbilityPanel : MonoBehaviour
    {
        public GameObject baseAbilityButtonPrefabs;

        //控制器
        private ControllerBase cb;

        private void Awake()
        {
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        void Update()
        {
        }

        public void Show()
        {
            gameObject.SetActive(true);
            AnimSystem.UguiMove(
                        gameObject,
                        new Vector3(0, -110, 0),
                        new Vector3(0, 110, 0),
                        0.5f,
                        0);

            //加载按钮
            LoadButtons();

            //停掉恢复按钮
            GameObject go = GameObject.Find("UI");
            if (go != null)
            {
                UIControllerExtend uce = go.GetComponent<UIControllerExtend>();
                if (uce != null && uce.restorePanel != null)
                {
                    uce.restorePanel.SetActive(false);
                }
            }
        }

        private void LoadButtons()
        {
            //随机
            List<int> list = new List<int>();
            //清除
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            if (cb != null && cb.character != null)
            {
                //获取随机属性
                Tank tank = cb.character.GetComponent<Tank>();
                // Only abilities whose level is not 3 are candidates.
                List<KeyValuePair<int, int>> candidates = tank.baseAbilityDic.Where(a => a.Value != 3).ToList();
                //3个随机结果
                for (int i = 0; i < 3 && candidates.Count > 0; i++)
                {
                    int index = UnityEngine.Random.Range(0, candidates.Count);
                    list.Add(candidates[index].Key);
                    //去除相应结果
                    candidates.Remove(candidates[index]);
                }
            }
            //加载按钮
            foreach (int ID in list)
            {
                GameObject button = Instantiate(baseAbilityButtonPrefabs, transform);
                //设置ID
                BaseAbilityButton baseAbilityButton = button.GetComponent<BaseAbilityButton>();
                // Title and icon come from the BaseAbilityData row keyed by the ability ID; its
                // Image field is a Resources path.
                BaseAbilityData bad = GameData.getSingleData<BaseAbilityData>(ID);
                baseAbilityButton.txtTitle.text = bad.Title;
                baseAbilityButton.ID = ID;
                baseAbilityButton.icon.sprite = Resources.Load<Sprite>(bad.Image);
            }
        }
    }
}
