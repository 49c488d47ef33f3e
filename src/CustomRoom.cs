/*
 * Drives the custom-room lobby panel: the team lists, room ID, start and close buttons, and the
 * Melee/Team mode toggles. Player rows are instances of customRoomUserPanelPrefab under redContent
 * or blueContent, and SetCamp, RemoveUserPanel and GetUserCount all work from those children. The
 * master client writes the chosen mode into room custom properties. The network callbacks call
 * SetCamp, RemoveUserPanel and SetToggle to keep this panel in line with the room.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BelvoTix;
using RangerNet;
using Utils.UtilsTools;

public class CustomRoom : MonoBehaviourBase {

	public GameObject startButton;

	public GameObject redContent;

	public GameObject blueContent;

	public GameObject customRoomUserPanelPrefab;

	public Text txtRoomID;

	public GameObject loadingPanel;

	public Text labRoomID;

	public Text labRed;

	public Text labBlue;

	public Button btnStart;

	public Button btnClose;

	public Button btnLoadingClose;

	public Toggle toggleMelee;

	public Toggle toggleTeam;

	// Use this for initialization
	void Start () {
		//set label
		toggleMelee.transform.Find("Label").GetComponent<Text>().text = GameData.getText("01");
		toggleTeam.transform.Find("Label").GetComponent<Text>().text = GameData.getText("03");

		labRoomID.text = GameData.getText("109");
		labRed.text = GameData.getText("110");
		labBlue.text = GameData.getText("111");

		btnStart.transform.GetComponentInChildren<Text>().text = GameData.getText("21");
		btnClose.transform.GetComponentInChildren<Text>().text = GameData.getText("15");


		// Melee is the default mode; the listeners are added after these assignments, so setting
		// the defaults writes nothing to the room.
		toggleMelee.isOn = true;
		toggleTeam.isOn = false;

		toggleMelee.onValueChanged.AddListener(OnToggleMeleeChange);
		toggleTeam.onValueChanged.AddListener(OnToggleTeamChange);
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Clears the previous room's rows and ID and shows the loading panel, which OnJoinCustomRoom
	/// hides once the room is joined.
	/// </summary>
	public void Refresh ()
	{
		txtRoomID.text = string.Empty;
		redContent.RemoveAllChildren ();
		blueContent.RemoveAllChildren ();
		loadingPanel.SetActive (true);
	}

	/// <summary>
	/// 点击开始战斗按钮
	/// </summary>
	public void StartBattle ()
	{
		RangerNetwork.StartBattle ();
		playSoundEffect ("sound-ui-opera");
	}

	/// <summary>
	/// 点击红方，切换红队
	/// </summary>
	public void RedPanelClick ()
	{
		// A team is full at three rows. Only a player currently on Blue moves to Red: the local
		// player record and row update at once, then the change is sent to the server.
		int countRed = GetUserCount (Camp.Red);
		if (countRed < 3) {
			if (RangerNetwork.player != null) {

				if (RangerNetwork.player.Camp == Camp.Blue) {

					RangerNetwork.player.Camp = Camp.Red;

					SetCamp (RangerNetwork.player, Camp.Red);

					NetWorkSend.Instance.SendOpCustomCampChange (RangerNetwork.player);
				}
			}
		}
		playSoundEffect ("sound-ui-opera");
	}

	/// <summary>
	/// 点击蓝方，切换蓝队
	/// </summary>
	public void BluePanelClick ()
	{
		// Mirror of RedPanelClick for the Blue team.
		int countBlue = GetUserCount (Camp.Blue);
		if (countBlue < 3) {
			if (RangerNetwork.player != null) {
				if (RangerNetwork.player.Camp == Camp.Red) {
					RangerNetwork.player.Camp = Camp.Blue;
					SetCamp (RangerNetwork.player, Camp.Blue);

					NetWorkSend.Instance.SendOpCustomCampChange (RangerNetwork.player);
				}
			}
		}
		playSoundEffect ("sound-ui-opera");
	}

	/// <summary>
	/// Counts the rows under the camp's container; any other camp gives 0. Rows removed with
	/// Destroy still count until the end of the frame.
	/// </summary>
	int GetUserCount (Camp Camp)
	{
		int number = 0;

		if (Camp == Camp.Red) {
			number = redContent.transform.childCount;
		}
		if (Camp == Camp.Blue) {
			number = blueContent.transform.childCount;
		}
		print (number);

		return number;
	}

	/// 设置玩家
	public void SetCamp (RangerPlayer player, Camp camp)
	{
		if (player == null) {
			return;
		}

		// Removing first keeps one row per player when the camp changes or SetCamp is called again
		// for the same player.
		RemoveUserPanel (player.ID);

		if (camp == Camp.Red) {
			GameObject panelObj = Instantiate (customRoomUserPanelPrefab, redContent.transform);
			CustomRoomUserPanel curup = panelObj.GetComponent<CustomRoomUserPanel> ();
			curup.userID = player.ID;
			curup.txtNickName.text = player.NickName;

		} else if (camp == Camp.Blue) {
			GameObject panelObj = Instantiate (customRoomUserPanelPrefab, blueContent.transform);

			CustomRoomUserPanel curup = panelObj.GetComponent<CustomRoomUserPanel> ();
			curup.userID = player.ID;
			curup.txtNickName.text = player.NickName;
		}
	}

	/// <summary>
	/// Searches both containers, so it works without knowing the player's camp; every child must
	/// carry a CustomRoomUserPanel.
	/// </summary>
	public void RemoveUserPanel (string userID)
	{
		foreach (Transform child in redContent.transform) {
			CustomRoomUserPanel curup = child.GetComponent<CustomRoomUserPanel> ();
			if (curup.userID == userID) {
				Destroy (child.gameObject);
			}
		}

		foreach (Transform child in blueContent.transform) {
			CustomRoomUserPanel curup = child.GetComponent<CustomRoomUserPanel> ();
			if (curup.userID == userID) {
				Destroy (child.gameObject);
			}
		}
	}

	/// <summary>
	/// Leaves the room only when in one, then hides this panel.
	/// </summary>
	public void CloseButtonClick ()
	{
		if (RangerNetwork.room != null) {
			RangerNetwork.LeaveRoom ();
		}

		gameObject.SetActive (false);
		playSoundEffect ("sound-ui-opera");
	}

	public void OnToggleMeleeChange (bool value)
	{
		if (value) {
			SetCustomBateleMode (ModeCategory.Melee);
		}
		playSoundEffect ("sound-ui-opera");
	}

	public void OnToggleTeamChange (bool value)
	{
		if (value) {
			SetCustomBateleMode (ModeCategory.Team);
		}
		playSoundEffect ("sound-ui-opera");
	}

	/// <summary>
	/// Only the master client in a room writes ROOM_CUSTOM_MODE; for others this does nothing, and
	/// their toggles follow the property through the room-change callback.
	/// </summary>
	public void SetCustomBateleMode (ModeCategory modeCategory)
	{
		if (RangerNetwork.room != null && RangerNetwork.IsMasterClient) {
			Hashtable roomHashtable = new Hashtable ();
			roomHashtable.Add (GlobalManager.ROOM_CUSTOM_MODE, modeCategory);

			RangerNetwork.room.SetCustomProperties (roomHashtable);

			SetToggle (modeCategory);
		}
	}

	/// <summary>
	/// Melee hides the Red and Blue labels and Team shows them. Assigning isOn raises the toggle
	/// listeners whenever the value actually changes.
	/// </summary>
	public void SetToggle (ModeCategory modeCagegory)
	{
		if (modeCagegory == ModeCategory.Melee) {
			toggleMelee.isOn = true;
			toggleTeam.isOn = false;

			labBlue.gameObject.SetActive (false);
			labRed.gameObject.SetActive (false);

		}
		if (modeCagegory == ModeCategory.Team) {
			toggleTeam.isOn = true;
			toggleMelee.isOn = false;

			labBlue.gameObject.SetActive (true);
			labRed.gameObject.SetActive (true);
		}
	}
}
