/*
 * Keeps the room's players and their networked views in step with the scene: it looks up players
 * and views by ID, spawns prefabs from Resources, registers their views with the owning player,
 * and destroys views or whole players. View IDs come from a per-player counter, so an ID is unique
 * only among one user's views, and lookups always pair a player with a view ID. Incoming property
 * messages are merged into room or player properties without being sent back out. Spawn events
 * held in instantiateQueue are replayed once JoinBattleScence marks the battle scene as entered.
 * All state lives in RangerNetwork.room, so lookups return null when there is no room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RangerNet
{
    public class RunRPC : Attribute
    {
        public RunRPC()
        {
            
        }
    }
    
    public class RangerHandle : MonoBehaviour
    {
        /// <summary>
        /// Set to true by JoinBattleScence and reset to false by RangerNetwork.LeaveRoom.
        /// </summary>
        public static bool isInBattleScene;

        /// <summary>
        /// JoinBattleScence spawns every event in this list, in list order, then empties it.
        /// </summary>
        public static List<InstantiateEvent> instantiateQueue = new List<InstantiateEvent>();

        /// <summary>
        /// Returns null when there is no room, no player list or no match; if two players share an
        /// ID, the first in the list wins.
        /// </summary>
        public static RangerPlayer GetPlayer(string userID)
        {
            RangerPlayer player = null;
            if (RangerNetwork.room != null && RangerNetwork.room.playerList != null)
            {
                player = RangerNetwork.room.playerList.FirstOrDefault(a => a.ID == userID);
            }
            return player;
        }

        /// <summary>
        /// Resolves the player first, so it returns null when either the user or the view ID is
        /// unknown.
        /// </summary>
        public static RangerView GetView(string userID, int viewID)
        {
            RangerView view = null;
            RangerPlayer player = GetPlayer(userID);
            if (player != null && player.views != null)
            {
                view = player.views.FirstOrDefault(a => a.ID == viewID);
            }
            return view;
        }
        
        public static RangerView GetView(RangerPlayer player, int viewID)
        {
            RangerView view = null;

            if (player != null && player.views != null)
            {
                view = player.views.FirstOrDefault(a => a.ID == viewID);
            }

            return view;
        }
        
        /// <summary>
        /// Walks the views backwards so that removing one does not shift the index of those still
        /// to be visited. Only Player-category views are destroyed; scene views stay in the scene
        /// even though their owner is dropped from the room.
        /// </summary>
        public static void RemovePlayer(string userID)
        {
            if (RangerNetwork.room != null && RangerNetwork.room.playerList != null)
            {
                RangerPlayer delPlayer = RangerNetwork.room.playerList.FirstOrDefault(a => a.ID == userID);
                
                if (delPlayer != null && delPlayer.views != null)
                {
                    for (int i = delPlayer.views.Count - 1; i >= 0; i--)
                    {
                        RangerView view = delPlayer.views[i];
                        if (view.ViewCategory == ViewCategory.Player)
                        {
                            delPlayer.views.Remove(view);
                            Destroy(view.gameObject);
                        }
                    }
                }

                RangerNetwork.room.playerList.Remove(delPlayer);
            }
        }

        /// <summary>
        /// The prefab is found by its Resources path in ObjectName. Every RangerView in the new
        /// hierarchy, including the root's own, gets the next ID from the owner's counter. For
        /// example, with maxID at 3, a root and one child view get IDs 4 and 5. Only the root view
        /// is added to the player's list. If the owner is not in the room, every view gets ID 0 and
        /// nothing is registered.
        /// </summary>
        public static GameObject Instantiate(InstantiateEvent insEvent)
        {
            print("Instantiate " + insEvent.ViewCategory + " object");
            UnityEngine.Object prefab = Resources.Load(insEvent.ObjectName);
            GameObject obj = Instantiate(prefab, insEvent.Position, Quaternion.identity) as GameObject;

            RangerView view = obj.GetComponent<RangerView>();
            if (view != null)
            {
                RangerView[] views = obj.transform.GetComponentsInChildren<RangerView>();
                foreach (var rangerView in views)
                {
                    rangerView.ID = GetNextID(insEvent.UserID);
                    rangerView.UserID = insEvent.UserID;
                    rangerView.ViewCategory = insEvent.ViewCategory;       
                }

                RangerPlayer player = GetPlayer(insEvent.UserID);
                
                if (player != null)
                {
                    player.views.Add(view);
                    if (insEvent.ViewCategory == ViewCategory.Player)
                    {
                        player.playerObject = obj;
                    }
                }
            }
            else
            {
                Debug.Log("Instantiate object's view null!");
            }

            return obj;
        }

        /// <summary>
        /// Increments the player's counter and returns the new value, so IDs for one player run 1,
        /// 2, 3 and so on from a fresh maxID of 0. For an unknown user it returns 0 and changes
        /// nothing.
        /// </summary>
        public static int GetNextID(string userID)
        {
            int id = 0;
            RangerPlayer player = GetPlayer(userID);
            if (player != null)
            {
                id = player.maxID + 1;
                player.maxID++;
            }

            return id;
        }

        public static void RangerDestroy(RangerView view)
        {
            print("Destory " + (view != null ? view.ID.ToString() : "null"));

            if (view != null)
            {
                // The owner is found through the view's UserID. If that player has already left,
                // the object is still destroyed.
                RangerPlayer player = GetPlayer(view.UserID);
                if (player != null)
                {
                    player.views.Remove(view);
                }

                Destroy(view.gameObject);
            }
        }

        /// <summary>
        /// Used for property changes that come from the network: it only merges them locally and
        /// never sends them again, unlike RangerRoom.SetCustomProperties.
        /// </summary>
        public static void SetMessageRoomProperties(Hashtable ht)
        {
            print("SetProperties room! ");
            if (RangerNetwork.room != null)
            {
                RangerNetwork.room.SetMessageCustomProperities(ht);
            }
        }

        public static void SetMessagePlayerProperties(Hashtable ht, RangerPlayer player)
        {
            print("SetProperties player! ");
            if (player != null)
            {
                player.SetMessageCustomProperities(ht);
            }
        }


        /// <summary>
        /// Replays the queued spawn events through Instantiate, so each one gets fresh view IDs
        /// from its owner's counter at this point.
        /// </summary>
        public static void JoinBattleScence()
        {
            isInBattleScene = true;
            foreach (var instantiateEvent in instantiateQueue)
            {
                Instantiate(instantiateEvent);
            }
            instantiateQueue.Clear();
        }
    }
}
