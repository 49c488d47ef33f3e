/*
 * Builds the team end-of-match scoreboard. Start fills the fixed captions from GameData text keys
 * and hides the replay button outside Battle custom rooms. ShowList creates one
 * TeamScoreBoardPanel per team list. The two button handlers leave by loading either the Main or
 * the Loading scene.
 */
using System.Collections.Generic;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

public class TeamGameEndDataPanel : MonoBehaviourBase
{

    public Text txtTitle;
    public Text txtRedScore;
    public Text txtBlueScore;
    public GameObject teamDataContentPanel;
    public GameObject teamScoreBardPanelPrefab;
    public Text txtRedTitle;
    public Text txtBlueTtitle;
    public Button btnCancel;
    public Button btnAgain;

    void Start()
    {
        txtTitle.text = GameData.getText("47");

        txtRedTitle.text = GameData.getText("120");
        txtBlueTtitle.text = GameData.getText("121");
        btnCancel.transform.GetComponentInChildren<Text>().text = GameData.getText("118");
        btnAgain.transform.GetComponentInChildren<Text>().text = GameData.getText("119");

        // Only a Battle custom room keeps the replay button, so every other room event leaves just
        // the return button.
        if (GlobalManager.CustomRoomEvent != CustomRoomEvent.Battle)
        {
            btnAgain.gameObject.SetActive(false);
        }
    }
    void Update()
    {

    }

    public void ShowList(List<List<TopItem>> lists)
    {

        // Each inner list becomes its own board under teamDataContentPanel. Existing boards are
        // not removed, so a second call appends more.
        foreach (var x in lists)
        {
            GameObject gameObject = Instantiate(teamScoreBardPanelPrefab, teamDataContentPanel.transform);


            TeamScoreBoardPanel teamScore = gameObject.GetComponent<TeamScoreBoardPanel>();

            teamScore.ShowList(x);
        }

    }

    public void ButtonReturnClick()
    {
        GlobalManager.loadScene("Main");
        playSoundEffect("sound-ui-opera");
    }
    public void ButtonAgainClick()
    {
        GlobalManager.loadScene("Loading");
        playSoundEffect("sound-ui-opera");
    }
}
