/*
 * Runs state machines queued on a GameObject, one after another, on the main thread each frame. A
 * state yields CoroutineUtils.OnEnter to go straight on, OnUpdate to wait for the next frame and
 * OnExit to end. They run on their own host component, so they go on while the component that
 * queued them is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Coroutines
{
    public static void Append(GameObject go, IEnumerable state, string name)
    {
        Host host = go.GetComponent<Host>();
        if (host == null)
        {
            host = go.AddComponent<Host>();
        }
        host.states.Add(state.GetEnumerator());
    }

    public static void Clear(GameObject go)
    {
        Host host = go.GetComponent<Host>();
        if (host != null)
        {
            host.states.Clear();
        }
    }

    public class Host : MonoBehaviour
    {
        public List<IEnumerator> states = new List<IEnumerator>();

        private void Update()
        {
            while (states.Count > 0)
            {
                IEnumerator state = states[0];
                if (!state.MoveNext() || state.Current == CoroutineUtils.OnExit)
                {
                    states.Remove(state);
                }
                else if (state.Current != CoroutineUtils.OnEnter)
                {
                    return;
                }
            }
        }
    }
}

public static class CoroutineUtils
{
    public static readonly object OnEnter = new object();
    public static readonly object OnUpdate = new object();
    public static readonly object OnExit = new object();
}
