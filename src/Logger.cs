/*
 * Editor-only logging: in builds without UNITY_EDITOR, calls are compiled out, arguments included.
 */
using System.Diagnostics;
using UnityEngine;

public static class Logger
{
    [Conditional("UNITY_EDITOR")]
    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }
}
