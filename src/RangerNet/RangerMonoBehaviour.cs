/*
 * Base classes for game scripts: one with an overridable camp-change hook, and one that finds its
 * GameObject's RangerView and exposes read and push hooks for a network serializer.
 */
using System.IO;
using UnityEngine;

namespace RangerNet
{
    public class RangerEventkMonoBehaviour : MonoBehaviour
    {
        public virtual void OnCampChanged()
        {

        }
    }
    
    public class RangerMonoBehaviour : MonoBehaviour, IRunObservable
    {
        private RangerView rvCache;

        /// <summary>
        /// The lookup is repeated on each access until a RangerView is found, because a missing
        /// view leaves the cache null.
        /// </summary>
        public RangerView rangerView
        {
            get
            {
                if (rvCache == null)
                {
                    rvCache = RangerView.Get(this);
                }
                return rvCache;
            }
        }

        public virtual void OnRangerSerializeRead(BinaryReader br)
        {
            
        }

        public virtual void OnRangerSerializePush(NetPacket pack)
        {
            
        }
    }
}
