using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// Shows a tip like MonoBehaviourBase.ShowTips. Calls from worker threads are queued and shown
    /// by the host object on the main thread; the host is made by the first main-thread call.
    /// </summary>
    public class TipsManager : MonoBehaviour
    {
        private static readonly Queue<Action> pending = new Queue<Action>();
        private static TipsManager host;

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
            if (Thread.CurrentThread.IsThreadPoolThread)
            {
                lock (pending)
                {
                    pending.Enqueue(show);
                }
                return;
            }
            if (host == null)
            {
                host = new GameObject("TipsManager").AddComponent<TipsManager>();
                DontDestroyOnLoad(host.gameObject);
            }
            show();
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
