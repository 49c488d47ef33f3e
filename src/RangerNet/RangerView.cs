/*
 * Marks a GameObject as networked, carrying a per-owner ID, the owning user and a category. It
 * decides whether the local client controls the object, and sends RPC requests for it when online.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RangerNet
{
    public class RangerView : MonoBehaviour
    {
        public int ID { get; set; } 
        public string UserID { get; set; }
        public ViewCategory ViewCategory { get; set; }

        public List<Component> components;
        
        /// <summary>
        /// Looks only at the component's own GameObject, not its parents, and returns null if there
        /// is no RangerView there.
        /// </summary>
        public static RangerView Get(Component com)
        {
            RangerView rv = com.GetComponent<RangerView>();
            return rv;
        }

        /// <summary>
        /// True when the view's owner matches the local user. In offline mode every view counts as
        /// the local client's.
        /// </summary>
        public bool isMine
        {
            get
            {
                if (!string.IsNullOrEmpty(UserID) 
                    && !string.IsNullOrEmpty(RangerNetwork.userID) 
                    && UserID == RangerNetwork.userID)
                {
                    return true;
                }

                if (RangerNetwork.OffLine)
                {
                    return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Only sends the request. In offline mode nothing happens, and the method is not called
        /// locally either.
        /// </summary>
        public void RPC(string method, CustomTarget target, params object[] param)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                NetWorkSend.Instance.SendOpCustomRpc(this, method, target, param);
            }
        }
    }

}
