/*
 * Sends track messages at log, warning or error level through a lazily created shared instance.
 * Its Logger starts as Unity's default logger and can be replaced to redirect every message.
 */
using UnityEngine;

public class TrackLogger
{
	static TrackLogger m_Instance;

    public bool IsDebugEnabled = true;

	public TrackLogger()
	{
		Logger = Debug.unityLogger;
	}

	public static TrackLogger Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// Created on first access; later calls return the same instance.
				m_Instance = new TrackLogger();
			}

			return m_Instance;
		}
	}

    public ILogHandler Logger { get; set; }

	/// <summary>
	/// The message is passed as a format argument, so braces in it are logged as written.
	/// </summary>
	public void Log(string lMessage)
	{
		Logger.LogFormat(LogType.Log, null, "{0}", lMessage);
	}

	public void LogWarning(string lMessage)
	{
		Logger.LogFormat(LogType.Warning, null, "{0}", lMessage);
	}

	public void LogError(string lMessage)
	{
		Logger.LogFormat(LogType.Error, null, "{0}", lMessage);
	}

	public void Log(string lMessage, Object lContext)
	{
		// The context object is handed to the log handler along with the message; the overloads
		// above pass null.
		Logger.LogFormat(LogType.Log, lContext, "{0}", lMessage);
	}

	public void LogWarning(string lMessage, Object lContext)
	{
		Logger.LogFormat(LogType.Warning, lContext, "{0}", lMessage);
	}

	public void LogError(string lMessage, Object lContext)
	{
		Logger.LogFormat(LogType.Error, lContext, "{0}", lMessage);
	}
}
