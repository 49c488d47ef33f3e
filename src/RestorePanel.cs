/*
 * Lists the local tank's restore props as buttons and slides the panel into view.
 * ShowAndRefreshRoyalePropPanel always rebuilds the buttons first. It then shows the panel through
 * the UIControllerExtend on the UI object, but only when the base ability panel exists and is
 * hidden and the restore panel is not already active.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestorePanel : MonoBehaviour
{

    public GameObject restoreButtonPrefab;

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowAndRefreshRoyalePropPanel()
    {
        LoadButtons();

        GameObject go = GameObject.Find("UI");
        if (go != null)
        {
            UIControllerExtend uce = go.GetComponent<UIControllerExtend>();
            GameObject restorePanel = uce.restorePanel;
            GameObject baseAbilityPanel = uce.baseAbilityPanel;
            if (baseAbilityPanel != null && !baseAbilityPanel.gameObject.activeInHierarchy)
            {
                if (restorePanel != null)
                {
                    if (!restorePanel.gameObject.activeInHierarchy)
                    {
                        restorePanel.SetActive(true);
                        // Slides the panel from y -110 to y 110 over half a second.
                        AnimSystem.UguiMove(restorePanel, new Vector3(0, -110), new Vector3(0, 110), 0.5f);
                    }

                }
            }

        }

    }

    private void LoadButtons()
    {
        if (BelvoTix.Tank.LocalPlayerInstance != null)
        {
            BelvoTix.Tank tank = BelvoTix.Tank.LocalPlayerInstance.GetComponent<BelvoTix.Tank>();
            if (tank != null)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed during
                // this loop and each old button is reached.
                for (int i = 0; i < this.transform.childCount; i++)
                {
                    Destroy(this.transform.GetChild(i).gameObject);
                }

                foreach (var item in tank.propDic.Keys)
                {
                    // Only props with a count above zero get a button. Its title and icon come
                    // from the prop's RoyalePropData, and its ID is what RestoreButton.PropClick
                    // acts on.
                    if (tank.propDic[item] > 0)
                    {

                        GameObject rbGo = Instantiate(restoreButtonPrefab, this.transform);
                        RestoreButton rb = rbGo.GetComponent<RestoreButton>();

                        RoyalePropData data = GameData.getSingleData<RoyalePropData>(item);
                        rb.txtTitle.text = data.Title;
                        rb.ID = item;
                        rb.icon.sprite = Resources.Load<Sprite>(data.Image);
                        rb.txtCount.text = tank.propDic[item].ToString();
                    }
                }

            }
        }
    }
}
