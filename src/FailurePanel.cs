/*
 * Defeat screen. Start localizes its labels. ShowGoldRewardedAd plays a Unity Ads rewarded video,
 * and HandleShowResult credits adGoldCount gold only when the video finished, then hides the
 * double-gold button and updates the gold label. A skipped or failed video changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class FailurePanel : MonoBehaviour
{

	public Text txtResult;
    public GameObject btnCancel;
    public Text txtEnd;
    public Text txtKill;
    public Text labGet; 
    public Text txtGoldCount;
    public Text txtExpCount;
    
    const string RewardedPlacementId = "rewardedVideo";

    /// <summary>
    /// Amount credited when a video finishes; the label then shows twice this value.
    /// </summary>
    [System.NonSerialized] public int adGoldCount;
    public Button doubleGoldButton;
    void Start()
    {
        txtEnd.text = GameData.getText("23");
		txtResult.text = GameData.getText("11");
        labGet.text = GameData.getText("36"); 
		btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowGoldRewardedAd()
    {
        // If no video is ready, the click does nothing.
        if (!Advertisement.IsReady(RewardedPlacementId))
        {
            return;
        }
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(RewardedPlacementId, options);
    }

    private void HandleShowResult(ShowResult result)
    {
       
        switch (result)
        {
            case ShowResult.Finished:
                //发奖励
                GlobalManager.AddGold(adGoldCount);
                this.doubleGoldButton.gameObject.SetActive(false);
                txtGoldCount.text = "X" + adGoldCount * 2;
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
}
