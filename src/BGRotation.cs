/*
 * Spins the object about local z by Factor degrees each second.
 */
using UnityEngine;

public class BGRotation : MonoBehaviour {
	public float Factor = 130;
	void Update () {
		transform.Rotate (0,0,Time.deltaTime*Factor, Space.Self);
	}
}
