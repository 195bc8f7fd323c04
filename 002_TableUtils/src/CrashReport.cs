/*
 * Filters Unity's log output by build type. In non-debug builds with client log upload enabled, it
 * sends each error or exception to the server at most once per source location. Awake subscribes
 * to Application.logMessageReceived through an observable wrapper that packs each callback's three
 * arguments into one object. Each error then passes through IsFirstError, which derives a location
 * key and records it in a dictionary kept across calls, so repeats of a key are not sent again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

using UniRx;



public class CrashReport : MonoBehaviourSingleton<CrashReport> {
    Dictionary<string, bool> _errorFileInfo = new Dictionary<string, bool>();

    protected override bool DontDestroy { get { return false; } }

    //------------------------------------------------------------------------------------------------------------------------
    protected override void Awake() {
        base.Awake();

        // Debug builds log at the Log level, while release builds with upload enabled narrow the
        // logger to the Error level.
        if (Debug.isDebugBuild) {
            Debug.unityLogger.filterLogType = LogType.Log;

        } else if(GlobalVariable.UploadClientLog)
        {
            Debug.unityLogger.filterLogType = LogType.Error;

            LogHelper.LogCallbackAsObservable().Subscribe(x =>
            {
                if (x.LogType == LogType.Exception || x.LogType == LogType.Error)
                {
                    if (IsFirstError(ref x.StackTrace))
                        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.SendClientLog(
                            MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value, Application.platform,
                            GlobalVariable.ClientVersion.Value, x.LogType, x.Condition, x.StackTrace);

                }
            });

        }
    }
    //------------------------------------------------------------------------------------------------------------------------
    private bool IsFirstError(ref string stackTraceText) {
        // The first ten frames of the fresh StackTrace are skipped. When exactly ten exist, the
        // key comes from the log's stack trace text instead.
        int index = 10;
        StackTrace stackTrace = new StackTrace(true);
        string stackunique = string.Empty;
        System.Diagnostics.StackFrame stackFrame = null;
        if (index==stackTrace.FrameCount)
        {
            // The key is the text after the last "(at", minus its final two characters. For
            // example, "... (at Assets/A.cs:12)\n" gives " Assets/A.cs:12". With no marker, or
            // nothing left after it, the error counts as new.
            int idxBegin = stackTraceText.LastIndexOf("(at");
            if (idxBegin <= 0)
            {
                return true;
            }
            idxBegin += 3;
            int len = stackTraceText.Length - idxBegin - 2;
            if (len <= 0)
            {
                return true;
            }
            stackunique = stackTraceText.Substring(idxBegin, stackTraceText.Length - idxBegin - 2);
        }
        else
        {
            // Walks to the first frame whose reflected type is not UnityEngine.Debug and keys on
            // its file and line, as in "Foo.cs:42". If the frames run out, the error counts as
            // new.
            for (; index < stackTrace.FrameCount; index++)
            {
                stackFrame = stackTrace.GetFrame(index);
                if (!stackFrame.GetMethod().ReflectedType.ToString().Contains("UnityEngine.Debug"))
                    break;
            }
            if (stackFrame == null || index == stackTrace.FrameCount)
            {
                return true;
            }

            stackunique = string.Format("{0}:{1}", stackFrame.GetFileName(), stackFrame.GetFileLineNumber());
        }

        // Entries are only ever added, so each key is reported once for this component's lifetime.
        if (!_errorFileInfo.ContainsKey(stackunique))
        {
            _errorFileInfo.Add(stackunique, true);
            return true;
        }
        return false;
    }
    //------------------------------------------------------------------------------------------------------------------------
    public delegate void LogCallback_Delegate(string message, string stackTrace, LogType type);
    public static event LogCallback_Delegate LogCallback_Handle;
    class LogCallback
    {

        public string Condition;
        public string StackTrace;
        public LogType LogType;
    }

    static class LogHelper
    {
        /// <summary>
        /// The handler is attached to logMessageReceived on subscription and detached on disposal,
        /// and each raw callback becomes one LogCallback.
        /// </summary>
        public static IObservable<LogCallback> LogCallbackAsObservable()
        {
            return Observable.FromEvent<Application.LogCallback, LogCallback>(
                h => new Application.LogCallback((condition, stackTrace, type) =>
                {
                    h.Invoke(new LogCallback()
                    {
                        Condition = condition,
                        StackTrace = stackTrace,
                        LogType = type,
                    });
                }),
            h => Application.logMessageReceived += h,
            h => Application.logMessageReceived -= h
            );
        }
    }
}
