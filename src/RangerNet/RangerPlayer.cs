/*
 * Holds one player's identity, camp, joined-time value, custom properties and owned network views.
 * A player is filled from a binary message, or built directly for offline play. Local property
 * changes are merged and sent to others, while incoming ones are only merged.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RangerNet
{
    public class RangerPlayer
    {
        public string ID { get; set; }
        public string NickName { get; set; }

        public Hashtable CustomProperties = new Hashtable();
        /// <summary>
        /// Last view ID handed out for this player by RangerHandle.GetNextID.
        /// </summary>
        public int maxID;
        public long mJoinTime;
        public Camp Camp { get; set; }
        /// <summary>
        /// Holds only the root views of spawned objects; child views get IDs but are not listed
        /// here.
        /// </summary>
        public List<RangerView> views = new List<RangerView>();
        public GameObject playerObject;

        /// <summary>
        /// Fields are read in a fixed order (ID, nickname, join time, then camp as a 16-bit value),
        /// which must match the sender's layout.
        /// </summary>
        public void Read(BinaryReader br)
        {
            ID = br.ReadUnicodeLengthString(64);
            NickName = br.ReadUnicodeLengthString(16);
            mJoinTime = br.ReadInt64();
            Camp = (Camp)br.ReadInt16();
        }

        /// <summary>
        /// Properties are merged locally only when no expected values are given. The change is sent
        /// to others in every case, and the expected values are not part of the message. Merged
        /// keys whose value is null are removed, so setting a key to null deletes it locally.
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
                // merge the new keys into CustomProperties
                this.CustomProperties.Merge(customProps);
                this.CustomProperties.StripKeysWithNullValues();  // while being merged, null-values were copied but should be removed locally
            }

            // send to others
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                NetWorkSend.Instance.SendOpCustomProperties(PropertiesChangedTarget.Player, customProps);
            }
        }

        /// <summary>
        /// Applies a change received from the network: it merges and drops null-valued keys, and
        /// sends nothing.
        /// </summary>
        public void SetMessageCustomProperities(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
            {
                return;
            }
            
            Hashtable customProps = propertiesToSet.StripToStringKeys();
            this.CustomProperties.Merge(customProps);
            this.CustomProperties.StripKeysWithNullValues(); 
        }
    }
}
