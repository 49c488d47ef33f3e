/*
 * One player's row in the custom-room team lists, matched by userID.
 */
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

public class CustomRoomUserPanel : MonoBehaviour {

	/// <summary>
	/// 玩家ID
	/// </summary>
	[System.NonSerialized]
	public string userID;

	public Image image;

	public Text txtNickName;

}
