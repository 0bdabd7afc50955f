using System;

public enum LSLogTag
{
    Default,
}

/// <summary>
/// Lockstep log. Each message goes to the matching delegate; LogReceiver attaches them to the Unity
/// log and the native log.
/// </summary>
public class LSLog
{
    /// <summary>
    /// While true, LogReceiver appends every Unity log line to logRecord.txt.
    /// </summary>
    public static bool bLogRecord = false;

    public static Action<object> DelegateLogCallback;
    public static Action<object> DelegateWaringCallback;
    public static Action<object> DelegateErrorCallback;
    public static Action<object, Exception> DelegateExceptionCallback;

    public static void Log(LSLogTag tag, string msg)
    {
        if (DelegateLogCallback != null)
            DelegateLogCallback(string.Format("[{0}]{1}", tag, msg));
    }

    public static void LogFormat(LSLogTag tag, string format, params object[] args)
    {
        Log(tag, string.Format(format, args));
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        if (DelegateErrorCallback != null)
            DelegateErrorCallback(string.Format(format, args));
    }
}
