/*
 * Holds the current room's ID, its player list and its custom properties. Property changes made
 * locally are merged and sent, while incoming ones are only merged. RangerNetwork.room keeps the
 * one active instance.
 */
using System.Collections;
using System.Collections.Generic;
using RangerNet;

namespace RangerNet
{
    public class RangerRoom
    {
        public int ID;
        /// <summary>
        /// Returns 0 when the player list has not been created.
        /// </summary>
        public int PlayerCount
        {
            get
            {
                if (playerList != null)
                {
                    return playerList.Count;
                }

                return 0;
            }
        }
        /// <summary>
        /// Null until assigned; RangerHandle lookups treat a null list as "no players".
        /// </summary>
        public List<RangerPlayer> playerList;
        public Hashtable CustomProperties = new Hashtable();
        
        /// <summary>
        /// Same rules as RangerPlayer.SetCustomProperties: local merge only when there are no
        /// expected values, and the change is sent with the Room target in every case.
        /// </summary>
        public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward=false)
        {
            if (propertiesToSet == null)
            {
                return;
            }

            Hashtable customProps = propertiesToSet.StripToStringKeys();
            Hashtable expectedProps = expectedValues.StripToStringKeys();


            // no expected values -> set locally
            bool noCas = expectedProps == null || expectedProps.Count == 0;
            if (noCas)
            {
                // merge the new keys into Room.customProperties
                this.CustomProperties.Merge(customProps);
                this.CustomProperties.StripKeysWithNullValues();  // while being merged, null-values were copied but should be removed locally
            }

            // send to others
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                NetWorkSend.Instance.SendOpCustomProperties(PropertiesChangedTarget.Room, customProps);
            }
        }
        
        /// <summary>
        /// Merges a change received from the network without sending it again.
        /// </summary>
        public void SetMessageCustomProperities(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
            {
                return;
            }

            Hashtable customProps = propertiesToSet.StripToStringKeys();
            
            this.CustomProperties.Merge(customProps);
            this.CustomProperties.StripKeysWithNullValues();  // while being merged, null-values were copied but should be removed locally

        }
    }
}
