/*
 * Timer creates a GameObject carrying a TimerComponent. Each time more than `time` seconds of game
 * time have passed since the last call, counted from the component's first frame, the component
 * calls the callback with a running count. initCall fires the callback once at once with 0, and
 * that call is not counted.
 */
using UnityEngine;
using System;

namespace FendaRel
{
public class Timer {
    GameObject gameObject;

    public Timer(float time, int loop, Action<int> callback, bool initCall = false) {
        gameObject = new GameObject("Timer");
        TimerComponent comp = gameObject.AddComponent<TimerComponent>();
        comp.time = time;
        comp.loop = loop;
        comp.callback = callback;

        if (initCall) {
            comp.Call();
        }
    }

    public void Destroy() {
        if (gameObject != null) {
            GameObject.Destroy(gameObject);
        }
    }
}

public class TimerComponent : MonoBehaviour {

    int m_counter = 0;
    float m_curTime;

    public int loop {
        get;
        set;
    }

    public float time {
        get;
        set;
    }

    public Action<int> callback {
        get;
        set;
    }

    void Start() {
        m_curTime = UnityEngine.Time.time;
    }

    public void Call() {
        if (callback != null)
            callback(m_counter);
    }

    void Update() {
        if (UnityEngine.Time.time - m_curTime > time) {
            m_curTime = UnityEngine.Time.time;
            m_counter++;
            Call();
            // With time 1 and loop 3, the callback gets 1, 2 and 3, and then the object is
            // destroyed. A loop of -1 repeats forever, and a loop of 0 stops after the first tick.
            if (loop != -1 && m_counter >= loop) {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
}
