/*
 * Describes one spawn request: the owner, the Resources prefab path, the position and the view
 * category.
 */
using UnityEngine;

namespace RangerNet
{
    public class InstantiateEvent
    {
        public string UserID { get; set; }
        public string ObjectName { get; set; }
        public Vector3 Position { get; set; }
        public ViewCategory ViewCategory { get; set; }
    }
}
