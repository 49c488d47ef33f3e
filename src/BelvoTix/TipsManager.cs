using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// Shows a tip like MonoBehaviourBase.ShowTips. Calls from worker threads are queued and shown
    /// on the main thread by the TipsManager object of the scene.
    /// </summary>
    public class TipsManager : MonoBehaviour
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        public static void Show(string text, Action callback = null)
        {
            Action show = delegate
            {
                TipsUtils.ShowTips(text);
                if (callback != null)
                {
                    callback();
                }
            };
            if (!Thread.CurrentThread.IsThreadPoolThread)
            {
                show();
                return;
            }
            lock (pending)
            {
                pending.Enqueue(show);
            }
        }

        void Update()
        {
            Action show = null;
            lock (pending)
            {
                if (pending.Count > 0)
                {
                    show = pending.Dequeue();
                }
            }
            if (show != null)
            {
                show();
            }
        }
    }
}
