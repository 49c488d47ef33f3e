/*
 * Result screen for the defense mode. Start localizes the title and both button labels. ShowResult
 * puts the wave count into text 58 and the kill count into text 30 through string.Format. The
 * buttons load the Main scene or the Loading scene.
 */
using UnityEngine;
using UnityEngine.UI;
using BelvoTix;

public class DefenseSuccessPanel : MonoBehaviourBase
{
    public Text txtTitle;
    public Text txtResult;
    public Text txtKill;
    //返回城镇
    public Button btnCancel;
    //再来一局
    public Button btnAgain;

    // Use this for initialization
    void Start()
    {
        txtTitle.text = GameData.getText("23");
        btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
        btnAgain.transform.GetComponentInChildren<Text>().text = GameData.getText("119");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowResult(int wave,int kill)
    {
        var tips = string.Format(GameData.getText("30"), kill);

        txtKill.text = tips;

        txtResult.text = string.Format(GameData.getText("58"), wave);
    }

    /// <summary>
    /// 返回城镇
    /// </summary>
    public void ButtonReturnClick()
    {
        GlobalManager.loadScene("Main");
        this.playSoundEffect("sound-ui-opera");
    }

    /// <summary>
    /// 再来一局
    /// </summary>
    public void ButtonAgainClick()
    {
        // Unlike the mode buildings, this does not set GlobalManager.loadingSceneName or
        // modeCategory before loading.
        GlobalManager.loadScene("Loading");
        this.playSoundEffect("sound-ui-opera");
    }

}
