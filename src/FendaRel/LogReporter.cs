/*
 * Gets on/off switches for each log module from a report server and posts log lines to it.
 * SetLogReporterAddress must run first, because both requests use baseUrl. GetLogReportSwitch
 * sends a GET, parses the JSON into LogSwitch and copies the four conf values into dicLogSwitch.
 * Until that reply arrives, LogReport finds no entry and drops every message.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using UnityEngineCommon;
using LitJson;
using System.Diagnostics;

namespace FendaRel
{
    /// <summary>
    /// Holds one switch value per module; LogReport treats any nonzero value as on.
    /// </summary>
    [Serializable]
    public class LogSwitchConf
    {
        public int all;
        public int hotupdate;
        public int login;
        public int battle;
    }

    [Serializable]
    public class LogSwitch
    {
        public int code;
        public LogSwitchConf conf;
        public string msg;
    }

    public class LogReporter
    {
        public static Dictionary<LOGMODULE, int> dicLogSwitch = new Dictionary<LOGMODULE, int>();
        public static string baseUrl;
        public static int index = 0;

        private static Stopwatch sw = new Stopwatch();

        public static void SetLogReporterAddress(string url)
        {
            baseUrl = url;
        }

        public static void GetLogReportSwitch()
        {
            string postParam = baseUrl + "?method=protocols.Report";

            HttpRequest httpRequest = new HttpRequest(postParam, "GET", 5000,
                (HttpResponse response) =>
                {
                    if (null == response.Error)
                    {
                        string data = response.GetResponse();
                        LogSwitch logSwitch = JsonMapper.ToObject<LogSwitch>(data);
                        // Dictionary.Add throws when a key is already present, so only one
                        // successful fetch can fill the table.
                        dicLogSwitch.Add(LOGMODULE.ALL, logSwitch.conf.all);
                        dicLogSwitch.Add(LOGMODULE.HOTUPDATE, logSwitch.conf.hotupdate);
                        dicLogSwitch.Add(LOGMODULE.LOGIN, logSwitch.conf.login);
                        dicLogSwitch.Add(LOGMODULE.BATTLE, logSwitch.conf.battle);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("get log report switch error:" + response.Error);
                    }
                });
            httpRequest.Start();
        }

        public static void LogReport(LOGMODULE logModule, string message)
        {
            // TryGetValue overwrites the initial 1, and a module missing from the table returns at
            // once. Only the module's own entry is checked, so the ALL value does not override the
            // others.
            int logSwitch = 1;
            if (!dicLogSwitch.TryGetValue(logModule, out logSwitch))
                return;

            if (logSwitch != 0)
            {
                message = String.Format("[{0}]{1}", logModule.ToString(), message);

                string postParam = baseUrl;
                HttpRequest httpRequest = new HttpRequest(postParam, "POST", -1, 
                    (HttpResponse response) =>
                    {
                        if (null == response.Error)
                        {
                            string data = response.GetResponse();
                        }
                        else
                        {
                            UnityEngine.Debug.Log("log report error:" + response.Error);
                        }
                    });

                httpRequest.AddPostData("method", "protocols.Start");
                // Post数据：
                httpRequest.AddPostData("deviceid", SystemInfo.deviceUniqueIdentifier);
                // The post-increment sends the current count and then raises it: the first report
                // carries "0" and the next "1", with one count shared by all modules.
                httpRequest.AddPostData("index", Convert.ToString(index++));
                httpRequest.AddPostData("module", logModule.ToString());
                httpRequest.AddPostData("log", message);
                httpRequest.Start();
            }
        }

        /// <summary>
        /// The first call starts the stopwatch; every later call resets it and starts it again from
        /// zero.
        /// </summary>
        public static void __LogFunctionTime(int index)
        {
            if (!sw.IsRunning)
            {
                sw.Start();
            }
            else
            {
                sw.Stop();
                sw.Reset();
                sw.Start();
            }
        }
    }
}
