/*
 * Queues actions and runs them in order, one per ExecuteAsyncAction call; null entries are
 * dequeued and skipped.
 */
using System;
using System.Collections.Generic;

public class AsyncActionManager
{
    private Queue<Action> _asyncList = new Queue<Action>();

    public void RegisterAction(Action action)
    {
        _asyncList.Enqueue(action);
    }

    /// <summary>
    /// An empty queue makes this a no-op.
    /// </summary>
    public void ExecuteAsyncAction()
    {
        if (_asyncList.Count > 0)
        {
            var action = _asyncList.Dequeue();
            if (action != null)
            {
                action();
            }
        }

    }
}
