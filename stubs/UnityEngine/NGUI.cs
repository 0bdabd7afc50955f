// Stand-in for the NGUI widgets that HDAssertPanel uses, not NGUI itself: plain components that
// hold their values and call their listeners.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public Color color = new Color(1, 1, 1, 1);
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Execute()
    {
        callback();
    }
}

public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    float current;

    /// <summary>
    /// Setting a new value calls every onChange delegate.
    /// </summary>
    public float value
    {
        get { return current; }
        set
        {
            if (current == value)
                return;
            current = value;
            foreach (EventDelegate del in onChange)
                del.Execute();
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}
