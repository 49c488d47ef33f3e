/*
 * Shows a leaderboard with three tabs: ladder, wave and chicken ranks. A tab click greys the three
 * buttons, highlights the chosen one, records the rank type, and starts getData on a worker thread
 * through the delegate's BeginInvoke. getData fetches the list and, when the player has a device
 * ID, the player's own rank. It stores both and raises isDone. Update on the main thread waits for
 * that flag, builds one row per user from the item prefab, shows the player's own rank and clears
 * the flag, so the rows are always built on the main thread.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

namespace BelvoTix
{
    public class RankPanel : MonoBehaviourBase
    {
        /// <summary>
        /// Signature used to run getData asynchronously through BeginInvoke; the int is the rank
        /// type being fetched.
        /// </summary>
        public delegate void AsyncEventHandler(int rankType);

        public GameObject rankContentPanel;
        public GameObject rankContentPanelItem;

        public Scrollbar rankScrollBar;

        public Text txtYouRank;
        public Text title;
        public Text labRank;
        public Text labName;
        public Text labData;
        public Text labYouRank;

        public GameObject loadingImage;

        public Button rankButton;
        public Button waveButton;
        public Button chickenButton;

        /// <summary>
        /// Set to 1, 3 or 4 by the tab handlers; Update also passes it to getDataValueString to
        /// pick each row's value column.
        /// </summary>
        public int rankType;

        /// <summary>
        /// Result handed from the worker thread to Update; null when the fetch threw.
        /// </summary>
        List<UserT> users;
        /// <summary>
        /// Player's own rank from the fetch; stays 0 when there is no device ID or the fetch
        /// failed.
        /// </summary>
        int rank;

        /// <summary>
        /// Set by getData on the worker thread once users and rank are stored, then read and
        /// cleared by Update; volatile so the main thread sees the write.
        /// </summary>
        volatile bool isDone;

        /// <summary>
        /// Copied from the user data in showRankHandel; getData uses it to fetch the player's rank
        /// and Update uses it to mark the player's row.
        /// </summary>
        string deviceID = string.Empty;
        MainUIController muc;

        public void Start()
        {
            title.text = GameData.getText("50");
            labRank.text = GameData.getText("47");
            labName.text = GameData.getText("48");
            labData.text = GameData.getText("49");
            labYouRank.text = GameData.getText("51");

            rankButton.onClick.AddListener(() =>
            {
                showLadderRank();
                playSoundEffect("sound-ui-opera");
            });

            waveButton.onClick.AddListener(() =>
            {
                showWaveRank();
                playSoundEffect("sound-ui-opera");
           });

            chickenButton.onClick.AddListener(() =>
            {
                showChickenRank();
                playSoundEffect("sound-ui-opera");
            });

			// The ladder tab label uses the same text key as the ladder data column header set in
			// showLadderRank; the chicken button's label is not set here.
			rankButton.transform.Find("Text").GetComponent<Text>().text = GameData.getText("49");
			waveButton.transform.Find("Text").GetComponent<Text>().text = GameData.getText("54");
        }

        public void Close()
        {
            gameObject.SetActive(false);

        }

        /// <summary>
        /// Maps a rank type to the text in a row's data column. For example, type 1 turns Score
        /// into a title through GlobalManager.GetRankTitle, type 4 shows ChickenTimes, and an
        /// unknown type shows "0".
        /// </summary>
        private string getDataValueString(int rankType, UserT user)
        {
            switch (rankType)
            {
                case 0:
                    return user.Level.ToString();
                case 1:
                    return GlobalManager.GetRankTitle(user.Score);
                case 2:
                    return user.Gold.ToString();
                case 3:
                    return user.Damage.ToString();
                case 4:
                    return user.ChickenTimes.ToString();
                default:
                    return "0";

            }
        }

        public void showLadderRank()
        {
            labData.text = GameData.getText("49");
            // showRankHandel greys all three buttons, so it must run before this button is
            // highlighted.
            showRankHandel();
            rankButton.gameObject.GetComponent<Image>().color = new Color(255f / 255f, 87f / 255f, 88f / 255f);
            rankButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
            // Set before the fetch starts so that getData's comparison with this field accepts the
            // result.
            rankType = 1;
            AsyncEventHandler handler = new AsyncEventHandler(getData);
            // Runs getData on a thread-pool thread with no callback; the result comes back through
            // the fields that Update polls.
            handler.BeginInvoke(rankType, null, null);
        }

        public void showWaveRank()
        {
            labData.text = GameData.getText("52");
            showRankHandel();
            waveButton.gameObject.GetComponent<Image>().color = new Color(255f / 255f, 88f / 255f, 87f / 255f);
            waveButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
            rankType = 3;
            AsyncEventHandler handler = new AsyncEventHandler(getData);
            handler.BeginInvoke(rankType, null, null);
        }

        public void showChickenRank()
        {
            labData.text = GameData.getText("155");
            showRankHandel();
            chickenButton.gameObject.GetComponent<Image>().color = new Color(255f / 255f, 88f / 255f, 87f / 255f);
            chickenButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
            rankType = 4;
            AsyncEventHandler handler = new AsyncEventHandler(getData);
            handler.BeginInvoke(rankType, null, null);
        }

        private void showRankHandel()
        {
            UserData userData = GlobalManager.getUserData();
            this.deviceID = userData.DeviceID;
            // Without a device ID there is no own rank to show, so both own-rank labels are
            // hidden.
            if (string.IsNullOrEmpty(userData.DeviceID))
            {
                labYouRank.gameObject.SetActive(false);
                txtYouRank.gameObject.SetActive(false);
            }
            else
            {
                labYouRank.gameObject.SetActive(true);
                txtYouRank.gameObject.SetActive(true);
            }
            // Clearing the flag and removing the old rows leaves the list empty, with the loading
            // image showing, until the new result arrives.
            isDone = false;
            loadingImage.SetActive(true);
            rankContentPanel.RemoveAllChildren();
            rankButton.gameObject.GetComponent<Image>().color = new Color(203f / 255f, 203f / 255f, 203f / 255f);
            waveButton.gameObject.GetComponent<Image>().color = new Color(203f / 255f, 203f / 255f, 203f / 255f);
            chickenButton.gameObject.GetComponent<Image>().color = new Color(203f / 255f, 203f / 255f, 203f / 255f);
            rankButton.transform.Find("Text").GetComponent<Text>().color = new Color(96f / 255f, 96f / 255f, 96f / 255f);
            waveButton.transform.Find("Text").GetComponent<Text>().color = new Color(96f / 255f, 96f / 255f, 96f / 255f);
            chickenButton.transform.Find("Text").GetComponent<Text>().color = new Color(96f / 255f, 96f / 255f, 96f / 255f);
        }

        public void getData(int rankType)
        {
            List<UserT> list = null;
            int userRank = 0;
            try
            {
                // Any exception is only printed. list then stays null, which Update reports with a
                // tip, and userRank stays 0.
                list = ApiManager.List(rankType);

                if (!string.IsNullOrEmpty(deviceID))
                {
                    userRank = ApiManager.Rank(deviceID, rankType);
                }
            }
            catch (Exception e)
            {
                print(e.Message);
            }

            // A fetch for a rank type that is no longer shown is dropped.
            if (rankType != this.rankType)
            {
                return;
            }
            users = list;
            rank = userRank;
            isDone = true;
        }

        void Update()
        {
            if (isDone)
            {
                // users is null when the fetch failed, so a tip is shown instead of rows.
                if (users != null)
                {
                    rankContentPanel.RemoveAllChildren();
                    foreach (var item in users)
                    {
                        GameObject rankItem = Instantiate(rankContentPanelItem);
                        // worldPositionStays false keeps the prefab's local layout under the
                        // content panel rather than its world position.
                        rankItem.transform.SetParent(rankContentPanel.transform, false);
                        RankPanelItem rpi = rankItem.GetComponent<RankPanelItem>();
                        rpi.txtRank.text = item.Rank.ToString();
                        rpi.txtName.text = item.Name;
                        rpi.txtLevel.text = getDataValueString(rankType, item);
                        // An empty image name and a sprite missing from Resources both fall back
                        // to the same default flag sprite.
                        if (string.IsNullOrEmpty(item.ImageName))
                        {
                            rpi.headImage.sprite = Resources.Load<Sprite>("Graphics/Flags/Olimpic-Movement");
                        }
                        else
                        {
                            Sprite sp = Resources.Load<Sprite>("Graphics/Flags/" + item.ImageName);
                            if (sp == null)
                            {
                                rpi.headImage.sprite = Resources.Load<Sprite>("Graphics/Flags/Olimpic-Movement");
                            }
                            else
                            {
                                rpi.headImage.sprite = sp;
                            }
                        }
                        rankItem.transform.localScale = Vector3.one;
                        // The row belonging to this device gets setRank(1), which turns on that
                        // row's background image to mark it.
                        if (item.DeviceID == this.deviceID)
                        {
                            rpi.setRank(1);
                        }
                    }

                }
                else
                {
                    TipsManager.Show(GameData.getText("59"));
                }


                // Set even when no rows are built, so a failed fetch shows 0 here.
                txtYouRank.text = rank.ToString();
                // Clearing the flag makes each fetch result build its rows only once.
                isDone = false;
                loadingImage.SetActive(false);
            }

        }
    }
}
