/*
 * Adds an extension that destroys every direct child of a GameObject; Destroy takes effect at the
 * end of the frame, so the children still exist until then.
 */
using UnityEngine;

namespace BelvoTix
{
    public static class GameObjectEx
    {
        /// <summary>
        /// 销毁所有子物体
        /// </summary>
        public static void RemoveAllChildren(this GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                Object.Destroy(child.gameObject);
            }
        }
    }
}
