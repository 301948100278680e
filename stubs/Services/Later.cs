// Stand-in helper for the outside services: runs their answers on a later frame, as the real services answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class Later
{
    private static readonly List<(int frame, UnityEngine.Object owner, Action action)> mQueue = new List<(int, UnityEngine.Object, Action)>();
    private static int mFrame;

    static Later()
    {
        EngineHost.FrameTick += Tick;
        EngineHost.OnReset += () => mQueue.Clear();
    }

    // Runs pAction at the end of the next frame (never in the frame that asked), unless pOwner was destroyed by then.
    public static void Call(Action pAction, UnityEngine.Object pOwner = null)
    {
        mQueue.Add((mFrame + 2, pOwner, pAction));
    }

    private static void Tick()
    {
        mFrame++;
        var due = mQueue.FindAll(q => q.frame <= mFrame);
        mQueue.RemoveAll(q => q.frame <= mFrame);
        foreach (var item in due)
        {
            if ((object)item.owner != null && item.owner == null)
            {
                continue;
            }
            try
            {
                item.action();
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
        }
    }
}
