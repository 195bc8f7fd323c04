using System;
using UnityEngine;

public static class Developer
{
    public static void Log(TFC_LOG log, Func<string> message)
    {
        if (Debug.isDebugBuild)
            Debug.Log(string.Format("[TFC:{0}] {1}", log, message()));
    }

    public static void Warning(TFC_LOG log, Func<string> message)
    {
        Debug.LogWarning(string.Format("[TFC:{0}] {1}", log, message()));
    }
}
