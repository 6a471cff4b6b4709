using UnityEngine;

public class Logger
{
    /// <summary>
    /// Off by default: nothing reaches the Unity console until this is set, whatever Level says.
    /// </summary>
    public static bool EnableLog = false;

    public static LogLevel Level = LogLevel.Info;

    /// <summary>
    /// Members are ordered by severity and the checks compare with &lt;=, so a call prints only
    /// when Level is at or below its own level. Reordering changes what prints.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }

    public static void Log(object message, Object context = null)
    {
        // Gated at Debug, so under the default Info level this stays silent even with EnableLog
        // on.
        if (EnableLog && Level <= LogLevel.Debug)
        {
            Debug.Log(message, context);
        }
    }

    public static void LogError(object message, Object context = null)
    {
        if (EnableLog && Level <= LogLevel.Error)
        {
            Debug.LogError(message, context);
        }
    }

    public static void LogWarning(object message, Object context = null)
    {
        if (EnableLog && Level <= LogLevel.Warning)
        {
            Debug.LogWarning(message, context);
        }
    }

    public static void LogFormat(string message, params object[] context)
    {
        if (EnableLog && Level <= LogLevel.Debug)
        {
            Debug.LogFormat(message, context);
        }
    }

    public static void LogInfoFormat(string message, params object[] context)
    {
        if (EnableLog && Level <= LogLevel.Info)
        {
            Debug.LogFormat(message, context);
        }
    }

    public static void LogErrorFormat(string format, params object[] context)
    {
        if (EnableLog && Level <= LogLevel.Error)
        {
            Debug.LogErrorFormat(format, context);
        }
    }

    public static void LogWarningFormat(string format, params object[] context)
    {
        if (EnableLog && Level <= LogLevel.Warning)
        {
            Debug.LogWarningFormat(format, context);
        }
    }
}
