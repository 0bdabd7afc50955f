/*
 * Null checks that, on failure, either throw Unity's AssertionException or, when Unity assertions
 * do not raise, log an Assert entry and open a blocking dialog with the message and a stack trace.
 * Every IsNotNull overload ends in the object-taking check or in a plain reference test, and both
 * route failures through Fail, which builds the text with HDAssertionMessageUtil.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using System.Diagnostics;

public class HDAssert
{
    public static void IsNotNull(object value, string message = null)
    {
        IsNotNull(value, null, message);
    }
    /// <summary>
    /// StackTrace(1, true) drops this method's frame, so the trace starts at the caller and
    /// includes file and line data where symbols allow.
    /// </summary>
    public static void IsNotNull(object value, string varName, string message = null)
    {
        // A destroyed Unity object counts as null too.
        if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
        {
            var stackTrace = new StackTrace(1, true);
            Fail(HDAssertionMessageUtil.NullFailureMessage(varName, false, stackTrace.ToString()), message);
        }
    }

    public static void IsNotNull<T>(T value, string message) where T : class
    {
        IsNotNull((object)value, null, message);
    }
    public static void IsNotNull<T>(T value, string varName, string message)
        where T : class
    {
        // T is checked rather than the runtime value so Unity types take the destroyed-object
        // check; other reference types use a plain null test.
        if (typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)))
        {
            IsNotNull((object)value, varName, message);
        }
        else
        if (value == null)
        {
            var stackTrace = new StackTrace(1, true);
            Fail(HDAssertionMessageUtil.NullFailureMessage(varName, false, stackTrace.ToString()), message);
        }
    }

    /// <summary>
    /// With raiseExceptions set nothing is logged or shown; otherwise the caller's message is put
    /// above the generated text, logged at Assert level, and the dialog opens, pausing the game.
    /// </summary>
    static void Fail(string message, string userMessage)
    {
        if (UnityEngine.Assertions.Assert.raiseExceptions)
        {
            throw new UnityEngine.Assertions.AssertionException(message, userMessage);
        }
        if (message == null)
        {
            message = "Assertion has failed\n";
        }
        if (userMessage != null)
        {
            message = userMessage + "\n" + message;
        }

        UnityEngine.Debug.unityLogger.Log(UnityEngine.LogType.Assert, (object)message);

        HDAssertPanel panel = new HDAssertPanel();
        panel.SetContent(message);
    }
}

class HDAssertionMessageUtil
{
    public static string GetMessage(string failureMessage)
    {
        return string.Format("{0} {1}",
            new object[2]
            {
                "Assertion failure.",
                (object) failureMessage
            });
    }

    public static string GetMessage(string failureMessage, string expected)
    {
        return GetMessage(string.Format("{0}{1}{2} {3}",
            new object[4]
            {
                (object) failureMessage,
                (object) Environment.NewLine,
                (object) "Expected:",
                (object) expected
            }));
    }

    public static string GetMessage(string failureMessage, string expected, string stackMessage)
    {
        return GetMessage(string.Format("{0}{1}{2} {3}{4}{5}{6}{7}",
            new object[] {
                failureMessage,
                Environment.NewLine,
                (object) "Expected:",
                (object) expected,
                (object) Environment.NewLine,
                (object) "Stack:",
                (object) Environment.NewLine,
                (object) stackMessage
            }));
    }

    /// <summary>
    /// With varName null and expectNull false this yields "Assertion failure. Value is Null", then
    /// an Expected: line reading "Value should not Null", then a Stack: line and the trace on the
    /// next line.
    /// </summary>
    public static string NullFailureMessage(string varName, bool expectNull, string stackMessage = null)
    {
        if (string.IsNullOrEmpty(varName))
            varName = "Value";
        return GetMessage(string.Format("{0} is {1}Null",
            new object[] {
                varName,
                !expectNull ? "" : "not "
            }),
            string.Format("{0} should {1}Null",
            new object[] {
                varName,
                !expectNull ? "not " : ""
            }), stackMessage);
    }
}
