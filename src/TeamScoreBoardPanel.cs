/*
 * Fills one team's scoreboard by instantiating a row prefab under content for every TopItem and
 * copying its name, kills, deaths and score into the row.
 */
using System.Collections.Generic;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class TeamScoreBoardPanel : MonoBehaviour
{

    public GameObject content;
    public GameObject teamGameEndDataPanelItemPrefab;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void ShowList(List<TopItem> lists)
    {
        foreach (TopItem x in lists)
        {

            GameObject gameObject = Instantiate(teamGameEndDataPanelItemPrefab, content.transform);

            TeamGameEndDataPanelItem itemPanel = gameObject.GetComponent<TeamGameEndDataPanelItem>();

            itemPanel.txtName.text = x.Name;
            itemPanel.txtKill.text = x.KillCount.ToString();
            itemPanel.txtDead.text = x.DeadCount.ToString();
            itemPanel.txtScore.text = x.Score.ToString();
            // The MVP label and currentImage are only ever switched on here, so the row prefab
            // must start with both hidden. Rows are never cleared between calls.
            if (x.IsMVP)
            {
                itemPanel.labMVP.gameObject.SetActive(true);
            }

            if (x.IsMine)
            {
                itemPanel.currentImage.gameObject.SetActive(true);
            }
        }
    }

}
