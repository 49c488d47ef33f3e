/*
 * Starts the custom room flow from the hub's custom select panel (create) and join-room panel (join
 * the room whose id is typed): sets the custom mode and event, shows the room panel and connects;
 * RangerNetCallback.OnConnect then creates or joins the room.
 */
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class CustomRoomStart : MonoBehaviour
{
    public InputField inputRoomID;

    public void CreateClick()
    {
        Open(CustomRoomEvent.Create);
    }

    public void JoinClick()
    {
        int roomID;
        if (int.TryParse(inputRoomID.text, out roomID))
        {
            GlobalManager.roomID = roomID;
            Open(CustomRoomEvent.Join);
        }
    }

    void Open(CustomRoomEvent customRoomEvent)
    {
        GlobalManager.modeCategory = ModeCategory.Custom;
        GlobalManager.CustomRoomEvent = customRoomEvent;
        GetComponent<UIPanelBase>().Hide();
        GameObject.Find("UI").GetComponent<MainUIController>().ShowCustomRoomPanel();
        RangerNetwork.Connect();
    }
}
