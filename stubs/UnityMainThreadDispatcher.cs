// Stand-in for UnityMainThreadDispatcher (the common Unity helper that runs work on the main
// thread): actions queued from any thread run in its Update, in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static volatile UnityMainThreadDispatcher instance;
    private readonly Queue<Action> queue = new Queue<Action>();

    // The one in the scene; the program's start adds it.
    public static UnityMainThreadDispatcher Instance()
    {
        UnityMainThreadDispatcher current = instance;
        if ((object)current == null)
        {
            throw new Exception("UnityMainThreadDispatcher could not be found. Add it to a GameObject in the scene first.");
        }
        return current;
    }

    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if ((object)instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
