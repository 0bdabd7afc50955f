/*
 * Writes incoming text to Unity's console as a plain log, a warning or an error. The static
 * callParseString delegate gives other code one place to hook string handling.
 */
using UnityEngine;

public class GameAndroidListener : MonoBehaviour
{
    public delegate void CallParseString(string str);

    public static CallParseString callParseString;

    public void JavaLog(string msg)
    {
        Debug.Log(msg);
    }

    public void JavaWarning(string msg)
    {
        Debug.LogWarning(msg);
    }

    public void JavaError(string msg)
    {
        Debug.LogError(msg);
    }
}
