// Stand-in for Loom, the community threading helper: RunAsync runs the action on a worker thread
// (counted as pending work, so the player keeps running frames), QueueOnMainThread runs the action
// on the frame loop's next Update.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    static Loom current;
    static readonly List<Action> queued = new List<Action>();

    public static void RunAsync(Action action)
    {
        if (current == null || !current.isActiveAndEnabled)
        {
            var go = new GameObject("[Loom]");
            DontDestroyOnLoad(go);
            current = go.AddComponent<Loom>();
        }
        Engine.RequestStarted();
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try { action(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Engine.RequestEnded(); }
        });
    }

    public static void QueueOnMainThread(Action action)
    {
        Engine.RequestStarted();
        lock (queued) queued.Add(action);
    }

    void Update()
    {
        Action[] actions;
        lock (queued) { actions = queued.ToArray(); queued.Clear(); }
        foreach (var action in actions)
        {
            try { action(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Engine.RequestEnded(); }
        }
    }
}
