/*
 * Syncs a networked object's position and rotation. The owner pushes its transform into each
 * outgoing packet, and other clients read the packet into target values. FixedUpdate then eases
 * non-owned objects toward those targets. The Position and Rotation flags choose which values are
 * written and read, so sender and receiver need the same settings for the byte stream to line up.
 * A second path, HistoryLerping, instead walks a queue of samples and speeds up when the queue
 * grows long.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RangerNet;
using DG;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RangerNet
{
    public class RangerTransformView : RangerMonoBehaviour
    {
        
        /// <summary>
        /// Per-second rates for HistoryLerping: the faster one is used while more than 10 samples
        /// are queued.
        /// </summary>
        private float normalLerpRate = 16;
        private float fasterLerpRate = 27;
        private float threshold = 0.5f ;
        private float lerpRate;
        private Vector3 lastPos;
        
        public bool Position;
        public bool Rotation;

        //historical lerping
        private List<SyncTransform> syncList = new List<SyncTransform>();
        private bool useHistoriicalLerping = true;
        private float closeEnough = 0.11f;

        /// <summary>
        /// Target position from the latest packet. Start seeds it with the spawn position so a
        /// remote object does not drift toward the origin before its first packet arrives.
        /// </summary>
        [NonSerialized]
        public Vector3 PlayerPosition = Vector3.zero;
        Quaternion PlayerRotation = Quaternion.identity;
        
        public void Start()
        {
            lerpRate = normalLerpRate;
            PlayerPosition = transform.position;
            PlayerRotation = transform.rotation;
        }

        /// <summary>
        /// Runs only for views owned by another user. Each step covers a fixed fraction of the
        /// remaining gap; with a fixedDeltaTime of 0.02 that is 0.1, so the object closes 10% of
        /// the distance per physics step.
        /// </summary>
        void FixedUpdate()
        {
            
            if (rangerView != null && !rangerView.isMine)
            {
                if (Position)
                {
                    transform.position = Vector3.Lerp(transform.position, PlayerPosition, Time.fixedDeltaTime*5);
                }

                if (Rotation)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, PlayerRotation, Time.fixedDeltaTime*5);
                }
            }
        }

        /// <summary>
        /// Eases toward the oldest queued sample and drops it once within 0.11 units. When only
        /// rotation is synced, the sample is dropped when the rotations compare equal. The rate is
        /// then set for the next call based on how many samples remain.
        /// </summary>
        void HistoryLerping()
        {
            if (syncList.Count > 0 && syncList[0] != null)
            {   
                
                if (Position)
                {
                    transform.position = Vector3.Lerp(transform.position, syncList[0].Position, Time.fixedDeltaTime * lerpRate);
                }

                if (Rotation)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, syncList[0].Rotation, Time.fixedDeltaTime * lerpRate);
                }
            
                if (Position)
                {
                    if (Vector3.Distance(transform.position, syncList[0].Position) < closeEnough)
                    {
                        //destroy the first on the list
                        syncList.RemoveAt(0);
                    }
                }
                else if (Rotation)
                {
                    if (transform.rotation == syncList[0].Rotation)
                    {
                        syncList.RemoveAt(0);
                    }
                }
            

                // With more than 10 samples queued, the rate rises from 16 to 27 so the object
                // catches up.
                if (syncList.Count > 10)
                {
                    lerpRate = fasterLerpRate;
                }
                else
                {
                    lerpRate = normalLerpRate;
                }
            
                Debug.LogFormat("--- syncPosList, count:{0}", syncList.Count);
            }
        }

        /// <summary>
        /// Reads three floats for position and then four for rotation (x, y, z, w), the same order
        /// OnRangerSerializePush writes them.
        /// </summary>
        public override void OnRangerSerializeRead(BinaryReader br)
        {
            if (Position)
            {
                float x = br.ReadSingle();
                float y = br.ReadSingle();
                float z = br.ReadSingle();
                
                PlayerPosition = new Vector3(x, y, z);
            }

            if (Rotation)
            {
                float r1 = br.ReadSingle();
                float r2 = br.ReadSingle();
                float r3 = br.ReadSingle();
                float r4 = br.ReadSingle();
                
                
                PlayerRotation = new Quaternion(r1, r2, r3, r4);
            }
         
        }

        /// <summary>
        /// Writes position as x, y, z and then the rotation quaternion as x, y, z, w. Nothing is
        /// written for a flag that is off.
        /// </summary>
        public override void OnRangerSerializePush(NetPacket pack)
        {
            if (Position)
            {
                pack.Push(transform.position.x);
                pack.Push(transform.position.y);
                pack.Push(transform.position.z);
            }

            if (Rotation)
            {
                pack.Push(transform.rotation.x);
                pack.Push(transform.rotation.y);
                pack.Push(transform.rotation.z);
                pack.Push(transform.rotation.w);
            }
        }
    }

    /// <summary>
    /// One queued position and rotation sample for HistoryLerping.
    /// </summary>
    public class SyncTransform
    {
        public Vector3 Position{get; set;}
        public Quaternion Rotation{get; set;}
    }
}
