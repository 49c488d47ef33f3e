/*
 * Pairs a candidate target object with its distance, as searchEnemy uses it.
 */
using UnityEngine;

namespace BelvoTix
{
	public class TargetDistance 
	{
        public GameObject Target { get; set; }
        public float Distance { get; set; }
	}
}
