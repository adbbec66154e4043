using UnityEngine;
using System.Diagnostics;
using System;

#if !NO_UNITY
public static class DebugUtil
{
    public static bool enabled
    {
        get {
            return false;
        }
    }

    [Conditional("DEBUG")]
    public static void Assert(bool condition, string message="", UnityEngine.Object context=null)
    {
        if (!condition)
        {
        }
    }

    [Conditional("DEBUG")]
    public static void Assert(bool condition, Exception failureException, UnityEngine.Object context)
    {
        if (!condition )
        {
            UnityEngine.Debug.LogError("Assert Failed: " + failureException.Message, context);
            throw failureException;
        }
    }

    [Conditional("DEBUG")]
    public static void AssertLog(bool condition, string message, UnityEngine.Object context=null)
    {
        if (!condition)
        {
            UnityEngine.Debug.LogError("AssertLog Failed: "+message, context);
        }
    }

    [Conditional("DEBUG")]
    public static void AssertLog(bool condition, UnityEngine.Object context = null)
    {
        if (!condition)
        {
            UnityEngine.Debug.LogError("AssertLog Failed", context);
        }
    }

    [Conditional("LOGLEVEL_INFO")]
    public static void Log(string message, UnityEngine.Object context=null)
    {
        UnityEngine.Debug.Log(message, context);
    }

    [Conditional("LOGLEVEL_INFO")]
    [Conditional("LOGLEVEL_WARNING")]
    public static void LogWarning(string message, UnityEngine.Object context=null)
    {
        UnityEngine.Debug.LogWarning(message, context);
    }

    public static void LogError(string message, UnityEngine.Object context=null)
    {
        MoonBug.LogError(message, false);
    }


    /// <summary>
    /// transform cast extentions
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(this GameObject go, bool condition, string msg="", UnityEngine.Object context=null)
    {
    }

    [Conditional("DEBUG")]
    public static void Assert(this Component component, bool condition, string msg="", UnityEngine.Object context=null)
    {
    }

    [Conditional("DEBUG")]
    public static void Todo( string message="" )
    {
        UnityEngine.Debug.LogError( "TODO "+message );
    }

    [Conditional("DEBUG")]
    public static void Todo( bool condition, string message )
    {
        if (condition)
        {
        }
    }
}
#endif // #if !NO_UNITY
