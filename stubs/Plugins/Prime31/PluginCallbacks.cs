// Stand-in for the native side of the Prime31 plug-ins, which answers on a later engine frame: results queued here
// are raised from the Update of a hidden object on the next frame (callers subscribe to the events after their call).
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginCallbacks : MonoBehaviour
{
    static readonly List<Action> pending = new List<Action>();
    static PluginCallbacks runner;

    internal static void Later(Action callback)
    {
        if (runner == null)
        {
            pending.Clear(); // left from an engine reset that destroyed the runner: those never ran and never will

            GameObject host = new GameObject("Prime31 plug-in callbacks");
            DontDestroyOnLoad(host);
            runner = host.AddComponent<PluginCallbacks>();
        }
        pending.Add(callback);
    }

    // Drops every callback not yet raised (used by the test hooks' Reset).
    internal static void Clear()
    {
        pending.Clear();
    }

    void Update()
    {
        if (pending.Count == 0) return;
        Action[] now = pending.ToArray();
        pending.Clear();
        foreach (Action callback in now) callback();
    }
}
