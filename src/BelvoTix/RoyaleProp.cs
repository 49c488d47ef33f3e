/*
 * Marks a pickup with the ID of its RoyalePropData row.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 大逃杀道具，ID为RoyalePropData.ID
    /// </summary>
    public class RoyaleProp : MonoBehaviour
    {
        public int ID;
    }
}
