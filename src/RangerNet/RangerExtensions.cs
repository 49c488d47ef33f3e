/*
 * Extension methods of the networking layer: custom property tables (string keys only, a null
 * value deletes a key) and Vector3 to SVector3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RangerNet
{
    public static class RangerExtensions
    {
        /// <summary>
        /// A copy holding only the string-keyed entries; a null table gives an empty one.
        /// </summary>
        public static Hashtable StripToStringKeys(this IDictionary original)
        {
            Hashtable target = new Hashtable();
            if (original != null)
            {
                foreach (DictionaryEntry entry in original)
                {
                    if (entry.Key is string)
                    {
                        target[entry.Key] = entry.Value;
                    }
                }
            }
            return target;
        }

        public static void Merge(this IDictionary target, IDictionary addHash)
        {
            if (addHash == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in addHash)
            {
                target[entry.Key] = entry.Value;
            }
        }

        public static void StripKeysWithNullValues(this IDictionary original)
        {
            List<object> keys = new List<object>();
            foreach (DictionaryEntry entry in original)
            {
                if (entry.Value == null)
                {
                    keys.Add(entry.Key);
                }
            }
            foreach (object key in keys)
            {
                original.Remove(key);
            }
        }

        public static SVector3 VToSV(this Vector3 vector3)
        {
            return SVector3.VToSV(vector3);
        }
    }
}
