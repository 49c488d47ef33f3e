/*
 * Stores each player's score under the "score" custom property. Setting or adding a score goes
 * through RangerPlayer.SetCustomProperties, so it updates locally and is sent to others.
 */
using UnityEngine;
using System.Collections;
using RangerNet;

namespace RangerNet
{
    public class PunPlayerScores : MonoBehaviour
    {
        public const string PlayerScoreProp = "score";
    }


    public static class ScoreExtensions
    {
        public static void SetScore(this RangerPlayer player, int newScore)
        {
            Hashtable customProp = new Hashtable {{PunPlayerScores.PlayerScoreProp, newScore}};
            player.SetCustomProperties(customProp);
        }

        /// <summary>
        /// Reads the local value and sends the new total, not the difference. For example, a
        /// current 5 plus 3 sends 8.
        /// </summary>
        public static void AddScore(this RangerPlayer player, int scoreToAddToCurrent)
        {
            int current = player.GetScore();
            current = current + scoreToAddToCurrent;

            Hashtable registerAtServer = new Hashtable();
            registerAtServer[PunPlayerScores.PlayerScoreProp] = current;
            player.SetCustomProperties(registerAtServer);
        }

        /// <summary>
        /// A missing key counts as 0. The unboxing cast needs a stored int; any other value type
        /// throws InvalidCastException.
        /// </summary>
        public static int GetScore(this RangerPlayer player)
        {
            if (player.CustomProperties[PunPlayerScores.PlayerScoreProp] == null)
            {
                return 0;
            }

            return (int) player.CustomProperties[PunPlayerScores.PlayerScoreProp];
        }
    }
}
