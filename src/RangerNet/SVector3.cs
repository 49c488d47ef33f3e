/*
 * Converts between Unity's Vector3 and SVector3, a serializable struct holding the same three
 * floats.
 */
using System;
using System.Runtime.InteropServices;
using RangerNet;
using UnityEngine;

namespace RangerNet
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct SVector3
    {
        public float x { get; set; }
        public float y { get; set; }
        public float z { get; set; }

        /// <summary>
        /// The same x, y and z values are copied in both directions, so a round trip through
        /// SVector3 gives back an equal vector.
        /// </summary>
        public static SVector3 VToSV(Vector3 vector3)
        {
            return new SVector3() {x = vector3.x, y = vector3.y, z = vector3.z};
        }

        public static Vector3 SVtoV(SVector3 sv)
        {
            return new Vector3() {x = sv.x, y = sv.y, z = sv.z};
        }
    }
}
