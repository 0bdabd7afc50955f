using System;
using System.Collections.Generic;

/// <summary>
/// Message ids that Messenger broadcasts on.
/// </summary>
public enum GMsgID
{
    SDK,
}

/// <summary>
/// Calls the handlers added for a message id when that id is broadcast.
/// </summary>
public class Messenger
{
    private Dictionary<GMsgID, Delegate> m_dictListeners = new Dictionary<GMsgID, Delegate>();

    public void AddListener<T1, T2>(GMsgID msgId, Action<T1, T2> handler)
    {
        Delegate listeners;
        m_dictListeners.TryGetValue(msgId, out listeners);
        m_dictListeners[msgId] = Delegate.Combine(listeners, handler);
    }

    public void Broadcast<T1, T2>(GMsgID msgId, T1 arg1, T2 arg2)
    {
        Delegate listeners;
        if (m_dictListeners.TryGetValue(msgId, out listeners))
        {
            Action<T1, T2> handler = listeners as Action<T1, T2>;
            if (handler != null)
                handler(arg1, arg2);
        }
    }
}
