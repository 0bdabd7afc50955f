/*
 * Passes LSLog's message, warning, error and exception callbacks on to Unity's Debug methods, and
 * plain messages also go to NSLog on iOS. Separately, it listens to Unity's threaded log event.
 * While LSLog.bLogRecord is set, it appends each message, with its type tag and stack trace, to
 * logRecord.txt in the persistent directory, so LSLog output that passes through Debug is written
 * there too. The constructor deletes any earlier file, and Destroy removes the handlers before it
 * closes the writer.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;

namespace FendaRel
{
    public class LogReceiver
    {
        StringBuilder sb;
        StreamWriter sw;
        string recordPath;
        // 多个线程同时记录时，只有一个线程创建和写入sw
        readonly object recordLock = new object();

        public LogReceiver()
        {
            sb = new StringBuilder();
            recordPath = GameUtils.strPersistentDir + "logRecord.txt";

            LSLog.DelegateLogCallback += OnLog;
            LSLog.DelegateWaringCallback += OnWarning;
            LSLog.DelegateErrorCallback += OnLogError;
            LSLog.DelegateExceptionCallback += OnException;

            bool logRecord = File.Exists(recordPath);
            if (logRecord)
            {
                FileUtils.DeleteFile(recordPath);
            }

            Application.logMessageReceivedThreaded -= CaptureLogThread;
            Application.logMessageReceivedThreaded += CaptureLogThread;
        }

        void CaptureLogThread(string condition, string stacktrace, LogType type)
        {
            // The tag is the LogType in brackets, such as "[Warning]"; string.Format returns it
            // unchanged because it has no placeholders.
            RecordLog(string.Format("[" + type + "]"), condition, stacktrace);
        }

        void OnLog(object message)
        {
            Debug.Log(message);
            iOSPlugin.NSLog(message.ToString());

        }

        void OnWarning(object message)
        {
            Debug.LogWarning(message);
        }

        void OnLogError(object message)
        {
            Debug.LogError(message);
        }

        void OnException(object obj, System.Exception ex)
        {
            Debug.LogException(ex);
        }

        void RecordLog(string strTag, object message, string trace = null)
        {
            if (LSLog.bLogRecord)
            {
                lock (recordLock)
                {
                    // The writer opens in append mode on the first record, inside the lock, so all
                    // threads share one writer. Lines stay in its buffer until it is flushed or
                    // closed.
                    if (sw == null)
                        sw = new StreamWriter(recordPath, true);

                    sw.WriteLine(string.Format("{0} {1}", strTag, message));
                    if (!string.IsNullOrEmpty(trace))
                        sw.WriteLine(string.Format("===>[stackTrace]{0}", trace));
                }
            }
        }

        public void Destroy()
        {
            LSLog.DelegateLogCallback -= OnLog;
            LSLog.DelegateWaringCallback -= OnWarning;
            LSLog.DelegateErrorCallback -= OnLogError;
            LSLog.DelegateExceptionCallback -= OnException;

            // The handler goes first, so no thread writes to the closed writer.
            Application.logMessageReceivedThreaded -= CaptureLogThread;

            lock (recordLock)
            {
                var logRecord = (sw != null);
                if (logRecord)
                    sw.Close();
            }
        }
    }
}
