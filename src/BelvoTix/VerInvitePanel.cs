/*
 * Checks an invitation code once per user and grants bonus gold. VerificationClick checks the
 * input on the main thread, shows the loading panel and starts VerificationHandle on a background
 * thread through the delegate's BeginInvoke. That thread stores the server response and raises
 * isVerDone. Update polls the flag each frame and runs VerificationCallback on the main thread,
 * which applies the result to user data and UI, then clears the flag and hides the loading panel.
 */
using System;
using GemTD_API.Communication.Request;
using GemTD_API.Communication.Response;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
public class VerInvitePanel : MonoBehaviour
{
    public delegate void AsyncEventHandler(int invitationID);

    /// <summary>
    /// Gold granted on a successful check, also inserted into the success message.
    /// </summary>
    public const int ADD_GOLD = 200;
    public Text txtTitle;
    public Text labVer;
    public InputField inputInviteID;
    public Button btnVer;

    public GameObject loadingPanel;
    private MainUIController muc;
    private volatile bool isVerDone = false;
    private ValidationInvitationResponse valInvResponse;
    // Use this for initialization
    void Start()
    {
        muc = GameObject.Find("UI").GetComponent<MainUIController>();

        txtTitle.text = GameData.getText("66");
        labVer.text = GameData.getText("70");
        btnVer.transform.Find("Text").GetComponent<Text>().text = GameData.getText("68");
    }

    // Update is called once per frame
    void Update()
    {
        if (isVerDone)
        {
            VerificationCallback();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void VerificationClick()
    {
        var userData = GlobalManager.getUserData();
        // Users who are already verified only get a message. For everyone else, an empty entry,
        // text that does not parse (TryParse leaves 0) or a value of 0 or below is ignored without
        // feedback.
        if (userData.IsInvitationVerification == (int)BoolenEnum.FALSE)
        {
            if (!string.IsNullOrEmpty(inputInviteID.text))
            {
                int invitationID = 0;
                int.TryParse(inputInviteID.text, out invitationID);
                if (invitationID > 0)
                {

                    // A code equal to the user's stored InvitationID is refused with a message and
                    // is not sent.
                    if (userData.InvitationID != invitationID)
                    {
                        loadingPanel.gameObject.SetActive(true);
                        AsyncEventHandler handler = VerificationHandle;
                        handler.BeginInvoke(invitationID, null, null);
                    }
                    else
                    {
                        TipsManager.Show(GameData.getText("77"), null);
                    }
                }
            }
        }
        else
        {
            TipsManager.Show(GameData.getText("87"), null);
        }
    }

    void VerificationHandle(int invitationID)
    {
        try
        {
            valInvResponse = ApiManager.ValidationInvitation(invitationID);
            print(valInvResponse.Result);
        }
        catch (Exception e)
        {
            valInvResponse = null;
            TipsManager.Show(GameData.getText("78"), null);
        }

        // Set even when the call throws, so the callback always runs and the loading panel always
        // closes.
        isVerDone = true;
    }

    void VerificationCallback()
    {
        if (valInvResponse != null)
        {
            if (valInvResponse.Result)
            {
                var userData = GlobalManager.getUserData();
                userData.IsInvitationVerification = (int)BoolenEnum.TRUE;
                GlobalManager.saveUserData(userData);
                GlobalManager.AddGold(ADD_GOLD);
                TipsManager.Show(string.Format(GameData.getText("82"), ADD_GOLD), null);
                muc.btnVer.gameObject.SetActive(false);
            }
            else
            {
                if (valInvResponse.ErrorCode == "04")
                {
                    TipsManager.Show(GameData.getText("79"), null);

                }
                else if (valInvResponse.ErrorCode == "05")
                {
                    TipsManager.Show(GameData.getText("80"), null);
                }
                else
                {
                    TipsManager.Show(GameData.getText("81"), null);
                }
            }
        }
        // Clearing the flag stops Update from repeating the callback every frame.
        isVerDone = false;
        loadingPanel.gameObject.SetActive(false);
    }

}
}
