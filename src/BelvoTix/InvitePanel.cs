/*
 * Runs the invitation server calls off the main thread and applies their result from Update. Load
 * shows the loading panel and starts LoadHandle through BeginInvoke. LoadHandle creates an
 * invitation if none is stored, claims coins if asked, fetches the totals and raises isDone. The
 * next Update hides the loading panel, saves the invitation ID, pays any claimed coins and fills
 * the texts. On an exception or a false Result it shows text 59 instead.
 */
using System;
using GemTD_API.Communication.Response;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 邀请好友面板: the player's own invitation code (made once and kept in UserData.InvitationID),
    /// how many friends used it and the coins it earned; ReceiveClick claims the unclaimed coins as
    /// gold. The server is called on a worker thread, as VerInvitePanel does, and Update shows the result.
    /// </summary>
    public class InvitePanel : MonoBehaviour
    {
        /// <summary>
        /// Has the same signature as LoadHandle so that method can be started with BeginInvoke.
        /// </summary>
        public delegate void AsyncEventHandler(string deviceID, bool receive);

        public Text txtInvitationID;
        public Text txtInvitationCount;
        public Text txtCoinCount;
        public Text txtUnclaimedCoinCount;
        public GameObject loadingPanel;

        private int invitationID;
        private int receivedCoin;
        private GetInvitationInfoResponse info;
        /// <summary>
        /// The worker sets it last, after info and receivedCoin; Update clears it and applies the
        /// result once.
        /// </summary>
        private bool isDone;

        public void InviteInit()
        {
            invitationID = GlobalManager.getUserData().InvitationID;
            Load(false);
        }

        public void ReceiveClick()
        {
            Load(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        void Load(bool receive)
        {
            loadingPanel.SetActive(true);
            AsyncEventHandler handler = LoadHandle;
            // The device ID is read here and passed to the worker together with the receive flag.
            handler.BeginInvoke(SystemInfo.deviceUniqueIdentifier, receive, null, null);
        }

        void LoadHandle(string deviceID, bool receive)
        {
            // Reset first so a call without a claim, or with a failed claim, reports no coins.
            receivedCoin = 0;
            try
            {
                if (invitationID == 0)
                {
                    // Only when no ID is stored yet; the new ID stays in the field and Update
                    // writes it to UserData after a successful fetch.
                    invitationID = ApiManager.CreateInvitation(deviceID).InvitationID;
                }
                if (receive)
                {
                    // The count is read before the claim and is counted as received only if the
                    // claim returns Result true, e.g. 30 unclaimed gives receivedCoin 30.
                    int unclaimed = ApiManager.GetInvitationInfo(invitationID).UnclaimedCoinCount;
                    if (ApiManager.ReceiveInvitationCoin(invitationID).Result)
                    {
                        receivedCoin = unclaimed;
                    }
                }
                // Fetched after the claim, so the shown counts are the ones after it.
                info = ApiManager.GetInvitationInfo(invitationID);
            }
            catch (Exception)
            {
                // A null info makes Update show the failure tip and skip saving.
                info = null;
            }
            isDone = true;
        }

        void Update()
        {
            if (!isDone)
            {
                return;
            }
            // Cleared at once so one result is applied in a single frame.
            isDone = false;
            loadingPanel.SetActive(false);
            if (info == null || !info.Result)
            {
                TipsManager.Show(GameData.getText("59"));
                return;
            }
            UserData userData = GlobalManager.getUserData();
            userData.InvitationID = invitationID;
            GlobalManager.saveUserData(userData);
            if (receivedCoin > 0)
            {
                GlobalManager.AddGold(receivedCoin);
                TipsManager.Show(string.Format(GameData.getText("82"), receivedCoin));
            }
            txtInvitationID.text = invitationID.ToString();
            txtInvitationCount.text = info.TotalInvitationCount.ToString();
            txtCoinCount.text = info.TotalCoinCount.ToString();
            txtUnclaimedCoinCount.text = info.UnclaimedCoinCount.ToString();
        }
    }
}
