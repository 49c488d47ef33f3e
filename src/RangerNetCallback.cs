/*
 * Receives network callbacks and routes them to the custom-room UI or the battle controller.
 * OnConnect starts matchmaking, or room creation or joining, according to the selected mode. The
 * custom-room callbacks act only outside the battle scene, find the CustomRoom panel at call time,
 * and do nothing if it is absent. Room property changes bring the mode toggles in line with
 * ROOM_CUSTOM_MODE, and a master switch during a Melee or Team battle hands enemy and spawn
 * handling to the new master.
 */
using System.Collections;
using UnityEngine;

using RangerNet;
using BelvoTix;

public class RangerNetCallback : MonoBehaviour,IRunCallback {
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// The player's Rank is narrowed to short for the queue requests. For Custom, CustomRoomEvent
	/// chooses between creating a new room and joining roomID; any other event sends nothing.
	/// </summary>
	public void OnConnect ()
	{
		UserData userData = GlobalManager.getUserData ();

		switch (GlobalManager.modeCategory) {
		case ModeCategory.Melee:
			RangerNet.RangerNetwork.SendQueueMelee((short)userData.Rank);
			break;
		case ModeCategory.Team:
			RangerNet.RangerNetwork.SendQueueTeam((short)userData.Rank);
			break;
		case ModeCategory.Custom:
			if(GlobalManager.CustomRoomEvent == CustomRoomEvent.Create){
				RangerNetwork.SendCreateRoom();
			}else if(GlobalManager.CustomRoomEvent == CustomRoomEvent.Join){
				RangerNetwork.SendJoinRoom(GlobalManager.roomID);
			}
			break;
		case ModeCategory.Royale:
			RangerNetwork.SendQueueRoyale((short)userData.Rank);
			break;
		}
	}

	/// <summary>
	/// Redraws the changed player's row in the camp now stored on the player record.
	/// </summary>
	public void OnCampChanged (string userID)
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom
			&& !RangerHandle.isInBattleScene) {
			RangerPlayer player = RangerHandle.GetPlayer (userID);
			if (player != null) {
				CustomRoom room = GameObject.FindObjectOfType<CustomRoom> ();

				if (room != null) {
					room.SetCamp (player, player.Camp);
				}
			}
		}
	}

	/// <summary>
	/// After a player leaves, the row is removed and the start button and mode toggles are
	/// re-enabled if this client is now master; non-masters lose the start button and keep their
	/// toggles as they were.
	/// </summary>
	public void OnLevelRoom (string userID)
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom 
			&& !RangerHandle.isInBattleScene) {
			CustomRoom customRoom = GameObject.FindObjectOfType<CustomRoom> ();

			if (customRoom != null) {
				customRoom.RemoveUserPanel (userID);

				if (RangerNetwork.IsMasterClient) {
					customRoom.startButton.SetActive (true);
					customRoom.toggleMelee.enabled = true;
					customRoom.toggleTeam.enabled = true;
				} else {
					customRoom.startButton.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Only when this client is master inside a Melee or Team battle does it take over the enemies
	/// and spawning through the Controller object.
	/// </summary>
	public void OnMasterSwitch ()
	{
		if (GlobalManager.modeCategory == ModeCategory.Melee
			|| GlobalManager.modeCategory == ModeCategory.Team) {
			if (RangerHandle.isInBattleScene && RangerNetwork.IsMasterClient) {
				GameObject controllerObj = GameObject.Find ("Controller");
				if (controllerObj != null) {

					ControllerBase controllerBase = controllerObj.GetComponent<ControllerBase> ();

					controllerBase.AddAllEnemysToStore ();

					controllerBase.SwitchMasterSpawHandle ();
				}
			}
		}
	}

	/// <summary>
	/// Builds a row for every player in the room, shows the room ID and hides the loading panel.
	/// The master gets the start button and sets Melee as the initial mode; other clients have both
	/// toggles disabled, so only the master chooses the mode.
	/// </summary>
	public void OnJoinCustomRoom ()
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom && !RangerHandle.isInBattleScene
			&& RangerNetwork.room != null && RangerNetwork.room.playerList != null) {
			CustomRoom room = GameObject.FindObjectOfType<CustomRoom> ();

			if (room != null) {
				foreach (RangerPlayer player in RangerNetwork.room.playerList) {
					room.SetCamp (player, player.Camp);
				}
				room.txtRoomID.text = RangerNetwork.room.ID.ToString ();

				if (RangerNetwork.IsMasterClient) {
					room.startButton.SetActive (true);
				} else {
					room.startButton.SetActive (false);
				}
				room.loadingPanel.SetActive (false);

				if (RangerNetwork.IsMasterClient) {
					room.SetCustomBateleMode (ModeCategory.Melee);
				} else {
					room.toggleMelee.enabled = false;
					room.toggleTeam.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Each of the three handled codes shows a confirmation with its own localized text, and
	/// confirming hides the custom-room panel on the object named "UI". The cancel action does
	/// nothing, and other codes are ignored.
	/// </summary>
	public void OnJoinRoomError (ErrorCode errCode)
	{
		switch( errCode)
		{
		case ErrorCode.AlreadyInPlatoon:
			TipsUtils.ShowConifrmPanel (GameData.getText("122"), delegate {
				GameObject go = GameObject.Find("UI");
				if(go!= null)
				{
					MainUIController muController = go.GetComponent<MainUIController>();
					if(muController != null)
					{
						muController.customRoomPanel.SetActive(false);
					}
				}
			}, delegate {
			}, false);
			break;

		case ErrorCode.PlatoonFull:
			TipsUtils.ShowConifrmPanel (GameData.getText("123"), delegate {
				GameObject go = GameObject.Find("UI");
				if(go!= null)
				{
					MainUIController muController = go.GetComponent<MainUIController>();
					if(muController != null)
					{
						muController.customRoomPanel.SetActive(false);
					}
				}
			}, delegate {
			}, false);
			break;

		case ErrorCode.PlatoonNotExist:
			TipsUtils.ShowConifrmPanel (GameData.getText("124"), delegate {
				GameObject go = GameObject.Find("UI");
				if(go!= null)
				{
					MainUIController muController = go.GetComponent<MainUIController>();
					if(muController != null)
					{
						muController.customRoomPanel.SetActive(false);
					}
				}
			}, delegate {
			}, false);
			break;
		}
	}

	/// <summary>
	/// Only room property changes in Custom mode matter; a ROOM_CUSTOM_MODE of Melee or Team sets
	/// the toggles, and other values are ignored.
	/// </summary>
	public void OnPropertiesChange (PropertiesChangedTarget target)
	{
		if (target == PropertiesChangedTarget.Room) {
			if (GlobalManager.modeCategory == ModeCategory.Custom) {
				if (RangerNetwork.room != null) {

					Hashtable roomHashtable = RangerNetwork.room.CustomProperties;

					if (roomHashtable != null) {

						if (roomHashtable [GlobalManager.ROOM_CUSTOM_MODE] != null) {

							ModeCategory modeCategory = (ModeCategory)roomHashtable [GlobalManager.ROOM_CUSTOM_MODE];

							CustomRoom customRoom = GameObject.FindObjectOfType<CustomRoom> ();

							if (customRoom != null) {
								switch (modeCategory) {
								case ModeCategory.Melee:
									customRoom.SetToggle (ModeCategory.Melee);
									break;
								case ModeCategory.Team:
									customRoom.SetToggle (ModeCategory.Team);
									break;
								default:
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
